/*
 * Holds the same three values as the provider menu model, but the id is named Id.
 */
using System.Web;

namespace SelraVia.Areas.Gestion.Models
{
    public class MenuEmpresaViewModel
    {
        public long Id { get; set; }
        public string NombreComercial { get; set; }
        public string LogoPath { get; set; }
    }
}
