/*
 * Holds the software configuration form values for how many companies and users are permitted,
 * each required and validated to the range 1 to 999.
 */
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class ConfigSoftwareViewModel
    {
        [Required]
        [Display(Name = "Empresas permitidas (*)")]
        [Range(1, 999)]
        public ushort Empresas { get; set; }

        [Required]
        [Display(Name = "Usuarios permitidos (*)")]
        [Range(1, 999)]
        public ushort Usuarios { get; set; }
    }
}
