/*
 * Defines the forms that create and edit an employee memorandum, plus the record of a stored
 * memorandum file. Both forms ask for an employee from a select list, observations of 5 to 300
 * characters and a Helpers.FileP value. The edit form adds the record id, an optional memorandum
 * file id and a boolean status. MemorandoModel keeps the saved file's name (up to 255 characters),
 * type (up to 100) and path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class CrearEmpleadoMemorandoViewModel
    {
        public CrearEmpleadoMemorandoViewModel()
        {
            // The option list starts empty, so the view can render the dropdown before any options
            // are loaded.
            ListaEmpleados = new List<SelectListItem>();
        }

        [Required]
        [Display(Name = "Empleado (*)")]
        public long EmpleadoId { get; set; }
        public IEnumerable<SelectListItem> ListaEmpleados { get; set; }

        [Required]
        [Display(Name = "Observaciones (*)")]
        [MaxLength(300)]
        [MinLength(5)]
        public string Observaciones { get; set; }

        [Required]
        [Display(Name = "Carga de memorando PDF (*)")]
        public Helpers.FileP Memorando { get; set; } = null;
    }

    public class EditarEmpleadoMemorandoViewModel
    {
        public EditarEmpleadoMemorandoViewModel()
        {
            ListaEmpleados = new List<SelectListItem>();
            // Property initializers run before the constructor body, so this assignment overrides
            // the '= null' on Memorando and the edit form starts with an empty FileP instance.
            Memorando = new Helpers.FileP();
        }

        public long Id { get; set; }

        [Required]
        [Display(Name = "Empleado (*)")]
        public long EmpleadoId { get; set; }
        public IEnumerable<SelectListItem> ListaEmpleados { get; set; }

        [Required]
        [Display(Name = "Observaciones (*)")]
        [MaxLength(300)]
        [MinLength(5)]
        public string Observaciones { get; set; }

        [Required]
        [Display(Name = "Carga de memorando PDF (*)")]
        public Helpers.FileP Memorando { get; set; } = null;

        /// <summary>
        /// Nullable, so the form can be posted without an existing memorandum file id.
        /// </summary>
        public long? IdMemorando { get; set; }

        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }

    public class MemorandoModel
    {
        public long Id { get; set; }

        [StringLength(255)]
        public string Nombre { get; set; }

        [StringLength(100)]
        public string Type { get; set; }

        public string Path { get; set; }
    }
}
