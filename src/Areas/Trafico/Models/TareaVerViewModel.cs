/*
 * Carries a single Url string, labelled Url for display.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SelraVia.Areas.Trafico.Models
{
    public class TareaVerViewModel
    {

        [Display(Name = "Url")]
        public string Url { get; set; }
    }

}
