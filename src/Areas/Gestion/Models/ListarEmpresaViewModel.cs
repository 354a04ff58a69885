/*
 * Wraps a list of EmpresaViewModel entries; ListaEmpresas stays null until assigned.
 */
namespace SelraVia.Areas.Gestion.Models {
    using System.Collections.Generic;
    using System.Web.Mvc;
    
    public class ListarEmpresaViewModel {
        public List<EmpresaViewModel> ListaEmpresas { get; set; }
    }
}
