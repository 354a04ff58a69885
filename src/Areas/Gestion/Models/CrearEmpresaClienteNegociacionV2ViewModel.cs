/*
 * Backs the form that creates a client negotiation for a company. It combines the client choice,
 * commission, billing cut-off day, payment term, start date, type and attached files. Besides its
 * bound properties, it exposes four public string fields with upload limits for the view's script.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class CrearEmpresaClienteNegociacionV2ViewModel
    {

        public long EmpresaId { get; set; }
        [Display(Name = "Cliente (*)")]
        public long ClienteId { get; set; }
        /// <summary>
        /// No attribute limits Comision, so any decimal value binds.
        /// </summary>
        public decimal Comision { get; set; }

        /// <summary>
        /// The 1–31 range checks only the number, so 31 passes whatever month the billing falls in.
        /// </summary>
        [Display(Name = "Día de cierre de facturación (*)")]
        [Range(1, 31)]
        public int DiaCierreFacturacion { get; set; }

        [Required]
        [Display(Name = "Plazo de pagos (Dias) (*)")]
        [Range(1, 90)]
        public int DiasPlazo { get; set; }
        public bool Estado { get; set; }

        public List<SelectListItem> ListaClientes { get; set; }

        [Required]
        [Display(Name = "Fecha de inicio de la negociación")]
        public DateTime FechaInicio { get; set; }

        [Required]
        [Display(Name = "Tipo")]
        public int Tipo { get; set; }

        public List<ClienteNegociacionArchivosViewModel> Archivos { get; set; }

        /*------PARA EL USO DE VALIDATIONS.JS EN LA VISTA-----*/
        public string ExtensiónArchivosValidos = ".pdf";
        public string TamañoArchivoMáximo = "5MB";
        public string CantidadMáximaArchivosPorUpload = "5 Archivos por Upload";
        public string NombreCampoListaArchivosAdjuntos = "files";
        /*----------------------------------------------*/
    }
}
