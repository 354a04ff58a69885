/*
 * Form input for editing a client contact picked by Id. It uses the same field rules as the
 * contact creation form but has no client selection. The constructor starts the month option list
 * empty so a view can render it, and that list is not validated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class EditarEmpresaClienteContactoViewModel
    {
        public EditarEmpresaClienteContactoViewModel()
        {
            ListaMes = new List<SelectListItem>();
        }
        public long Id { get; set; }

        [Required]
        [MaxLength(45)]
        [Display(Name = "Primer nombre (*)")]
        public string PrimerNombre { get; set; }
        [MaxLength(45)]
        [Display(Name = "Segundo nombre")]
        public string SegundoNombre { get; set; }
        [Required]
        [MaxLength(45)]
        [Display(Name = "Primer apellido (*)")]
        public string PrimerApellido { get; set; }
        [MaxLength(45)]
        [Display(Name = "Segundo apellido")]
        public string SegundoApellido { get; set; }

        [Required]
        [MaxLength(45)]
        [Display(Name = "Cargo (*)")]
        public string Cargo { get; set; }

        /// <summary>
        /// Must be present, in a valid email format and at most 100 characters long, while the
        /// other text fields are capped at 45.
        /// </summary>
        [Required]
        [EmailAddress]
        [MaxLength(100)]

        [Display(Name = "Correo electrónico  (*)")]
        public string Correo { get; set; }
        [Required]
        [MaxLength(45)]
        [Display(Name = "Celular(*)")]
        public string Celular { get; set; }
        [MaxLength(45)]
        [Display(Name = "Telefono")]
        public string Telefono { get; set; }

        /// <summary>
        /// 0 and 13 fail this check, and 1 to 12 pass.
        /// </summary>
        [Range(typeof(int),"1","12")]
        [Display(Name = "Mes de Cumpleaños (*)")]
        public int Mes { get; set; }
        public List<SelectListItem> ListaMes { get; set; }
        /// <summary>
        /// Bounded to 1 to 31 on its own, so Mes 4 with Dia 31 passes.
        /// </summary>
        [Display(Name = "Día de Cumpleaños (*)")]
        [Range(typeof(int), "1", "31")]
        public int Dia { get; set; }
    }
}
