/*
 * Holds a company id together with its commercial name and logo path as text.
 */
namespace SelraVia.Areas.Gestion.Models {
    using System.Web;

    public class ListarEmpresaProveedorViewModel {
        public long EmpresaId { get; set; }
        public string NombreComercial { get; set; }
        public string LogoPath { get; set; }
    }
}
