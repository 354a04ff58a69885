/*
 * One row in a budget's list of production orders: both version numbers, supplier, payment method,
 * dates, creator, creation timestamp and state. Every date and timestamp is a preformatted string,
 * and no attributes are attached.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class PresupuestoOrdenProduccionViewModel
    {
        public long Id { get; set; }
        public int PresupuestoVersionInterna { get; set; }
        public int PresupuestoVersionExterna { get; set; }
        public string Proveedor { get; set; }
        public string FormaPago { get; set; }
        public string FechaEntrega { get; set; }
        public string FechaRadicacion { get; set; }
        public string FechaVigenciaInicial { get; set; }
        public string FechaVigenciaFinal { get; set; }
        public string LugarEntrega { get; set; }
        public string Usuario { get; set; }
        public string FechaHoraCreacion { get; set; }
        public string Estado { get; set; }
    }
}
