/*
 * Carries an Id and a free-text comment whose Display label asks for comments; with no validation
 * attribute, the comment may be empty or null.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;
using SelraVia.Helpers;
using ValidationAttribute = System.ComponentModel.DataAnnotations.ValidationAttribute;

namespace SelraVia.Areas.Produccion.Models
{
    public class EnviarAprobacionViewModel
    {
        public long Id { get; set; }

        [Display(Name = "Por favor ingrese los comentarios correspondientes")]
        public string ObservacionPresupuesto { get; set; }
    }
}
