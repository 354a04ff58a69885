/*
 * Form model for marking a pending request: the chosen MarcaId should be one of the ListaMarcas
 * options, and the user's id, name and logo are shown alongside it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
namespace SelraVia.Areas.Trafico.Models
{
    public class SolicitudPendienteViewModel
    {
        public SolicitudPendienteViewModel()
        {
            ListaMarcas = new List<SelectListItem>();
        }

        [Display(Name = "Marcar como:")]
        public long MarcaId { get; set; }
        public IEnumerable<SelectListItem> ListaMarcas { get; set; }
        public long? UsuarioId { get; set; }
        public string NombreUsuario { get; set; }
        public string Logo { get; set; }
    }
}
