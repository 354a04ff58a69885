/*
 * Holds one string, FechaHoy, with no format fixed by the type.
 */
using System.Web;

namespace SelraVia.Areas.Trafico.Models
{
    public class TimeTableViewModel
    {
    
        public string FechaHoy { get; set; }
    }
}
