/*
 * Models for provider legal documents: an empty type, a listing row that joins provider and
 * document ids with their names and tax id, and a creation model. The creation model takes the
 * uploaded PDF and also holds an ArchivoModel from the helpers.
 */
using SelraVia.Helpers;
using System.Web;

namespace SelraVia.Areas.Gestion.Models
{
    public class ProveedorDocumentoLegalViewModel
    {
    }

    public class ListarProveedorDocumentoLegalViewModel
    {
        public long Id { get; set; }

        public string Nit { get; set; }

        public long ProveedorId { get; set; }

        public long DocumentoId { get; set; }

        public string NombreDocumentoLegal { get; set; }


        public string NombreProveedor { get; set; }
    }

    public class CrearProveedorDocumentoLegalViewModel
    {
        public CrearProveedorDocumentoLegalViewModel()
        {

        }

        public long Id { get; set; }

        public string Nit { get; set; }

        public long ProveedorId { get; set; }

        public long DocumentoId { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Tipo de documento (*)")]
        public long NombreDocumentoLegal { get; set; }

        public long NombreProveedor { get; set; }

        /// <summary>
        /// Required fails when no file is posted, because the binder then leaves this property
        /// null.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Carga de archivo PDF (*)")]
        public System.Web.HttpPostedFileBase Documento { get; set; }

        public ArchivoModel DocumentoModel { get; set; }
    }
}
