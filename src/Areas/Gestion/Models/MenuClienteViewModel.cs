/*
 * Carries a single id for a client menu.
 */
using System.Web;

namespace SelraVia.Areas.Gestion.Models
{
    public class MenuClienteViewModel
    {
        public long Id { get; set; }
    }
}
