/*
 * A flat row for a legal document, with its ids plus the Nit, document name and provider name as
 * plain values.
 */
namespace SelraVia.Areas.Gestion.Models {
    using System.Web;
    using System.Web.Mvc;

    public class EmpresaProveedorDocumentoLegalViewModel {
        public long Id { get; set; }
        public string Nit { get; set; }
        public long DocumentoId { get; set; }
        public string NombreDocumentoLegal { get; set; }
        public string NombreProveedor { get; set; }
    }
}
