/*
 * Form data for recording a client status on a task: the task id and number, a status chosen from
 * ListaStatusCliente, a delivery date and required observations.
 */
using SelraVia.Helpers;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.Web.UI.WebControls;
using System.Web.Mvc;


namespace SelraVia.Areas.Trafico.Models
{
    public class CrearTareaStatusClienteViewModel
    {
        /// <summary>
        /// Gives ListaStatusCliente an empty list, so a newly built model has no null list before
        /// options are loaded.
        /// </summary>
        public CrearTareaStatusClienteViewModel()
        {
            this.ListaStatusCliente = new List<SelectListItem>();
        }
        public long TareaId { get; set; }
        public string Numero { get; set; }


        [Required]
        [Display(Name = "Status (*)")]
        public long StatusClienteId { get; set; }
        public List<SelectListItem> ListaStatusCliente { get; set; }

        /// <summary>
        /// FechaEntrega is kept as text; the Fecha attribute is given the day-first pattern
        /// dd/MM/yyyy.
        /// </summary>
        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de Entrega (*)")]
        public string FechaEntrega { get; set; }

        [Required]
        [Display(Name = "Observaciones (*)")]
        public string Observaciones { get; set; }

    }

    
}
