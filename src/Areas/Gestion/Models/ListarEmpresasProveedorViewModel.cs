/*
 * Links a company to a provider. The company is chosen by id from ListaEmpresas, which the
 * constructor starts empty, and the link also holds a payment day and an Estado flag.
 */
namespace SelraVia.Areas.Gestion.Models {
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Mvc;
    using System.ComponentModel.DataAnnotations;

    public class ListarEmpresasProveedorViewModel {
        public ListarEmpresasProveedorViewModel() {
            this.ListaEmpresas = new List<SelectListItem>();
        }
        public long Id { get; set; }
        [Required]
        [Display(Name = "Empresa (*)")]
        public long EmpresaId { get; set; }
        public IEnumerable<SelectListItem> ListaEmpresas { get; set; }
        /// <summary>
        /// VerEmpresaProveedorViewModel keeps a list of these rows in its Empresas property.
        /// </summary>
        [Required]
        [Display(Name = "Dia de pago (*)")]
        public int DiaPago { get; set; }
        public string NombreEmpresa { get; set; }
        public bool Estado { get; set; }
    }
}
