using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;
using SelraVia.Helpers;


namespace SelraVia.Areas.Trafico.Models
{
    public class AsociarCampanaVierModel
    {
        public AsociarCampanaVierModel()
        {
            // Empty rather than null until the controller fills in the company options.
            ListaEmpresas = new List<SelectListItem>();
        }

        /// <summary>
        /// Non-nullable, so an unselected company arrives as 0 rather than null.
        /// </summary>
        [Display(Name = "Seleccione una Empresa:")]
        public long AsociarEmpresaId { get; set; }

        public IEnumerable<SelectListItem> ListaEmpresas { get; set; }

        /// <summary>
        /// Cliente Id
        /// </summary>
        public long AsociarClienteId { get; set; }

        /// <summary>
        /// Campana Id
        /// </summary>
        public long AsociarCampanaId { get; set; }

        
        /// <summary>
        /// Not set in the constructor. It stays null when no ids are posted or assigned, so an
        /// empty selection is null, not an empty list.
        /// </summary>
        public List<long> ListaOt { get; set;}


    }

    

    /// <summary>
    /// ListarOtViewModel
    /// </summary>
    public class ListarOtViewModel
    {
        /// <summary>
        /// codigo
        /// </summary>
        public string Codigo { get; set; }

        /// <summary>
        /// Ejecutivo
        /// </summary>
        public string Ejecutivo { get; set; }

        /// <summary>
        /// Referencia
        /// </summary>
        public string Referencia { get; set; }

        /// <summary>
        /// Id
        /// </summary>
        public long Id { get; set; }       
    }

    /// <summary>
    /// ListasAsociacion
    /// </summary>
    public class ListasAsociacion
    {
        /// <summary>
        /// Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Ejecutivo
        /// </summary>
        public string Ejecutivo { get; set; }

        /// <summary>
        /// Ot
        /// </summary>
        public string Ot { get; set; }

        /// <summary>
        /// Referencia
        /// </summary>
        public string Referencia { get; set; }

        /// <summary>
        /// Fecha
        /// </summary>
        public string Fecha { get; set; }

        /// <summary>
        /// Hora
        /// </summary>
        public string Hora { get; set; }
    }
}
