/*
 * Holds the form data for creating or editing one contact of a client, with data annotation
 * attributes that MVC model validation checks when the form is posted. Required fields must be
 * present, and each text field must fall within its StringLength range. The Cargo choice and its
 * Cargos options are separate properties, and nothing initializes Cargos, so it must be filled
 * before the form is rendered.
 */
using SelraVia.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models.ClienteContacto
{
    /// <summary>
    /// Clase ViewModel  utilizada para crear,editar contactos de un cliente
    /// </summary>
    public class RegistroClienteContactoViewmodel
    {
        public long Id { get; set; }

        public long ClientesId { get; set; }

        [Required]
        [StringLength(100, MinimumLength = 2)]
        [Display(Name = "Primer Nombre")]
        public string PrimerNombre { get; set; }

        /// <summary>
        /// There is no Required here, so a missing value passes; StringLength treats null as valid
        /// and checks the 2 to 100 range only when a value is given.
        /// </summary>
        [StringLength(100, MinimumLength = 2)]
        [Display(Name = "Segundo Nombre")]
        public string SegundoNombre { get; set; }

        [Required]
        [StringLength(100, MinimumLength = 2)]
        [Display(Name = "Primer apellido")]
        public string PrimerApellido { get; set; }

        [StringLength(100, MinimumLength = 2)]
        [Display(Name = "Segundo apellido")]
        public string SegundoApellido { get; set; }

        [Required]
        [Display(Name = "Cargo")]
        public long Cargo { get; set; }
        public List<SelectListItem> Cargos { get; set; }

        [Required]
        [DataType(DataType.EmailAddress)]
        [StringLength(100, MinimumLength = 4)]
        [EmailAddress]
        [Display(Name = "Correo")]
        public string Correo { get; set; }


        /// <summary>
        /// Only the 7 to 15 length is checked; no pattern limits which characters are accepted.
        /// </summary>
        [Required]
        [StringLength(15, MinimumLength = 7)]
        [Display(Name = "Telefono")]
        public string Telefono { get; set; }

        [Required]
        [StringLength(15, MinimumLength = 10)]
        [Display(Name = "Número celular")]
        public string Celular { get; set; }

        [Required]
        [Helpers.Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de nacimiento")]
        public String FechaNacimiento { get; set; }


        [Required]
        public bool Estado { get; set; }

    }
}
