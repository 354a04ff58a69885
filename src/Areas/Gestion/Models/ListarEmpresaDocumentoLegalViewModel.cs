/*
 * Display row for a company legal document, with its expiry date, state and notify addresses held
 * as strings, plus the document type options for a dropdown.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class ListarEmpresaDocumentoLegalViewModel
    {
        public long Id { get; set; }
        public long EmpresaId { get; set; }
        public long DocumentoId { get; set; }
        public string NombreDocumento { get; set; }
        public string FechaVencimiento { get; set; }
        public string Nombre { get; set; }
        public string Estado { get; set; }
        public string NotificarEmail { get; set; }
        [Display(Name ="Tipo de documento")]
        public long DocLegalEmpresaId { get; set; }
        public List<SelectListItem> ListaTipoDocumentoLegal { get; set; }

        /// <summary>
        /// Starts the type options empty so a view can render them without a null check.
        /// </summary>
        public ListarEmpresaDocumentoLegalViewModel()
        {
            this.ListaTipoDocumentoLegal = new List<SelectListItem>();
        }
    }
}
