/*
 * List row and form for man-hour activity types per traffic department. The row holds display
 * text, and the form holds the chosen department and activity type with their option lists.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class TiposActividadHoraHombreViewModel
    {
        public long Id { get; set; }
        public string DepartamentoTrafico { get; set; }
        public string TipoActividad { get; set; }
        public string Estado { get; set; }
    }

    public class RegistroTiposActividadHoraHombreViewModel
    {
        public long Id { get; set; }
        [Required]
        [Display(Name = "Departamento de trafico")]
        public long? DepartamentoTraficoId { get; set; }
        public List<SelectListItem> DepartamentosTrafico { get; set; }
        [Required]
        [Display(Name = "Tipo de actividad")]
        public long TipoActividad { get; set; }
        public List<SelectListItem> TiposActividades { get; set; }

        public bool Estado { get; set; }
    }
}
