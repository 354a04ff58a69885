/*
 * List row for a TipoPago; Estado is a string here, while the edit form uses a bool.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class TipoPagoViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Estado { get; set; }
    }
}
