/*
 * Defines the contract models for a client: a display row whose fields, dates and value included,
 * are already strings, a registration form, and an edit form. The two forms share the same rules.
 * Registration requires an uploaded PDF, while editing adds Id and a ReemplazarArchivo flag and
 * leaves the upload optional. Dates are strings checked against the dd/MM/yyyy pattern through
 * Helpers.Fecha, and the contract value is also free text of 1 to 100 characters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;
using SelraVia.Helpers;

namespace SelraVia.Areas.Gestion.Models.ClienteContrato
{
    /// <summary>
    /// Clase ViewModel que permite visualizar los contratos que se encuentran registrados, el ViewModel solo contiene propiedades de lectura
    /// </summary>
    public class ClienteContratoViewModel
    {
        public long Id { get; set; }

        public long DocumentoId { get; set; }

        public string Nit { get; set; }

        public String Cliente { get; set; }

        public string Nombre { get; set; }

        public string TipoContrato { get; set; }

        /// <summary>
        /// Dates and ValorContrato are strings, so any formatting happens before the row is built.
        /// </summary>
        public String FechaFirma { get; set; }

        public String FechaInicio { get; set; }

        public String FechaFinalizacion { get; set; }



        public string ValorContrato { get; set; }

        public string Estado { get; set; }

    }


    /// <summary>
    /// Clase ViewModel que permite registrar contratos del cliente
    /// </summary>
    public class RegistroClienteContratoViewModel
    {
        public long ClienteId { get; set; }


        [Required]
        [Display(Name = "Tipo de contrato (*)")]
        public long TipoContratoId { get; set; }

        /// <summary>
        /// Options for the TipoContratoId drop-down; it has no initializer, so it is null until the
        /// caller fills it, including when a posted form is shown again.
        /// </summary>
        public List<SelectListItem> TiposContrato { get; set; }

        [Required]
        [StringLength(200, MinimumLength = 5)]
        [Display(Name = "Nombre del contrato (*)")]
        public string Nombre { get; set; }

        /// <summary>
        /// Each date is validated on its own; nothing in this class compares FechaFirma,
        /// FechaInicio and FechaFin with one another.
        /// </summary>
        [Required]
        [Helpers.Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de firma del contrato (*)")]
        public String FechaFirma { get; set; }

        [Required]
        [Helpers.Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de inicio del contrato (*)")]
        public String FechaInicio { get; set; }

        [Required]
        [Helpers.Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de finalización del contrato (*)")]
        public String FechaFin { get; set; }

        /// <summary>
        /// Valor is text, not a number, so a value such as "1.500.000" passes as long as it has 1
        /// to 100 characters.
        /// </summary>
        [Required]
        [StringLength(100, MinimumLength = 1)]
        [Display(Name = "Valor del contrato (*)")]
        public string Valor { get; set; }

        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }

        /// <summary>
        /// The raw file from the multipart form; Required makes a post without a file invalid.
        /// </summary>
        [Required]
        [Display(Name = "Carga de archivo PDF (*)")]
        public HttpPostedFileBase Documento { get; set; }

        public ArchivoModel DocumentoModel { get; set; }

    }

    /// <summary>
    /// Clase ViewModel que permite editar contratos del cliente
    /// </summary>
    public class EdicionClienteContratoViewModel
    { 
        public long Id { get; set; }

        public long ClienteId { get; set; }


        [Required]
        [Display(Name = "Tipo de contrato (*)")]
        public long TipoContratoId { get; set; }

        public List<SelectListItem> TiposContrato { get; set; }

        [Required]
        [StringLength(200, MinimumLength = 5)]
        [Display(Name = "Nombre del contrato (*)")]
        public string Nombre { get; set; }

        [Required]
        [Helpers.Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de firma del contrato (*)")]
        public String FechaFirma { get; set; }

        [Required]
        [Helpers.Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de inicio del contrato (*)")]
        public String FechaInicio { get; set; }

        [Required]
        [Helpers.Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de finalización del contrato (*)")]
        public String FechaFin { get; set; }

        [Required]
        [StringLength(100, MinimumLength = 1)]
        [Display(Name = "Valor del contrato (*)")]
        public string Valor { get; set; }

        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }

        /// <summary>
        /// Nothing in this class ties Documento to this flag: Documento has no Required here, so
        /// the form is valid without a file whether the flag is true or false.
        /// </summary>
        [Display(Name = "¿ Reemplazar archivo ? (*)")]
        public bool ReemplazarArchivo { get; set; }

        [Display(Name = "Carga de archivo PDF (*)")]
        public HttpPostedFileBase Documento { get; set; }

        public ArchivoModel DocumentoModel { get; set; }

    }
}
