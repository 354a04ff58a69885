/*
 * Read-only header of one budget version: company, type, classification, client, work order,
 * commission type, validity dates, state and last save. Most fields are display strings, while
 * EmpresaId and EstadoId keep the keys. PresupuestoEditable derives from EstadoId whether the
 * version may still be edited.
 */
using SelraVia.Helpers;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Produccion.Models
{

    public class ConsultarPresupuestoViewModel
    {
        public long PresupuestoId { get; set; }
        public long PresupuestoVersionId { get; set; }

        [Display(Name = "Versión Interna")]
        public int VersionInterna { get; set; }
        [Display(Name = "Versión Externa")]
        public int VersionExterna { get; set; }

        [Display(Name = "Empresa")]
        public string Empresa { get; set; }
        /// <summary>
        /// Key of the company whose name is in Empresa.
        /// </summary>
        public long EmpresaId { get; set; }

        [Display(Name = "Tipo")]
        public string Tipo { get; set; }

        [Display(Name = "Clasificación")]
        public string Clasificacion { get; set; }

        [Display(Name = "Centro de costo")]
        public string CentroCosto { get; set; }

        [Display(Name = "Cliente")]
        public string Cliente { get; set; }

        [Display(Name = "Orden de Trabajo")]
        public string OrdenTrabajo { get; set; }

        [Display(Name = "Tipo de Comisión")]
        public string TipoComision { get; set; }

        [Display(Name = "Producto")]
        public string Producto { get; set; }

        [Display(Name = "Referencia")]
        public string Referencia { get; set; }

        /// <summary>
        /// Validity dates are strings tagged with the dd/MM/yyyy pattern through the Fecha
        /// attribute rather than DateTime values.
        /// </summary>
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Vigencia inicial")]
        public string VigenciaInicial { get; set; }

        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Vigencia final")]
        public string VigenciaFinal { get; set; }

        [Display(Name = "Número de aprobación")]
        public string NumeroAprobacion { get; set; }
        [Display(Name = "Lugar de ejecución")]
        public string LugarEjecucion { get; set; }

        [Display(Name = "Dirigido a")]
        public string DirigidoA { get; set; }

        [Display(Name = "Identificador Cliente")]
        public string IdentificadorCliente { get; set; }

        [Display(Name = "Centro de Costo Cliente")]
        public string CentroCostoCliente { get; set; }

        [Display(Name = "Estado")]
        public string Estado { get; set; }
        /// <summary>
        /// Numeric state that PresupuestoEditable compares against the EstadoPresupuesto values.
        /// </summary>
        public long EstadoId { get; set; }

        public int Bloqueo { get; set; }

        public bool PresupuestoEditable
        {
            get
            {
                // Compares EstadoId with the GetHashCode of each listed state; for an int-backed
                // enum that is the state's numeric value. If EstadoId matches any listed state
                // (pending approval, rejected, cancelled, closed, pending closure or cancellation,
                // quotation states, total edit), the result is false. An id matching none of them
                // gives true. For example, the Rechazado value gives false, while a state outside
                // the list gives true.
                return EstadoId != ProduccionCustom.EstadoPresupuesto.PendienteDeAprobacion.GetHashCode()
                    && EstadoId != ProduccionCustom.EstadoPresupuesto.Rechazado.GetHashCode()
                    && EstadoId != ProduccionCustom.EstadoPresupuesto.Cancelado.GetHashCode()
                    && EstadoId != ProduccionCustom.EstadoPresupuesto.Cerrado.GetHashCode()
                    && EstadoId != ProduccionCustom.EstadoPresupuesto.CierreRechazado.GetHashCode()
                    && EstadoId != ProduccionCustom.EstadoPresupuesto.PendienteDeCierre.GetHashCode()
                    && EstadoId != ProduccionCustom.EstadoPresupuesto.PendienteDeCancelacion.GetHashCode()
                    && EstadoId != ProduccionCustom.EstadoPresupuesto.Cancelado.GetHashCode()
                    && EstadoId != ProduccionCustom.EstadoPresupuesto.CancelacionRechazada.GetHashCode()
                    && EstadoId != ProduccionCustom.EstadoPresupuesto.CotizacionPendientePorAprobar.GetHashCode()
                    && EstadoId != ProduccionCustom.EstadoPresupuesto.CotizacionRechazada.GetHashCode()
                    && EstadoId != ProduccionCustom.EstadoPresupuesto.EdicionTotal.GetHashCode();
            }
        }

        [Display(Name = "Último guardado")]
        public string FechaHoraUltimaModificacion { get; set; }

    }
}
