/*
 * Form model for editing a work order. Company, client and product are shown as names, with
 * company and client also keeping their ids. Director, executive, executive producer and client
 * professional are chosen again from dropdowns, and reference, description and observations are
 * edited as text. The constructor creates the director, executive and producer lists;
 * ListaProfesionalesCliente stays null until assigned.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Models
{
    public class EditarOrdenTrabajoViewModel
    {
        public EditarOrdenTrabajoViewModel()
        {
            ListaDirectores = new List<SelectListItem>();
            ListaEjecutivos = new List<SelectListItem>();
            ListaProductoresEjecutivos = new List<SelectListItem>();
        }

        public long OrdenTrabajoId { get; set; }

        [Display(Name ="Código")]
        public string Codigo { get; set; }

        [Display(Name = "Empresa")]
        public string Empresa { get; set; }
        public long EmpresaId { get; set; }

        [Display(Name = "Cliente")]
        public string Cliente { get; set; }
        public long ClienteId { get; set; }

        [Display(Name = "Producto")]
        public string Producto { get; set; }

        /// <summary>
        /// Unlike the long ids beside it, ProfesionalClienteId is a string, so the selected value
        /// binds as text.
        /// </summary>
        [Display(Name = "Profesional cliente")]
        public string ProfesionalClienteId { get; set; }
        public List<SelectListItem> ListaProfesionalesCliente { get; set; }

        [Required]
        [Display(Name = "Ejecutivo (*)")]
        public long EjecutivoId { get; set; }
        public List<SelectListItem> ListaDirectores { get; set; }

        [Required]
        [Display(Name = "Director (*)")]
        public long DirectorId { get; set; }
        public List<SelectListItem> ListaEjecutivos { get; set; }

        [Display(Name = "Productor Ejecutivo")]
        public long? ProductorEjecutivoId { get; set; }
        public List<SelectListItem> ListaProductoresEjecutivos { get; set; }

        /// <summary>
        /// MaxLength caps Referencia at 100 characters, and Descripcion and Observaciones at 250.
        /// Only the first two are Required, so Observaciones may be empty.
        /// </summary>
        [Required]
        [MaxLength(100)]
        [Display(Name = "Referencia (*)")]
        public string Referencia { get; set; }

        [Required]
        [MaxLength(250)]
        [Display(Name = "Descripción (*)")]
        public string Descripcion { get; set; }

        [MaxLength(250)]
        [Display(Name = "Observaciones")]
        public string Observaciones { get; set; } 

        /// <summary>
        /// Display text only: no sub-product id is posted back, so this form cannot change the
        /// sub-product.
        /// </summary>
        [Display(Name = "SubProducto")]
        public string SubProducto { get; set; }
        
    }
}
