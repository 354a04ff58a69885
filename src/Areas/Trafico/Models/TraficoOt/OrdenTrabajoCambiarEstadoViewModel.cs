/*
 * Form model for changing a work order's state. The order's details are display-only text, while
 * OrdenTrabajoId, EstadoId, RazonId and Justificacion are the values posted back.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Models
{
    public class OrdenTrabajoCambiarEstadoViewModel
    {

        public long OrdenTrabajoId { get; set; }

        public long EstadoId { get; set; }

        [Display(Name = "Código")]
        public string Codigo { get; set; }

        [Display(Name = "Empresa")]
        public string Empresa { get; set; }

        [Display(Name = "Cliente")]
        public string Cliente { get; set; }


        [Display(Name = "Producto")]
        public string Producto { get; set; }

        [Display(Name = "Profesional cliente")]
        public string ProfesionalCliente { get; set; }

        [Display(Name = "Director")]
        public string NombreDirector { get; set; }

        [Display(Name = "Ejecutivo")]
        public string NombreEjecutivo { get; set; }

        [Display(Name = "Productor ejecutivo")]
        public string NombreProductorEjecutivo { get; set; }

        [Display(Name = "Referencia")]
        public string Referencia { get; set; }

        [Display(Name = "Descripcion")]
        public string Descripcion { get; set; }

        [Display(Name = "Razon (*)")]
        public long RazonId { get; set; }
        /// <summary>
        /// The constructor does not create ListaRazones, so whoever builds the model must assign it
        /// before a view enumerates it.
        /// </summary>
        public List<SelectListItem> ListaRazones { get; set; }

        [Display(Name = "Justificación")]
        public string Justificacion { get; set; }
    }

 
}
