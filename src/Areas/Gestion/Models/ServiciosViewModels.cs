/*
 * Form for adding a service to a supplier. ProveedorId and Nombre identify the supplier,
 * ListaServicios feeds the dropdown, and ServicioId carries the choice. ServicioId has no Required
 * attribute, so a missing selection binds as 0. The constructor sets the option list to an empty
 * list.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;


namespace SelraVia.Areas.Gestion.Models
{
    public class ServiciosViewModel
    {
        public ServiciosViewModel()
        {
            ListaServicios = new List<SelectListItem>();
        }

        public long ProveedorId { get; set; }
        public string Nombre { get; set; }
        [Display(Name = "Agregue un servicio")]
        public long ServicioId { get; set; }
        public IEnumerable<SelectListItem> ListaServicios { get; set; }
    }
    public class ListarServicioViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
    }
}
