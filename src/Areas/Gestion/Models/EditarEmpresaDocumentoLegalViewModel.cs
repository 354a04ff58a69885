/*
 * Form input for editing a company legal document. Unlike creation, the PDF has no [Required], so
 * a save without a new file passes validation. It holds both NotificarCorreos, derived from
 * Correos, and a separately settable NotificarEmail string.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using SelraVia.Helpers;

namespace SelraVia.Areas.Gestion.Models
{
    public class EditarEmpresaDocumentoLegalViewModel
    {
        public long Id { get; set; }
        public long EmpresaId { get; set; }
        public long DocumentoId { get; set; }
        public bool Estado { get; set; }
        [StringLength(100, MinimumLength = 3)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }
        [Required]
        [Display(Name = "Fecha de vencimiento (*)")]
        public string FechaVencimiento { get; set; }
        public string[] Correos { get; set; }

        /// <summary>
        /// Get-only, so model binding never fills it. It is rebuilt from Correos on each read,
        /// giving "" for null and "a,b" for ["a","b"].
        /// </summary>
        [Display(Name = "Notificar a email")]
        public string NotificarCorreos
        {
            get
            {
                if (Correos != null) 
                {
                    return string.Join(",", Correos);
                }
                return "";
            }
        }

        public string NotificarEmail { get; set; }

        [Required]
        [Display(Name = "Tipo de documento (*)")]
        public long DocLegalEmpresaId { get; set; }
        [Display(Name = "Reemplazar archivo PDF")]
        public HttpPostedFileBase Documento { get; set; }
        public ArchivoModel DocumentoModel { get; set; }
    }
}
