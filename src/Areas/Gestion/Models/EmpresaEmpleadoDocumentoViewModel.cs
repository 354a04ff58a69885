/*
 * View models for an employee's legal documents. They cover a list filter keyed by employee, a row
 * per document, and create and edit forms. Each form pairs a document-type dropdown with the
 * selected type id and accepts an uploaded PDF as an HttpPostedFileBase, next to an ArchivoModel
 * property.
 */
using SelraVia.Helpers;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class ListarEmpleadoDocumentoViewModel
    {
        public long EmpleadoId { get; set; }
    }
    public class EmpleadoDocumentoViewModel
    {
        public long Id { get; set; }
        public long DocumentoId { get; set; }
        public string Nombre { get; set; }
        public string TipoDocumento { get; set; }
        public string Estado { get; set; }
    }
    /// <summary>
    /// On creation, the file upload is required alongside a 5-to-100-character name and a document
    /// type.
    /// </summary>
    public class CrearEmpleadoDocumentoViewModel
    {
        public long EmpleadoId { get; set; }

        [Required]
        [StringLength(100, MinimumLength = 5)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }

        [Required]
        [Display(Name = "Tipo de documento (*)")]
        public long TipoDocumentoLegalId { get; set; }
        /// <summary>
        /// Select items for the type dropdown. They are not posted back, so they need reloading
        /// when a failed form is shown again.
        /// </summary>
        public List<SelectListItem> DocumentosLegales { get; set; }

        [Required]
        [Display(Name = "Carga de archivo PDF (*)")]
        public HttpPostedFileBase Documento { get; set; }
        public ArchivoModel DocumentoModel { get; set; }
    }
    public class EditarEmpleadoDocumentoViewModel
    {
        /// <summary>
        /// Starts the dropdown list empty so the edit view can render before any items are added.
        /// </summary>
        public EditarEmpleadoDocumentoViewModel()
        {
            DocumentosLegales = new List<SelectListItem>();
        }
        public long EmpleadoId { get; set; }
        public long DocumentoId { get; set; }
        /// <summary>
        /// This id and TipoDocumentoLegalId are separate properties, and only TipoDocumentoLegalId
        /// carries the required dropdown validation.
        /// </summary>
        public long DocumentoLegalId { get; set; }
        public bool Estado { get; set; }

        [Required]
        [StringLength(100, MinimumLength = 5)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }

        [Required]
        [Display(Name = "Tipo de documento (*)")]
        public long TipoDocumentoLegalId { get; set; }
        public List<SelectListItem> DocumentosLegales { get; set; }

        /// <summary>
        /// Unlike the create form, no Required attribute is set here, so an edit may be posted
        /// without any file.
        /// </summary>
        [Display(Name = "Reemplazar archivo PDF")]
        public HttpPostedFileBase Documento { get; set; }
        public ArchivoModel DocumentoModel { get; set; }
    }
}
