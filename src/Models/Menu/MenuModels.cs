/*
 * Carries a single count, as a long.
 */
using PPE.Utils;
using System.Web;

namespace SelraVia.Models.Menu
{
    public class GeneralViewModel
    {
        public long Cantidad { get; set; }
    }
}
