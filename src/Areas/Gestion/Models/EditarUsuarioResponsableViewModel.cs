/*
 * Carries just a record Id and its new Estado value.
 */
using System.Web;

namespace SelraVia.Areas.Gestion.Models
{
    public class EditarUsuarioResponsableViewModel
    {
        public long Id { get; set; }
        public bool Estado { get; set; }
    }
}
