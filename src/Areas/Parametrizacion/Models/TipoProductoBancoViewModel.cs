/*
 * List row for a TipoProductoBanco, with Estado held as a string rather than a bool.
 */
using System.Web;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class TipoProductoBancoViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Estado { get; set; }
    }
}
