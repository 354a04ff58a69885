/*
 * Read-only view data for a budget's production order, with dates and the creation timestamp as
 * preformatted strings. It has the same display fields as the cancellation model, without the
 * required note, and adds PresupuestoId. Only Display labels are attached, so binding it triggers
 * no validation rules.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Produccion.Models
{
    public class ConsultarPresupuestoOrdenProduccionViewModel
    {
        /// <summary>
        /// Order and budget keys carry no label; the view can use them to build links or requests
        /// without showing them.
        /// </summary>
        public long OrdenProduccionId { get; set; }
        public long PresupuestoId { get; set; }
        [Display(Name = "Version Interna")]
        public int PresupuestoVersionInterna { get; set; }
        [Display(Name = "Version Externa")]
        public int PresupuestoVersionExterna { get; set; }
        [Display(Name = "Proveedor")]
        public string Proveedor { get; set; }
        [Display(Name = "Forma de Pago")]
        public string FormaPago { get; set; }
        [Display(Name = "Fecha Entrega")]
        public string FechaEntrega { get; set; }
        [Display(Name = "Fecha radicación")]
        public string FechaRadicacion { get; set; }
        [Display(Name = "Vigencia Inicial")]
        public string FechaVigenciaInicial { get; set; }
        [Display(Name = "Vigencia Final")]
        public string FechaVigenciaFinal { get; set; }
        [Display(Name = "Lugar Entrega")]
        public string LugarEntrega { get; set; }
        [Display(Name = "Observación")]
        public string Observacion { get; set; }
        [Display(Name = "Nota Legal")]
        public string NotaLegal { get; set; }
        [Display(Name = "Usuario Creador")]
        public string Usuario { get; set; }
        [Display(Name = "Fecha y Hora Creación")]
        public string FechaHoraCreacion { get; set; }
        [Display(Name = "Estado")]
        public string Estado { get; set; }
        /// <summary>
        /// Numeric form of the state whose text sits in Estado.
        /// </summary>
        public long EstadoId { get; set; }
    }
}
