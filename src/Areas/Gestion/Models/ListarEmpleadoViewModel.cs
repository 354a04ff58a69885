/*
 * Defines the models behind the employee screens. A filter model holds unit, area and position
 * dropdowns for listing a company's employees, and a row model serves that list. Registration uses
 * one model per step: basic personal data, emergency contact, spouse, children and social security
 * affiliations. Each step pairs selected ids with the dropdown lists a view renders them from, and
 * attributes set the required fields and length limits checked when a form is bound. Dates travel
 * as dd/MM/yyyy text, and the photo travels as a FileP value.
 */
using SelraVia.Helpers;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// The filter screen model, combining the company header fields with the selected unit, area
    /// and position ids, each next to its dropdown list.
    /// </summary>
    public class ListarEmpleadoViewModel
    {
        public long EmpresaId { get; set; }
        public string NombreComercial { get; set; }
        public string LogoPath { get; set; }

        [Display(Name = "Unidad de negocio")]
        public long UnidadNegocioId { get; set; }
        public List<System.Web.Mvc.SelectListItem> UnidadesNegocio { get; set; }
        [Display(Name="Area")]
        public long AreaId { get; set; }
        public long AreaAuxId { get; set; }
        public List<System.Web.Mvc.SelectListItem> Areas { get; set; }

        [Display(Name = "Cargo")]
        public long CargoId { get; set; }
        public List<System.Web.Mvc.SelectListItem> Cargos { get; set; }


        /// <summary>
        /// Each dropdown gets its own empty list, unlike the client forms' shared list, so filling
        /// one does not change the others.
        /// </summary>
        public ListarEmpleadoViewModel()
        {
            this.Areas = new List<System.Web.Mvc.SelectListItem>();
            UnidadesNegocio = new List<System.Web.Mvc.SelectListItem>();
            Cargos = new List<System.Web.Mvc.SelectListItem>();
        }
        
    }
    /// <summary>
    /// One row in the employee list. Unit, area and position are carried as text rather than ids,
    /// and both dates are strings.
    /// </summary>
    public class EmpleadoViewModel
    {
        public long Id { get; set; }
        public long EmpresaId { get; set; }
        public string Documento { get; set; }
        public string NombreCompleto { get; set; }
        public string Cargo { get; set; }
        public string FechaIngreso { get; set; }
        public string FechaRetiro { get; set; }
        public string UnidadNegocio { get; set; }
        public string Area { get; set; }
        public bool Estado { get; set; }
    }

    /// <summary>
    /// The first registration step. None of its dropdown lists is created here, so each is null
    /// until the caller assigns it.
    /// </summary>
    public class CrearEmpleadoDatosBasicosViewModel
    {
        /// <summary>
        /// This id is nullable, so the form can be bound with no person id at all.
        /// </summary>
        public long? PersonaId { get; set; }

        /// <summary>
        /// Only digits, from 1 to 25 characters, are accepted. For example, 1020304050 passes,
        /// while 10.203.040 or 10203-4 fail the pattern. Empty input passes the pattern and is
        /// rejected by Required.
        /// </summary>
        [Required]
        [MaxLength(25)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        [Display(Name = "Documento (*)")]
        public string Documento { get; set; }

        /// <summary>
        /// Required cannot reject 0 on an int, so an unselected type that posts 0 still passes.
        /// </summary>
        [Required]
        [Display(Name = "Tipo Documento (*)")]
        public int TipoDocumentoId { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaTiposDocumento { get; set; }

        [Required]
        [MaxLength(45)]
        [Display(Name = "Primer Nombre (*)")]
        public string PrimerNombre { get; set; }

        [MaxLength(45)]
        [Display(Name = "Segundo Nombre")]
        public string SegundoNombre { get; set; }

        [Required]
        [MaxLength(45)]
        [Display(Name = "Primer apellido (*)")]
        public string PrimerApellido { get; set; }

        [MaxLength(45)]
        [Display(Name = "Segundo apellido")]
        public string SegundoApellido { get; set; }

        [Required]
        [Display(Name = "Sexo (*)")]
        public int SexoId { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaSexos { get; set; }

        /// <summary>
        /// This date has no Required attribute, so whether an empty value is accepted depends only
        /// on Fecha with the pattern dd/MM/yyyy.
        /// </summary>
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha Nacimiento")]
        public string FechaNacimiento { get; set; }

        [Required]
        [MaxLength(100)]
        [EmailAddress]
        [Display(Name = "Correo electrónico (*)")]
        public string Correo { get; set; }

        [Required]
        [MaxLength(200)]
        [Display(Name = "Dirección (*)")]
        public string Direccion { get; set; }

        [MaxLength(200)]
        [Display(Name = "Teléfono")]
        public string Telefono { get; set; }

        [Required]
        [MaxLength(200)]
        [Display(Name = "Celular (*)")]
        public string Celular { get; set; }

        [Required]
        [Display(Name = "Estado civil (*)")]
        public int EstadoCivilId { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaEstadosCiviles { get; set; }

        /// <summary>
        /// Nullable and not required, so RHId binds as null when nothing is chosen.
        /// </summary>
        [Display(Name = "RH")]
        public int? RHId { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaRH { get; set; }

        /// <summary>
        /// No attribute on the photo requires a value. FotoPath is a separate plain string held
        /// beside it.
        /// </summary>
        [Display(Name = "Foto (*)")]
        public FileP Foto { get; set; }
        public string FotoPath { get; set; }

    }


    /// <summary>
    /// Every property carries a ContactoEmergencia suffix, so this step's posted field names differ
    /// from the basic-data step's Documento, PrimerNombre and similar fields.
    /// </summary>
    public class CrearEmpleadoContactoEmergenciaViewModel
    {
        public long IdContactoEmergencia { get; set; }

        /// <summary>
        /// Unlike the employee's document, this document has no digits-only pattern, only Required
        /// and the 25-character limit. The spouse and child documents follow the same rule.
        /// </summary>
        [Required]
        [MaxLength(25)]
        [Display(Name = "Documento (*)")]
        public string DocumentoContactoEmergencia { get; set; }

        [Required]
        [Display(Name = "Tipo Documento (*)")]
        public int TipoDocumentoContactoEmergenciaId { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaTiposDocumento { get; set; }

        [Required]
        [MaxLength(45)]
        [Display(Name = "Primer Nombre (*)")]
        public string PrimerNombreContactoEmergencia { get; set; }

        [MaxLength(45)]
        [Display(Name = "Segundo Nombre")]
        public string SegundoNombreContactoEmergencia { get; set; }

        [Required]
        [MaxLength(45)]
        [Display(Name = "Primer apellido (*)")]
        public string PrimerApellidoContactoEmergencia { get; set; }

        [MaxLength(45)]
        [Display(Name = "Segundo apellido")]
        public string SegundoApellidoContactoEmergencia { get; set; }

        [Required]
        [Display(Name = "Sexo (*)")]
        public int SexoContactoEmergenciaId { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaSexos { get; set; }

        [Required]
        [Display(Name = "Parentesco (*)")]
        public int TipoParentescoContactoEmergenciaId { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaTiposParentescos { get; set; }

        /// <summary>
        /// The phone is required here, while the employee's own Telefono is optional.
        /// </summary>
        [Required]
        [MaxLength(200)]
        [Display(Name = "Teléfono (*)")]
        public string TelefonoContactoEmergencia { get; set; }

        [Required]
        [MaxLength(200)]
        [Display(Name = "Celular (*)")]
        public string CelularContactoEmergencia { get; set; }
    }

    /// <summary>
    /// The spouse step holds a flag, a text copy of that flag and a detail model, plus the
    /// dropdowns the detail form uses.
    /// </summary>
    public class CrearEmpleadoConyugueViewModel
    {
        public bool RegistroConyugue { get; set; }
        public string EstadoRegistroConyugue { get; set; }

        public CrearEmpleadoDetalleConyugueViewModel DetalleConyugue { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaTiposDocumento { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaSexos { get; set; }

        /// <summary>
        /// Starts with no spouse registered. The flag and its text copy both start as false.
        /// </summary>
        public CrearEmpleadoConyugueViewModel()
        {
            // DetalleConyugue starts as null, so code reading it has to check for null first.
            DetalleConyugue = null;
            RegistroConyugue = false;
            // "False" is the same text that false.ToString() returns, so the text matches the
            // boolean flag.
            EstadoRegistroConyugue = "False";
        }
    }

    /// <summary>
    /// The framework validates these fields only when an instance exists. While DetalleConyugue is
    /// null, its Required fields are never checked.
    /// </summary>
    public class CrearEmpleadoDetalleConyugueViewModel
    {
        public long IdConyugue { get; set; }

        [Required]
        [MaxLength(25)]
        [Display(Name = "Documento (*)")]
        public string DocumentoConyugue { get; set; }

        [Required]
        [Display(Name = "Tipo Documento (*)")]
        public int TipoDocumentoConyugueId { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaTiposDocumento { get; set; }

        [Required]
        [MaxLength(45)]
        [Display(Name = "Primer Nombre (*)")]
        public string PrimerNombreConyugue { get; set; }

        [MaxLength(45)]
        [Display(Name = "Segundo Nombre")]
        public string SegundoNombreConyugue { get; set; }

        [Required]
        [MaxLength(45)]
        [Display(Name = "Primer apellido (*)")]
        public string PrimerApellidoConyugue { get; set; }

        [MaxLength(45)]
        [Display(Name = "Segundo apellido")]
        public string SegundoApellidoConyugue { get; set; }

        [Required]
        [Display(Name = "Sexo (*)")]
        public int SexoConyugueId { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaSexos { get; set; }

        [MaxLength(200)]
        [Display(Name = "Telefono")]
        public string TelefonoConyugue { get; set; }

        [Required]
        [MaxLength(200)]
        [Display(Name = "Celular (*)")]
        public string CelularConyugue { get; set; }
    }

    /// <summary>
    /// One child entry. TipoDocumentoHijo and SexoHijo are plain strings with no validation, held
    /// beside the selected ids.
    /// </summary>
    public class CrearEmpleadoHijoViewModel
    {
        [Required]
        [Display(Name = "Documento (*)")]
        [MaxLength(25)]
        public string DocumentoHijo { get; set; }

        [Required]
        [Display(Name = "Tipo Documento (*)")]
        public int TipoDocumentoHijoId { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaTiposDocumento { get; set; }
        public string TipoDocumentoHijo { get; set; }

        [Required]
        [MaxLength(45)]
        [Display(Name = "Primer Nombre (*)")]
        public string PrimerNombreHijo { get; set; }

        [MaxLength(45)]
        [Display(Name = "Segundo Nombre")]
        public string SegundoNombreHijo { get; set; }

        [Required]
        [MaxLength(45)]
        [Display(Name = "Primer apellido (*)")]
        public string PrimerApellidoHijo { get; set; }

        [MaxLength(45)]
        [Display(Name = "Segundo apellido")]
        public string SegundoApellidoHijo { get; set; }

        [Required]
        [Display(Name = "Sexo (*)")]
        public int SexoHijoId { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaSexos { get; set; }
        public string SexoHijo { get; set; }

        /// <summary>
        /// A child's birth date is required, unlike the employee's own, and it is still checked by
        /// Fecha with dd/MM/yyyy.
        /// </summary>
        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de nacimiento (*)")]
        public string FechaNacimientoHijo { get; set; }
    }
    /// <summary>
    /// This class has no constructor, so ListadoHijos starts null. Code iterating it has to handle
    /// a null list whatever RegistroHijos holds.
    /// </summary>
    public class CrearEmpleadoHijosViewModel
    {
        public bool RegistroHijos { get; set; }
        public List<CrearEmpleadoHijoViewModel> ListadoHijos { get; set; }
    }

    /// <summary>
    /// Five required affiliation ids, each with its own list. As elsewhere, Required accepts 0 for
    /// these int ids, and EmpresaId carries no validation.
    /// </summary>
    public class CrearEmpleadoSeguridadSocialViewModel
    {
        public long EmpresaId { get; set; }

        [Required]
        [Display(Name = "EPS (*)")]
        public int TipoEpsId { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaTiposEps { get; set; }

        [Required]
        [Display(Name = "Fondo de cesantias (*)")]
        public int TipoCesantiaId { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaTiposCesantias { get; set; }

        [Required]
        [Display(Name = "ARL (*)")]
        public int TipoArlId { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaTiposArl { get; set; }

        [Required]
        [Display(Name = "Fondo de pensiones (*)")]
        public int TipoFondoPensionId { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaTiposFondosPensiones { get; set; }

        [Required]
        [Display(Name = "Caja de compensación (*)")]
        public int TipoCajaCompId { get; set; }
        public List<System.Web.Mvc.SelectListItem> ListaTiposCajasComp { get; set; }
    }
}
