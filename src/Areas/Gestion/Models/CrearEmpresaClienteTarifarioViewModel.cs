/*
 * Form input for adding a named rate for a client of a company, with a fresh empty client option
 * list from the constructor. Its fields carry display names only, with no validation attributes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class CrearEmpresaClienteTarifarioViewModel
    {
        public CrearEmpresaClienteTarifarioViewModel() 
        {
            ListaClientes = new List<SelectListItem>();
        }

        public long Id { get; set; }

        public long EmpresaId { get; set; }

        [Display(Name ="Seleccione el cliente (*)")]
        public long ClienteId { get; set; }
        public IEnumerable<SelectListItem> ListaClientes { get; set; }

        [Display(Name ="Ingrese el nombre (*)")]
        public string Nombre { get; set; }

        /// <summary>
        /// A whole number, so a posted value such as "12.5" does not convert to it.
        /// </summary>
        [Display(Name ="Ingrese la tarifa (*)")]
        public int Tarifa { get; set; }

    }
}
