/*
 * Holds a supplier contact in two shapes: the form model for registering or editing one, checked
 * by data annotations on post, and a flat row for the contact list. The form follows the client
 * contact form, except that Cargo is free text, the email needs at least 5 characters, and the
 * phone numbers must be digits only.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models.ProveedorContacto
{
   /// <summary>
   ///  Clase Viewmodel
   ///  Utilizado cuando se requiere registrar, editar los contactos de un proveedor
   /// </summary>
    public class RegistroProveedorContactoViewmodel
    {
        public long Id { get; set; }

        public long ProveedoresId { get; set; }

        [Required]
        [StringLength(100, MinimumLength = 2)]
        [Display(Name = "Primer Nombre")]
        public string PrimerNombre { get; set; }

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
        public string Cargo { get; set; }

        [Required]
        [DataType(DataType.EmailAddress)]
        [StringLength(100, MinimumLength = 5)]
        [EmailAddress]
        [Display(Name = "Correo")]
        public string Correo { get; set; }


        /// <summary>
        /// ^\d+$ accepts only one or more digits, so "300 1234567" fails on the space while
        /// "3001234567" passes; together with StringLength this means 7 to 15 digits.
        /// </summary>
        [Required]
        [StringLength(15, MinimumLength = 7)]
        [Display(Name = "Telefono")]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string Telefono { get; set; }

        /// <summary>
        /// Combined with the length rule, a mobile number needs 10 to 15 digits, and a null value
        /// is left to Required.
        /// </summary>
        [Required]
        [StringLength(15, MinimumLength = 10)]
        [Display(Name = "Número celular")]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string Celular { get; set; }

        [Required]
        [Helpers.Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de nacimiento")]
        public String FechaNacimiento { get; set; }


        [Required]
        public bool Estado { get; set; }
        
    }
    /// <summary>
    ///  Fila de la lista de contactos de un proveedor
    /// </summary>
    public class ProveedorContactoViewModel
    {
        /// <summary>
        /// Values are held for display as given; FechaNacimiento is a string, while Estado stays a
        /// bool.
        /// </summary>
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Cargo { get; set; }
        public string Correo { get; set; }
        public string Telefono { get; set; }
        public string Celular { get; set; }
        public string FechaNacimiento { get; set; }
        public bool Estado { get; set; }
    }
}
