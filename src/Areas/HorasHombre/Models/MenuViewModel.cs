/*
 * Data for the menu view: a logo value, the user's id and a role id.
 */
using System.Web;

namespace SelraVia.Areas.HorasHombre.Models
{
    public class MenuViewModel
    {
        public string Logo { get; set; }
        public long UsuarioId { get; set; }
        public int RolId { get; set; }
    }
}
