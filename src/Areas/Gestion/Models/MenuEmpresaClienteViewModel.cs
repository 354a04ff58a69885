/*
 * Company header data for a menu: the id, the trade name and a logo path as text.
 */
using System.Web;

namespace SelraVia.Areas.Gestion.Models
{
    public class MenuEmpresaClienteViewModel
    {
        public long EmpresaId { get; set; }

        public string NombreComercial { get; set; }

        public string LogoPath { get; set; }


    }
}
