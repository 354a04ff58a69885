/*
 * One social network of a company, with its name, web address and logo. The uploaded file goes in
 * LogoRedSocial and a stored path goes in LogoRedSocialPath as text.
 */
using System.ComponentModel.DataAnnotations;
using SelraVia.Helpers;

namespace SelraVia.Areas.Gestion.Models
{
    public class RedSocialEmpresaViewModel
    {
        public long Id { get; set; }
        [Required]
        [MaxLength(150)]
        [Display(Name = "Nombre (*)")]
        public string NombreRedSocial { get; set; }

        [Required]
        [MaxLength(150)]
        [DataAnnotationsExtensions.Url(DataAnnotationsExtensions.UrlOptions.RequireProtocol, ErrorMessage = "La Dirección Web no es valida")]
        [Display(Name = "Dirección web (*)")]
        public string UrlRedSocial { get; set; }

        [Display(Name = "Logo (150px x 150px) (*)")]
        public FileP LogoRedSocial { get; set; }

        public string LogoRedSocialPath { get; set; }
    }
}
