/*
 * Models a client's legal documents: a list row with names and status already as text, and a
 * registration form whose only validated inputs are the document type, a required PDF upload and
 * Estado.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;
using SelraVia.Helpers;

namespace SelraVia.Areas.Gestion.Models.ClienteDocumentoLegal
{
    public class ClienteDocumentoLegalViewModel
    {
        public long Id { get; set; }

        public long DocumentoId { get; set; }

        public string NombreDocumento { get; set; }

        public string Cliente { get; set; }

        public string Nit { get; set; }

        public string TipoDocumento { get; set; }

        public string Estado { get; set; }

    }
    

    /// <summary>
    /// ViewModel que permite registrar documentos legales del cliente
    /// </summary>
    public class RegistroClienteDocumentoLegalViewModel
    {
        /// <summary>
        /// Id, DocumentoId and ClienteId carry no attributes, so the form passes validation
        /// whatever they hold.
        /// </summary>
        public long Id { get; set; }

        public long DocumentoId { get; set; }

        public long ClienteId { get; set; }

        [Required]

        [Display(Name = "Tipo de documento (*)")]
        public long TipoDocumentoId { get; set; }

        /// <summary>
        /// Options for TipoDocumentoId; the class has no constructor, so this stays null until the
        /// caller sets it.
        /// </summary>
        public List<SelectListItem> TiposDocumento { get; set; }

        [Required]

        [Display(Name = "Carga de archivo PDF (*)")]
        public HttpPostedFileBase Documento { get; set; }

        public ArchivoModel DocumentoModel { get; set; }

        [Required]

        public bool Estado { get; set; }



    }


}
