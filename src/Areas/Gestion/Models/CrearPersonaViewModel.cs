using SelraVia.Helpers;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model que representa los datos de creación de una nueva persona.
    /// </summary>
    public class CrearPersonaViewModel
    {
        /// <summary>
        /// Primer nombre.
        /// </summary>
        [Required]
        [MaxLength(45)]
        [Display(Name = "Primer Nombre (*)")]
        public string PrimerNombre { get; set; }
        /// <summary>
        /// Segundo nombre.
        /// </summary>
        [MaxLength(45)]
        [Display(Name = "Segundo Nombre")]
        public string SegundoNombre { get; set; }
        /// <summary>
        /// Primer apellido.
        /// </summary>
        [Required]
        [MaxLength(45)]
        [Display(Name = "Primer apellido (*)")]
        public string PrimerApellido { get; set; }
        /// <summary>
        /// Segundo apellido.
        /// </summary>
        [MaxLength(45)]
        [Display(Name = "Segundo apellido")]
        public string SegundoApellido { get; set; }
        /// <summary>
        /// Tipo de documento.
        /// </summary>
        [Required]
        [Display(Name = "Tipo Documento (*)")]
        public long TipoDocumentoId { get; set; }
        /// <summary>
        /// Lista de tipos de documento.
        /// </summary>
        public List<SelectListItem> ListaTiposDocumento { get; set; }
        /// <summary>
        /// Documento.
        /// </summary>
        [Required]
        [MaxLength(25)]
        [Display(Name = "Documento (*)")]
        public string Documento { get; set; }
        /// <summary>
        /// Sexo.
        /// </summary>
        [Required]
        [Display(Name = "Sexo (*)")]
        public long SexoId { get; set; }
        /// <summary>
        /// Lista: sexo.
        /// </summary>
        public List<SelectListItem> ListaSexos { get; set; }
        /// <summary>
        /// Correo electronico.
        /// </summary>
        [Required]
        [MaxLength(100)]
        [EmailAddress]
        [Display(Name = "Correo electrónico (*)")]
        public string Correo { get; set; }
        /// <summary>
        /// Fecha nacimiento.
        /// </summary>
        [Display(Name = "Fecha Nacimiento")]
        [Fecha("dd/MM/yyyy")]
        public string FechaNacimiento { get; set; }
        /// <summary>
        /// Identificador del estado civil.
        /// </summary>
        [Display(Name = "Estado civil")]
        public long? EstadoCivilId { get; set; }
        /// <summary>
        /// Lista: estados civiles.
        /// </summary>
        public List<SelectListItem> ListaEstadosCiviles { get; set; }
        /// <summary>
        /// Identificador del RH.
        /// </summary>
        [Display(Name = "RH")]
        public long? RHId { get; set; }
        /// <summary>
        /// Lista: RH
        /// </summary>
        public List<SelectListItem> ListaRH { get; set; }
        /// <summary>
        /// Direccones
        /// </summary>
        [MaxLength(200)]
        [Display(Name = "Dirección(es)")]
        public string Direcciones { get; set; }
        /// <summary>
        /// Telefonos.
        /// </summary>
        [MaxLength(200)]
        [Display(Name = "Teléfono(s)")]
        public string Telefonos { get; set; }
        /// <summary>
        /// Celulares.
        /// </summary>
        [MaxLength(200)]
        [Display(Name = "Celular(s)")]
        public string Celulares { get; set; }

        /// <summary>
        /// Foto.
        /// </summary>
        [Required]
        [Display(Name = "Foto (*)")]
        public FileP Foto { get; set; }
    }
}
