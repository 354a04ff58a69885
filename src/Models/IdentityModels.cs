/*
 * Defines view models for signing in, password recovery and reset, and person or birthday emails.
 * Validation attributes carry the rules the MVC model binder enforces: required fields, passwords
 * of 8 to 30 characters, and a confirmation that Compare requires to equal Password.
 */
using Newtonsoft.Json;
using PPE.Utils;
using SelraVia.Models.Menu;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;
using System.Security.Principal;
using System.Web;

namespace SelraVia.Models
{
    public class IniciarSesionViewModel
    {
        [Required(ErrorMessage = "Usuario requerido")]
        [Display(Name = "Usuario")]
        public string Usuario { get; set; }

        [Required(ErrorMessage = "Contraseña requerida")]
        [Display(Name = "Contraseña")]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        public string ReturnUrl { get; set; }

        [Display(Name = "Recordarme?")]
        public bool RememberMe { get; set; }
    }

    /// <summary>
    /// Password recovery starts from the person's document number alone.
    /// </summary>
    public class RestablecerPasswordViewModel
    {
        [Required]
        [Display(Name = "Documento (*)")]
        public string Documento { get; set; }
    }

    /// <summary>
    /// Holds both a personal and a business address for the same person, with their full name, user
    /// name and a code.
    /// </summary>
    public class ConsultarCorreosRestablecerPasswordViewModel
    {
        public string Correo { get; set; }
        public string CorreoEmpresarial { get; set; }
        public string NombreCompleto { get; set; }
        public string UserName { get; set; }
        public string Codigo { get; set; }
    }

    public class RestablecerPasswordEmailViewModel
    {
        public string Nombre { get; set; }
        public string UserName { get; set; }
        public string Link { get; set; }
    }

    /// <summary>
    /// Both fields share the same length rule, and Compare adds an error when ConfirmarPassword
    /// differs from Password.
    /// </summary>
    public class CambioPass
    {
        [Required]
        [StringLength(30, MinimumLength = 8)]
        [DataType(DataType.Password)]
        [Display(Name = "Contraseña (*)")]
        public string Password { get; set; }

        [Required]
        [StringLength(30, MinimumLength = 8)]
        [DataType(DataType.Password)]
        [Compare("Password")]
        [Display(Name = "Confirmar Contraseña (*)")]
        public string ConfirmarPassword { get; set; }
    }

    /// <summary>
    /// Applies the same password rules as CambioPass, plus a required Codigo that must arrive with
    /// the new password.
    /// </summary>
    public class VerificarRestablecerPasswordViewModel
    {
        [Required]
        public string Codigo { get; set; }

        [Required]
        [StringLength(30, MinimumLength = 8)]
        [DataType(DataType.Password)]
        [Display(Name = "Contraseña (*)")]
        public string Password { get; set; }

        [Required]
        [StringLength(30, MinimumLength = 8)]
        [DataType(DataType.Password)]
        [Compare("Password")]
        [Display(Name = "Confirmar Contraseña (*)")]
        public string ConfirmarPassword { get; set; }
    }

    public class PersonaEmailViewModel
    {
        public string Nombre { get; set; }
        public string EmailEmpresarial { get; set; }
        public string EmailPersonal { get; set; }
    }

    public class PersonaCumpleanioViewModel
    {
        public string Nombre { get; set; }
        public string Foto { get; set; }
        public string Cargo { get; set; }
        public string Empresa { get; set; }
    }

    /// <summary>
    /// Groups the people listed in one birthday message with a base URL sent alongside them.
    /// </summary>
    public class CumpleanioEmailViewModel
    {
        public List<PersonaCumpleanioViewModel> ListaPersonas { get; set; }
        public string UrlBase { get; set; }
    }
}
