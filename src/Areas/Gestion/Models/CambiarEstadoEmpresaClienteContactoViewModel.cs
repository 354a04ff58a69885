/*
 * Carries a contact id and the bool state to switch that contact to.
 */
using System.Web;

namespace SelraVia.Areas.Gestion.Models
{
    public class CambiarEstadoEmpresaClienteContactoViewModel
    {
        public long Id { get; set; }

        public bool Estado { get; set; }
    }
}
