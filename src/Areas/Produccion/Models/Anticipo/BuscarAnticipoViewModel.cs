/*
 * Search criteria for advances: a selected advance state id with the options for its dropdown,
 * plus a free-text filter.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Models
{
    public class BuscarAnticipoViewModel
    {
        public BuscarAnticipoViewModel()
        {
            // Options start as an empty list rather than null.
            ListaEstadoAnticipos = new List<SelectListItem>();
        }

        [Display(Name = "Estado anticipo: ")]
        public long EstadoAnticipoId { get; set; }
        public List<SelectListItem> ListaEstadoAnticipos { get; set; }
        [Display(Name = "Filtro de busqueda: ")]
        public string filtro { get; set; }        
    }
}
