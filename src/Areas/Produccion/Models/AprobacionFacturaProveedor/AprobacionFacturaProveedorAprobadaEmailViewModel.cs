/*
 * Holds the supplier invoice details for an approved-invoice email: document, purchase order,
 * budget number and external version, company, client and work order, filing date, sender, the two
 * email addresses, invoice state, invoice and due dates as text, and the amounts.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class AprobacionFacturaProveedorAprobadaEmailViewModel
    {
        public long Id { get; set; }
        public string NumeroDocumento { get; set; }
        public long OrdenCompra { get; set; }
        public long NumeroPresupuesto { get; set; }
        public long VersionExterna { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
        public string OrdenTrabajo { get; set; }
        public string DescripcionOrdenTrabajo { get; set; }
        public string Referencia { get; set; }
        public string FechaRadicacion { get; set; }
        public string EnviadoPor { get; set; }
        public string CorreoEmpresarial { get; set; }
        public string CorreoPersonal { get; set; }
        public string EstadoFactura { get; set; }
        public string FechaFactura { get; set; }
        public string FechaVencimiento { get; set; }
        public decimal Valor { get; set; }
        public decimal Impuestos { get; set; }
        /// <summary>
        /// Total is a plain property; nothing here derives it from Valor plus Impuestos.
        /// </summary>
        public decimal Total { get; set; }
    }
}
