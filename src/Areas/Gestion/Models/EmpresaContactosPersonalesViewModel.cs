/*
 * View models for a company's personal contacts. There is a display row whose fields are already
 * flattened to strings, a create form and an edit form. The two forms carry the same validated
 * name, job, email and phone fields, and the edit form adds an id and a required state. Validation
 * comes only from the data annotations, which MVC checks while binding a posted form.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class ContactosPersonalesViewModel
    {
        public long Id { get; set; }

        [Display(Name = "Nombre")]
        public string Nombre { get; set; }

        [Display(Name = "Correo eléctronico")]
        public string CorreoElectronico { get; set; }

        /// <summary>
        /// The pattern accepts one or more digits, then optionally a single dot and more digits.
        /// "3001234567", "12.5" and "12." all match, while a space, dash or plus sign fails. On
        /// this display model the length range is 7 to 100, not the 7 to 15 used by the forms.
        /// </summary>
        [Display(Name = "Número de teléfono")]
        [StringLength(100, MinimumLength = 7)]
        [RegularExpression(@"^[0-9]+([.])?([0-9]+)?$", ErrorMessage = "El campo Teléfono debe ser númerico")]
        public string Telefono { get; set; }

        [Display(Name = "Número de celular")]
        public string Celular { get; set; }

        [Display(Name = "Fecha de cumpleaños")]
        public string FechaCumpleanos { get; set; }

        /// <summary>
        /// Estado is text on this row, whereas the edit form carries it as a bool.
        /// </summary>
        [Display(Name = "Activar/Inactivar")]
        public string Estado { get; set; }
    }

    /// <summary>
    /// No Id or Estado is posted on creation, so those values come from outside this model.
    /// </summary>
    public class CrearContactoPersonalViewModel
    {
        [Required]
        [Display(Name = "Primer nombre (*)")]
        [StringLength(100, MinimumLength = 3)]
        public string PrimerNombre { get; set; }

        /// <summary>
        /// StringLengthAttribute treats null as valid, and MVC posts an empty box as null by
        /// default. The minimum of 3 therefore applies only when something is typed; a one-letter
        /// entry fails, and a blank one passes.
        /// </summary>
        [Display(Name = "Segundo nombre")]
        [StringLength(100, MinimumLength = 3)]
        public string SegundoNombre { get; set; }

        [Required]
        [Display(Name = "Primer apellido (*)")]
        [StringLength(100, MinimumLength = 3)]
        public string PrimerApellido { get; set; }

        [Display(Name = "Segundo apellido")]
        [StringLength(100, MinimumLength = 3)]
        public string SegundoApellido { get; set; }

        [Required]
        [Display(Name = "Cargo (*)")]
        [StringLength(100, MinimumLength = 5)]
        public string Cargo { get; set; }

        /// <summary>
        /// The value must be present, must look like an email and must be 5 to 100 characters long.
        /// All three checks run independently, and each can add its own error message.
        /// </summary>
        [Required]
        [EmailAddress]
        [Display(Name = "Correo eléctronico (*)")]
        [StringLength(100, MinimumLength = 5)]
        public string CorreoElectronico { get; set; }

        /// <summary>
        /// The phone number is optional, but if given it must be 7 to 15 characters long and match
        /// the digits-with-optional-dot pattern. A dot counts toward the length.
        /// </summary>
        [Display(Name = "Teléfono")]
        [StringLength(15, MinimumLength = 7)]
        [RegularExpression(@"^[0-9]+([.])?([0-9]+)?$", ErrorMessage = "El campo Teléfono debe ser númerico")]
        public string Telefono { get; set; }

        /// <summary>
        /// The mobile number needs at least 10 characters, against 7 for the landline. Otherwise
        /// the same numeric pattern applies.
        /// </summary>
        [Display(Name = "Celular")]
        [StringLength(15, MinimumLength = 10)]
        [RegularExpression(@"^[0-9]+([.])?([0-9]+)?$", ErrorMessage = "El campo Celular debe ser númerico")]
        public string Celular { get; set; }

        /// <summary>
        /// Kept as free text with no format attribute, so any string passes validation.
        /// </summary>
        [Display(Name = "Fecha de cumpleaños")]
        public string FechaCumpleanos { get; set; }
    }

    /// <summary>
    /// Same fields and rules as the create form, plus the contact's id and state.
    /// </summary>
    public class EditarContactoPersonalViewModel
    {
        /// <summary>
        /// Declared as int, while the display model uses long for the same contact id.
        /// </summary>
        public int Id { get; set; }

        [Required]
        [Display(Name = "Primer nombre (*)")]
        [StringLength(100, MinimumLength = 3)]
        public string PrimerNombre { get; set; }

        [Display(Name = "Segundo nombre")]
        [StringLength(100, MinimumLength = 3)]
        public string SegundoNombre { get; set; }

        [Required]
        [Display(Name = "Primer apellido (*)")]
        [StringLength(100, MinimumLength = 3)]
        public string PrimerApellido { get; set; }

        [Display(Name = "Segundo apellido")]
        [StringLength(100, MinimumLength = 3)]
        public string SegundoApellido { get; set; }

        [Required]
        [Display(Name = "Cargo (*)")]
        [StringLength(100, MinimumLength = 5)]
        public string Cargo { get; set; }

        [Required]
        [EmailAddress]
        [Display(Name = "Correo eléctronico (*)")]
        [StringLength(100, MinimumLength = 5)]
        public string CorreoElectronico { get; set; }

        [Display(Name = "Teléfono")]
        [StringLength(15, MinimumLength = 7)]
        [RegularExpression(@"^[0-9]+([.])?([0-9]+)?$", ErrorMessage = "El campo Teléfono debe ser númerico")]
        public string Telefono { get; set; }

        [Display(Name = "Celular")]
        [StringLength(15, MinimumLength = 10)]
        [RegularExpression(@"^[0-9]+([.])?([0-9]+)?$", ErrorMessage = "El campo Celular debe ser númerico")]
        public string Celular { get; set; }

        [Display(Name = "Fecha de cumpleaños")]
        public string FechaCumpleanos { get; set; }

        /// <summary>
        /// A bool always holds a value, so Required can only fail when the posted field cannot be
        /// bound at all.
        /// </summary>
        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }
}
