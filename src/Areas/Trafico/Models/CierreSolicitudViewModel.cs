/*
 * Form data for closing a request: the request id, a rating chosen from ListaCalificacion, a
 * required observation and the acting user id.
 */
using SelraVia.Helpers;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.Web.UI.WebControls;
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Models
{
    public class CierreSolicitudViewModel
    {
        /// <summary>
        /// Sets ListaCalificacion to an empty list, so a newly built model can be enumerated by a
        /// view before any rating options are added.
        /// </summary>
        public CierreSolicitudViewModel()
        {
            this.ListaCalificacion = new List<SelectListItem>();
        }

        public long SolicitudId { get; set; }

        public IEnumerable<SelectListItem> ListaCalificacion { get; set; }

        [Required]
        [Display(Name = "¿Cómo califica éste servicio?: (*)")]
        public long CalificacionId { get; set; }

        [Required]
        [Display(Name = "Observaciones: (*)")]
        public string Observacion { get; set; }

        public long UsuarioId { get; set; }

    }


}
