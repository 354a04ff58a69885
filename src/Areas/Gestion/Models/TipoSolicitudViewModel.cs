/*
 * List row and form for administrative request types tied to a traffic department. The row holds
 * text for display, and the form holds the department as a long with its option list.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using SelraVia.Models;

namespace SelraVia.Areas.Gestion.Models
{
    public class TipoSolicitudAdministrativaViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string DepartamentoTrafico { get; set; }
        public string Estado { get; set; }
    }

    public class RegistroTipoSolicitudAdmintrativaViewModel
    {
        public long Id { get; set; }
        [Required]
        [Display(Name ="Nombre (*)")]
        [StringLength(300,MinimumLength = 5)]
        public string Nombre { get; set; }
        [Required]
        [Display(Name = "Departamento de trafico (*)")]
        public long DepartamentoTraficoId { get; set; }
        /// <summary>
        /// No constructor creates DepartamentosTrafico, so it is null until a controller fills it.
        /// </summary>
        public List<SelectListItem> DepartamentosTrafico{ get; set; }
        public bool Estado { get; set; }
}
}
