/*
 * Holds three ids: the record, its company and its provider, with no validation.
 */
namespace SelraVia.Areas.Gestion.Models {
    using System.Web;
    using System.Web.Mvc;

    public class ListarEmpresaProveedorDocumentoLegalViewModel {
        public long Id { get; set; }
        public long EmpresaId { get; set; }
        public long ProveedorId { get; set; }
    }
}
