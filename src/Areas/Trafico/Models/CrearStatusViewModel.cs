/*
 * Form data for adding a required free-text status to the request in IdSolicitud, with the acting
 * user kept in UsuarioId.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Models
{
    public class CrearStatusViewModel
    {
        public long IdSolicitud { get; set; }
        [Required]
        [Display(Name = "Status: (*)")]
        public string Status { get; set; }
        public long UsuarioId { get; set; }

    }
}
