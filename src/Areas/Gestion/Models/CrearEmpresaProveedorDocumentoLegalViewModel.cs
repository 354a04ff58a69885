/*
 * Binds an uploaded legal document together with its company and document ids. The only validation
 * here is that a file is posted; PDF appears only in the label text. DocumentoModel is a separate
 * ArchivoModel from Helpers.
 */
namespace SelraVia.Areas.Gestion.Models {
    using System.Web;
    using System.ComponentModel.DataAnnotations;
    using SelraVia.Helpers;

    public class CrearEmpresaProveedorDocumentoLegalViewModel {
        public long Id { get; set; }
        public long DocumentoId { get; set; }
        [Display(Name = "Tipo de documento (*)")]
        public string NombreDocumentoLegal { get; set; }
        public long NombreProveedor { get; set; }
        [Required]
        [Display(Name = "Carga de archivo PDF (*)")]
        public HttpPostedFileBase Documento { get; set; }
        public ArchivoModel DocumentoModel { get; set; }
        public long EmpresaId { get; set; }
    }
}
