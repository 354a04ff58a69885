/*
 * Flat row for a list of advances to disburse: advance, budget and version ids, who registered it
 * and why, three dates held as strings, payment method and state as text, and four separate
 * decimal totals.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class ListarAnticipoDesembolsarViewModel
    {
        public long Id { get; set; }
        public long PresupuestoId { get; set; }
        public long VersionPresupuesto { get; set; }
        public string UsuarioRegistro { get; set; }
        public string RazonSolicitud { get; set; }
        public string FechaRegistro { get; set; }
        public string FechaAnticipo { get; set; }
        public string FechaLegalizacionAnticipo { get; set; }
        public string FormaPago { get; set; }
        public string Estado { get; set; }
        public decimal TotalAnticipo { get; set; }
        public decimal TotalLegalizado { get; set; }
        public decimal TotalDesembolsado { get; set; }
        public decimal TotalLegalizadoAprobado { get; set; }
    }
}
