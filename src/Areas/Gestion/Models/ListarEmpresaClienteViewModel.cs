/*
 * Carries only the id of the company whose clients are listed.
 */
using System.Web;

namespace SelraVia.Areas.Gestion.Models
{
    public class ListarEmpresaClienteViewModel
    {
        public long EmpresaId { get; set; }
    }
}
