/*
 * Form model for moving a work order to another client and product. Client, product and client
 * professional each get an id for the new choice, a name for the current value and a dropdown
 * list. The other fields are display-only text. The constructor creates the client and product
 * lists, while ListaProfesionalesCliente stays null until assigned.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Models
{
    public class TrasladarOrdenTrabajoViewModel
    {
        public TrasladarOrdenTrabajoViewModel()
        {
            ListaClientes = new List<SelectListItem>();
            ListaProductos = new List<SelectListItem>();
        }

        public long OrdenTrabajoId { get; set; }

        [Display(Name = "Código")]
        public string Codigo { get; set; }

        [Display(Name = "Empresa")]
        public string Empresa { get; set; }
        public long EmpresaId { get; set; }

        [Display(Name = "Cliente")]
        public long ClienteId { get; set; }
        public string Cliente { get; set; }
        public List<SelectListItem> ListaClientes { get; set; }

        [Display(Name = "Producto")]
        public long ProductoId { get; set; }
        public string Producto { get; set; }
        public List<SelectListItem> ListaProductos { get; set; }

        /// <summary>
        /// Nullable, so the move can leave the client professional unset.
        /// </summary>
        [Display(Name = "Profesional cliente")]
        public long? ProfesionalClienteId { get; set; }
        public string ProfesionalCliente { get; set; }
        public List<SelectListItem> ListaProfesionalesCliente { get; set; }

        [Display(Name = "Director")]
        public string NombreDirector { get; set; }

        [Display(Name = "Ejecutivo")]
        public string NombreEjecutivo { get; set; }

        [Display(Name = "Productor ejecutivo")]
        public string NombreProductorEjecutivo { get; set; }

        [Display(Name = "Referencia")]
        public string Referencia { get; set; }

        [Display(Name = "Descripción")]
        public string Descripcion { get; set; }

        /// <summary>
        /// Required and capped at 100 characters, so a move cannot be posted without a non-blank
        /// note.
        /// </summary>
        [Required]
        [MaxLength(100)]
        [Display(Name = "Observaciones")]
        public string Observaciones { get; set; }

        [Display(Name = "SubProducto")]
        public string SubProducto { get; set; }
    }
}
