/*
 * Carries a record Id and a numeric Estado value for a state change.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Trafico.Models
{
    public class CambiarEstadoClienteViewModel
    {
        public long Id { get; set; }
        public long Estado { get; set; }
    }
}
