/*
 * A minimal company entry with Id, commercial name and logo text. It is the element type of
 * ListarEmpresaViewModel.ListaEmpresas.
 */
namespace SelraVia.Areas.Gestion.Models {
    using System.Web;

    public class EmpresaViewModel {
        public long Id { get; set; }
        public string NombreComercial { get; set; }
        public string Logo { get; set; }
    }
}
