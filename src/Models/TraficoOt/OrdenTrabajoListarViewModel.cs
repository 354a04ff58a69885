/*
 * Filter form for the work-order list. Each filter pairs a selected id with its dropdown options,
 * covering assignment type, year, state, task state and creation types.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Models
{
    public class OrdenTrabajoListarViewModel
    {
        public OrdenTrabajoListarViewModel()
        {
            // The chained assignment gives ListaTiposAsignaciones, ListaAnios and ListaEstados one
            // shared list instance, so an item added to one appears in all three until one of them
            // is replaced. The task and creation-type lists stay null.
            ListaTiposAsignaciones = ListaAnios = ListaEstados = new List<SelectListItem>();
        }

        [Display(Name = "Filtro")]
        public long TipoAsignacionId { get; set; }
        public List<SelectListItem> ListaTiposAsignaciones { get; set; }

        [Display(Name = "Año")]
        public long AnioId { get; set; }
        public List<SelectListItem> ListaAnios { get; set; }

        [Display(Name = "Estado")]
        public long EstadoId { get; set; }
        public List<SelectListItem> ListaEstados { get; set; }

        [Display(Name = "Estado Tarea")]
        public long TareaEstadoId { get; set; }
        public List<SelectListItem> ListaTareasEstados { get; set; }

        [Display(Name = "")]
        public long TareaTipoCreacionId { get; set; }
        public List<SelectListItem> ListaTareaTiposCreacion { get; set; }

        public long TipoCreacionId { get; set; }
        public List<SelectListItem> ListaTiposCreacion { get; set; }


    }
}
