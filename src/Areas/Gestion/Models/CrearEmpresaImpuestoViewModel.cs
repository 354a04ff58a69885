/*
 * Models for a company's tax assignments. They cover creation, editing, deletion by id, and a
 * reduced projection of name, numeric value and calculation type. The create and edit forms take a
 * tax, a payment periodicity, a value and a due date as text, plus an optional notification email
 * and a list of email options.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class CrearEmpresaImpuestoViewModel
    {
        public long EmpresaId { set; get; }

        public long PaisId { get; set; }

        [Required]
        [Display(Name = "Impuesto (*)")]
        public long ImpuestoId { set; get; }

        [Required]
        [Display(Name = "Periocidad de pago (*)")]
        public long PeriocidadId { set; get; }

        /// <summary>
        /// Stored as text of up to 100 characters. Nothing in this model checks that it is numeric.
        /// </summary>
        [Required]
        [Display(Name = "Valor (*)")]
        [MaxLength(100)]
        public string Valor { set; get; }
        /// <summary>
        /// Required, but this model applies no date-format attribute, so any non-empty text passes.
        /// </summary>
        [Required]
        [Display(Name = "Fecha de vencimiento (*)")]
        public string FechaVencimiento { set; get; }

        /// <summary>
        /// EmailAddress and StringLength both accept null, so the field validates when left blank.
        /// A posted value must look like an address and fit in 100 characters.
        /// </summary>
        [StringLength(100)]
        [EmailAddress]
        [Display(Name = "Correo de notificación (*)")]
        public string CorreoNotificacion { get; set; }

        /// <summary>
        /// Required checks only for null here, so an empty but non-null list passes.
        /// </summary>
        [Required]
        public List<SelectListItem> CorreosElectronicos { get; set; }
    }

    /// <summary>
    /// Edit form. Id, EmpresaId, ImpuestoId, Nombre and Estado carry no validation attributes, so
    /// they bind as posted.
    /// </summary>
    public class EditarEmpresaImpuestoViewModel
    {
        public long Id { set; get; }

        public long EmpresaId { set; get; }

        public long ImpuestoId { set; get; }

        public string Nombre { set; get; }

        public bool Estado { set; get; }

        [Required]
        [Display(Name = "Periocidad de pago (*)")]
        public long PeriocidadId { set; get; }

        [Required]
        [Display(Name = "Valor (*)")]
        public string Valor { set; get; }

        [StringLength(100)]
        [EmailAddress]
        [Display(Name = "Correo de notificación (*)")]
        public string CorreoNotificacion { get; set; }

        [Required]
        [Display(Name = "Fecha de vencimiento (*)")]
        public string FechaVencimiento { set; get; }
        [Required]
        public List<SelectListItem> CorreosElectronicos { get; set; }
    }

    public class EliminarEmpresaImpuestoViewModel
    {
        public long Id { set; get; }
    }

    /// <summary>
    /// Projection with a numeric Valor and a TipoCalculo code. Neither is interpreted in this
    /// model.
    /// </summary>
    public class ConsultarImpuestoPorEmpresaViewModel
    {
        public string Nombre { get; set; }

        public float Valor { get; set; }

        public long TipoCalculo { get; set; }
    }
}
