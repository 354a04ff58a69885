/*
 * Holds the employment section of the employee creation form, which an MVC view binds to and
 * validation attributes check on post. Dates are kept as text, and the shared Fecha attribute
 * checks them against the dd/MM/yyyy pattern. Each selectable value pairs a long id with a
 * SelectListItem list that fills its dropdown. The constructor creates only the Areas list, so
 * UnidadesNegocio, Cargos and TiposContratos stay null until the caller assigns them.
 */
using SelraVia.Helpers;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class CrearEmpleadoInfoLaboralViewModel
    {
        public long EmpresaId { set; get; }

        /// <summary>
        /// Required and must match dd/MM/yyyy under the Fecha attribute, so "05/03/2021" is
        /// accepted.
        /// </summary>
        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de ingreso (*)")]
        public string FechaIngreso { set; get; }

        /// <summary>
        /// Optional. An empty value binds as null, and only a posted value is checked against the
        /// date pattern.
        /// </summary>
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de retiro")]
        public string FechaRetiro { set; get; }

        [MaxLength(255)]
        [Display(Name = "Motivo del retiro")]
        public string MotivoRetiro { set; get; }

        [MaxLength(255)]
        [Display(Name = "Nivel de estudio(*)")]
        public string NivelEstudio { set; get; }

        [MaxLength(255)]
        [Display(Name = "Profesión (*)")]
        public string Profesion { set; get; }

        [Display(Name = "Tiempo laborado")]
        public string TiempoLaborado { set; get; }

        /// <summary>
        /// A long can't be null, so Required does not reject a posted 0. It fails only when the
        /// value is missing or can't be parsed.
        /// </summary>
        [Required]
        [Display(Name = "Unidad de negocio(*)")]
        public long UnidadNegocioId { set; get; }
        public List<SelectListItem> UnidadesNegocio { set; get; }

        [Required]
        [Display(Name = "Area (*)")]
        public long AreaId { get; set; }
        public long AreaAuxId { get; set; }
        public List<SelectListItem> Areas { get; set; }

        [Required]
        [Display(Name = "Cargo (*)")]
        public long CargoId { get; set; }
        public List<SelectListItem> Cargos { get; set; }


        [Required]
        [Display(Name = "Correo insitucional (*)")]
        [MaxLength(100)]
        public string CorreoInstitucional { set; get; }

        /// <summary>
        /// StringLength(5) sets only a maximum. Required keeps an empty value from passing, so one
        /// to five characters are accepted.
        /// </summary>
        [Required]
        [StringLength(5)]
        [Display(Name = "Extensión (*)")]
        public string Extension { set; get; }

        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha finalización periodo de prueba (*)")]
        public string FechaPeriodoPrueba { set; get; }

        [Required]
        [Display(Name = "Tipo de contrato (*)")]
        public long TipoContratoId { get; set; }
        public List<SelectListItem> TiposContratos { set; get; }

        /// <summary>
        /// Carries no Fecha attribute, so any text binds here without a format check.
        /// </summary>
        [Display(Name = "Fecha de terminación de contrato")]
        public string FechaTerminacionContrato { set; get; }

        /// <summary>
        /// Only Areas is created here. The other lists must be assigned before a view enumerates
        /// them.
        /// </summary>
        public CrearEmpleadoInfoLaboralViewModel()
        {
            Areas = new List<SelectListItem>();
        }
    }
}
