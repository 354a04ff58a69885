/*
 * Form input for emailing chosen legal documents of a company to a list of addresses, with a
 * required subject and message and a required document type picked from DocumentosLegalesEmpresa.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class EnviarCorreolViewModel
    {

        public long EmpresaId { get; set; }
        public List<string> Correos { get; set; }
        [Display(Name = "Enviar a email")]
        public string NotificarCorreos
        {
            // Correos must be set before this is read, because the getter calls ToArray on it with
            // no null check; ["a","b"] gives "a,b".
            get
            {
               
                return string.Join(",", Correos.ToArray());
            }
        }
        public List<long> DocumentosLegales { get; set; }
        [Required]
        public string Asunto { get; set; }
        [Required]
        public string Mensaje { get; set; }
        [Required]
        [Display(Name = "Tipo de documento (*)")]
        public long DocumentoLegalId { get; set; }
        public List<SelectListItem> DocumentosLegalesEmpresa { get; set; }

    }
}
