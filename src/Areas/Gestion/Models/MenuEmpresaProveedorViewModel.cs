/*
 * Holds a company id, commercial name and logo path for a menu entry.
 */
namespace SelraVia.Areas.Gestion.Models {
    using System.Web;

    public class MenuEmpresaProveedorViewModel {
        public long EmpresaId { get; set; }
        public string NombreComercial { get; set; }
        public string LogoPath { get; set; }
    }
}
