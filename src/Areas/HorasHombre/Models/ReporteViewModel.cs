/*
 * Data for report views: a logo value and the user's id.
 */
using System.Web;

namespace SelraVia.Areas.HorasHombre.Models
{
    public class ReporteViewModel
    {
        public string Logo { get; set; }
        public long UsuarioId { get; set; }
    }
}
