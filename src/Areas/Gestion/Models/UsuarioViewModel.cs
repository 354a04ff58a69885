/*
 * Defines the user models: a creation form that links a person, a user name, a confirmed password
 * and a role; an edit form without password fields that shows the person as text; a list row whose
 * flags are already text; and a short record for choosing an active user.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class CrearUsuarioViewModel
    {
        /// <summary>
        /// Both option lists start empty, so the form can render before they are filled.
        /// </summary>
        public CrearUsuarioViewModel()
        {
            ListaRoles = new List<SelectListItem>();
            ListaPersonas = new List<SelectListItem>();
        }

        [Required]
        [Display(Name = "Persona (*)")]
        public long PersonaId { get; set; }

        public IEnumerable<SelectListItem> ListaPersonas { get; set; }

        /// <summary>
        /// ^\S*$ rejects whitespace anywhere, so "ana maria" fails; with StringLength the name must
        /// be 6 to 20 non-space characters.
        /// </summary>
        [Required]
        [StringLength(20, MinimumLength = 6)]
        [RegularExpression(@"^\S*$", ErrorMessage = "No se permiten los espacios en blanco.")]
        [Display(Name = "Nombre Usuario (*)")]
        public string UserName { get; set; }

        /// <summary>
        /// DataType.Password makes MVC editor helpers render a masked password input; it adds no
        /// validation of its own.
        /// </summary>
        [Required]
        [StringLength(30, MinimumLength = 8)]
        [DataType(DataType.Password)]
        [Display(Name = "Contraseña (*)")]
        public string Password { get; set; }

        /// <summary>
        /// Compare is fully qualified because System.Web.Mvc also defines a CompareAttribute; it
        /// fails unless the value equals Password exactly.
        /// </summary>
        [Required]
        [StringLength(30, MinimumLength = 8)]
        [DataType(DataType.Password)]
        [System.ComponentModel.DataAnnotations.Compare("Password")]
        [Display(Name = "Confirmar Contraseña (*)")]
        public string ConfirmarPassword { get; set; }

        [Required]
        [Display(Name = "Rol (*)")]
        public long RolId { get; set; }

        public List<SelectListItem> ListaRoles { get; set; }

        [Required]
        [Display(Name = "¿Es Director? (*)")]
        public bool EsDirector { get; set; }

        [Display(Name = "Registro horas hombre (*)")]
        public bool HorasHombre { get; set; }
    }

    public class EditarUsuarioViewModel
    {
        /// <summary>
        /// Only ListaRoles is initialized, because this form has no person list to fill.
        /// </summary>
        public EditarUsuarioViewModel()
        {
            ListaRoles = new List<SelectListItem>();
        }

        public long Id { get; set; }

        /// <summary>
        /// Persona is a required string here rather than a PersonaId, so the edit post must send
        /// the person text back.
        /// </summary>
        [Required]
        [Display(Name = "Persona")]
        public string Persona { get; set; }

        [Required]
        [StringLength(20,MinimumLength=6)]
        [RegularExpression(@"^\S*$", ErrorMessage = "No se permiten los espacios en blanco.")]
        [Display(Name = "Nombre Usuario (*)")]
        public string UserName { get; set; }

        [Required]
        [Display(Name = "Rol (*)")]
        public long RolId { get; set; }

        public List<SelectListItem> ListaRoles { get; set; }

        [Required]
        [Display(Name = "¿Es Director? (*)")]
        public bool EsDirector { get; set; }

        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }

        [Display(Name = "Registro horas hombre (*)")]
        public bool HorasHombre { get; set; }
    }

    /// <summary>
    /// Fila de la lista de usuarios.
    /// </summary>
    public class UsuarioViewModel
    {
        /// <summary>
        /// Every field other than Id is text, including EsDirector, HorasHombre and Estado.
        /// </summary>
        public long Id { get; set; }
        public string UserName { get; set; }
        public string Persona { get; set; }
        public string Documento { get; set; }
        public string Rol { get; set; }
        public string EsDirector { get; set; }
        public string HorasHombre { get; set; }
        public string Estado { get; set; }
    }

    /// <summary>
    /// Usuario activo que se puede escoger (asignaciones, directores).
    /// </summary>
    public class UsuarioActivoViewModel
    {
        public long Id { get; set; }
        public string UserName { get; set; }
        public string Nombre { get; set; }
        public string Documento { get; set; }
    }
}
