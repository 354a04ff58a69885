using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;
using SelraVia.Helpers;


namespace SelraVia.Areas.Trafico.Models
{
    /// <summary>
    /// viewModel de campaña
    /// </summary>
    public class CamapanaViewModel
    {
        public CamapanaViewModel()
        {
            // Empty rather than null, so the company drop-down can be built before the controller
            // supplies its options.
            ListaEmpresas = new List<SelectListItem>();
        }

        /// <summary>
        /// empresaId
        /// </summary>
        [Display(Name = "Seleccione una Empresa:")]
        public long EmpresaId { get; set; }

        /// <summary>
        /// listaEmpresas
        /// </summary>
        public IEnumerable<SelectListItem> ListaEmpresas { get; set; }
    }

    /// <summary>
    /// crear CrearCampanaViewModel
    /// </summary>
    public class CrearCamapanaViewModel
    {
        public CrearCamapanaViewModel()
        {
            // Empty rather than null, as in CamapanaViewModel. CrearEmpresaId and CrearClienteId
            // are non-nullable, so a missing selection binds as 0.
            ListaEmpresas = new List<SelectListItem>();
        }
        /// <summary>
        /// empresaId
        /// </summary>
        [Display(Name = "Seleccione una Empresa:")]
        public long CrearEmpresaId { get; set; }

        /// <summary>
        /// listaEmpresas
        /// </summary>
        public IEnumerable<SelectListItem> ListaEmpresas { get; set; }

        /// <summary>
        /// Cliente Id
        /// </summary>
        public long CrearClienteId { get; set; }

        /// <summary>
        /// nombre de la Campana
        /// </summary>
                
        public string Nombre { get; set; }
    }

    /// <summary>
    /// ListasCampana
    /// </summary>
    public class ListasCampana
    {
        /// <summary>
        /// Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// empresa
        /// </summary>
        public string Empresa { get; set; }

        /// <summary>
        /// cliente
        /// </summary>
        public string Cliente { get; set; }

        /// <summary>
        /// estado
        /// </summary>
        public bool Estado { get; set; }

        /// <summary>
        /// Nombre
        /// </summary>
        public string Nombre{ get; set; }
    }

    /// <summary>
    /// EditarCampana
    /// </summary>
    public class EditarCampana
    {
        /// <summary>
        /// Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Descripcion
        /// </summary>
        public string Descripcion { get; set; }
    }
}
