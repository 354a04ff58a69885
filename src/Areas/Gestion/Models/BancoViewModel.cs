/*
 * Form and display models for a bank record. CrearBancoViewModel binds the create form,
 * VerBancoViewModel carries a stored bank for read-only display, and EditarBancoViewModel binds
 * the edit form together with the record Id. The create and edit models pair each location id
 * (country, department, city) with a SelectListItem collection that a controller fills to render
 * the dropdowns. Both declare nearly the same data-annotation rules, so MVC model validation
 * applies matching checks on both posts. Uploaded images arrive as HttpPostedFileBase, with
 * ArchivoModel values alongside them.
 */
using SelraVia.Helpers;
using PPE.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class CrearBancoViewModel
    {
        /// <summary>
        /// Starts the three dropdown collections empty, so a view can enumerate them even when a
        /// controller has not filled them.
        /// </summary>
        public CrearBancoViewModel()
        {
            this.ListaPaises = new List<SelectListItem>();
            this.ListaDepartamentos = new List<SelectListItem>();
            this.ListaCiudades = new List<SelectListItem>();
        }

        [Required]
        [MaxLength(30)]
        [Display(Name="Nombre Comercial (*)")]
        public String NombreComercial {get; set;}
        [Required]
        [MaxLength(30)]
        [Display(Name="Razón social (*)")]
        public String RazonSocial {get; set;}
        /// <summary>
        /// The pattern accepts exactly nine digits, a hyphen and one more digit, for example
        /// 900123456-7. Spaces, dots or a missing hyphen leave ModelState invalid.
        /// </summary>
        [Required]
        [RegularExpression("^\\d{9}-\\d$", ErrorMessage = "El campo Nit debe tener el formato XXXXXXXX-X")]
        [Display(Name = "Nit (*)")]
        public String Nit {get; set;}
        [Required]
        [Display(Name="Fecha de aniversario del banco (*)")]
        public String FechaAniversario {get; set;}
        /// <summary>
        /// A posted 0 satisfies Required here, because a non-nullable Int64 always has a value once
        /// it is bound. The same holds for ParDepartamentoId and ParCiudadId.
        /// </summary>
        [Required]
        [Display(Name="País (*)")]
        public Int64 ParPaisId {get; set;}
        public IEnumerable<SelectListItem> ListaPaises { get; set; }
        [Required]
        [Display(Name="Departamento (*)")]
        public Int64 ParDepartamentoId {get; set;}
        public IEnumerable<SelectListItem> ListaDepartamentos { get; set; }
        [Required]
        [Display(Name="Ciudad (*)")]
        public Int64 ParCiudadId {get; set;}
        public IEnumerable<SelectListItem> ListaCiudades { get; set; }
        [Required]
        [MaxLength(100)]
        [Display(Name="Dirección (*)")]
        public String Direccion {get; set;}
        [Required]
        [Phone]
        [MaxLength(100)]
        [Display(Name="Teléfono (*)")]
        public String Telefono {get; set;}
        [Required]
        [Phone]
        [MaxLength(100)]
        [Display(Name = "Celular (*)")]
        public String Celular { get; set; }
        [Required]
        [EmailAddress]
        [MaxLength(100)]
        [Display(Name="Correo electrónico (*)")]
        public String Correo {get; set;}
        [Required]
        [EmailAddress]
        [MaxLength(100)]
        [Display(Name = "Correo electrónico del gerente (*)")]
        public String CorreoGerente { get; set; }
        /// <summary>
        /// On the create post, Required fails unless a file is uploaded under this field name. The
        /// same applies to ImagenBienvenida.
        /// </summary>
        [Required]
        [Display(Name = "Logo (*)")]
        public HttpPostedFileBase Logo { get; set; }
        [Required]
        [Display(Name = "Imagen de bienvenida (*)")]
        public HttpPostedFileBase ImagenBienvenida { get; set; }

        public ArchivoModel LogoModel { get; set; }
        public ArchivoModel ImagenModel { get; set; }
    }

    /// <summary>
    /// This is a read-only projection. Location appears as names rather than ids, and each image
    /// appears as an ArchivoModel plus its numeric id. It has no validation attributes.
    /// </summary>
    public class VerBancoViewModel
    {
        public Int64 Id { get; set; }

        [Display(Name="Nombre Comercial")]
        public String NombreComercial {get; set;}
        [Display(Name = "Razón Social")]
        public String RazonSocial {get; set;}
        [Display(Name = "Nit")]
        public String Nit {get; set;}
        [Display(Name = "Fecha de aniversario del banco")]
        public String FechaAniversario {get; set;}
        [Display(Name = "Dirección")]
        public String Direccion {get; set;}
        [Display(Name = "Teléfono")]
        public String Telefono {get; set;}
        [Display(Name = "Celular")]
        public string Celular { get; set; }
        [Display(Name="Correo")]
        public String Correo {get; set;}
        [Display(Name = "Correo electrónico del gerente")]
        public String CorreoGerente { get; set; }
        [Display(Name = "Pais")]
        public String Pais {get; set;}
        [Display(Name = "Departamento")]
        public String Departamento {get; set;}
        [Display(Name = "Ciudad")]
        public String Ciudad {get; set;}
        [Display(Name = "Logo")]
        public ArchivoModel LogoModel {get; set;}
        public Int64 LogoId {get; set;}
        [Display(Name = "Imagen de bienvenida")]
        public ArchivoModel ImagenBienvenidaModel { get; set; }
        public Int64 ImagenBienvenidaId { get; set; }

        public Int64 Estado { get; set; }
    }

    public class EditarBancoViewModel
    {
        public EditarBancoViewModel()
        {
            this.ListaPaises = new List<SelectListItem>();
            this.ListaDepartamentos = new List<SelectListItem>();
            this.ListaCiudades = new List<SelectListItem>();
        }

        /// <summary>
        /// Required passes for any bound value here, including 0.
        /// </summary>
        [Required]
        public Int64 Id { get; set; }
        [Required]
        [MaxLength(30)]
        [Display(Name = "Nombre Comercial (*)")]
        public String NombreComercial {get; set;}
        [Required]
        [MaxLength(30)]
        [Display(Name = "Razón social (*)")]
        public String RazonSocial {get; set;}
        /// <summary>
        /// Both attributes must pass. Any value the pattern accepts is 11 characters long (9 + 1 +
        /// 1), which already lies inside the 11 to 20 StringLength range.
        /// </summary>
        [Required]
        [StringLength(20, MinimumLength = 11)]
        [RegularExpression("^\\d{9}-\\d$", ErrorMessage = "El campo Nit debe tener el formato XXXXXXXX-X")]
        [Display(Name = "Nit (*)")]
        public String Nit {get; set;}
        [Required]
        [Display(Name = "Fecha de aniversario del banco (*)")]
        public String FechaAniversario {get; set;}
        [Required]
        [Display(Name="País (*)")]
        public Int64 ParPaisId {get; set;}
        public IEnumerable<SelectListItem> ListaPaises { get; set; }
        [Required]
        [Display(Name="Departamento (*)")]
        public Int64 ParDepartamentoId {get; set;}
        public IEnumerable<SelectListItem> ListaDepartamentos { get; set; }
        [Required]
        [Display(Name="Ciudad (*)")]
        public Int64 ParCiudadId {get; set;}
        public IEnumerable<SelectListItem> ListaCiudades { get; set; }
        [Required]
        [MaxLength(100)]
        [Display(Name = "Dirección (*)")]
        public String Direccion {get; set;}
        [Required]
        [Phone]
        [MaxLength(100)]
        [Display(Name = "Teléfono (*)")]
        public String Telefono {get; set;}
        [Required]
        [Phone]
        [MaxLength(100)]
        [Display(Name = "Celular (*)")]
        public String Celular { get; set; }
        [Required]
        [EmailAddress]
        [MaxLength(100)]
        [Display(Name="Correo electrónico (*)")]
        public String Correo {get; set;}
        [Required]
        [EmailAddress]
        [MaxLength(100)]
        [Display(Name = "Correo electrónico del gerente (*)")]
        public String CorreoGerente { get; set; }
        /// <summary>
        /// Unlike the create model, these uploads carry no Required, so an edit post without new
        /// files still validates. LogoId and ImagenBienvenidaId are bound beside them.
        /// </summary>
        [Display(Name = "Logo (*)")]
        public HttpPostedFileBase Logo { get; set; }
        public Int64 LogoId { get; set; }
        public ArchivoModel LogoModel { get; set; }
        [Display(Name = "Imagen de bienvenida (*)")]
        public HttpPostedFileBase ImagenBienvenida { get; set; }
        public Int64 ImagenBienvenidaId { get; set; }
        public ArchivoModel ImagenBienvenidaModel { get; set; }
    }
}
