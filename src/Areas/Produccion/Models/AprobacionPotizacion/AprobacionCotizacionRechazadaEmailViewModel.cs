/*
 * Quotation details for a rejected-quotation email, with the same fields in the same order as the
 * approved-quotation model, including both sender addresses and a link.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class AprobacionCotizacionRechazadaEmailViewModel
    {
        public long Id { get; set; }
        public long PresupuestoId { get; set; }
        public long VersionInterna { get; set; }
        public long VersionExterna { get; set; }
        public string PresupuestoTipo { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
        public string Producto { get; set; }
        public string OrdenTrabajo { get; set; }
        public string EnviadoPor { get; set; }
        public string CorreoPersonal { get; set; }
        public string CorreoEmpresarial { get; set; }
        public string FechaHora { get; set; }
        public string Link { get; set; }
    }
}
