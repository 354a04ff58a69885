using SelraVia.Helpers;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// The dates are strings checked by Fecha against dd/MM/yyyy, so any parsing must use that same
    /// pattern; Valor is also text.
    /// </summary>
    public class CrearEmpresaClienteContratosViewModel
    {
        public CrearEmpresaClienteContratosViewModel()
        {
            // Lists start empty so the view can bind to them before they are filled.
            this.ListaClientes = new List<SelectListItem>();
            this.ListaTipoContrato = new List<SelectListItem>();
        }

        /// <summary>
        /// Identificador del cliente
        /// </summary>
        [Display(Name ="Seleccione el cliente (*)")]
        public long ClienteId { get; set; }

        /// <summary>
        /// Lista de Clientes
        /// </summary>
        public IEnumerable<SelectListItem> ListaClientes { get; set; }

        /// <summary>
        /// Identificador de empresa
        /// </summary>
        [Required]
        public long EmpresaId { get; set; }

        /// <summary>
        /// Nombre del contrato
        /// </summary>
        [Required]
        [Display(Name = "Ingrese el Nombre del Contrato (*)")]
        public string NombreContrato { get; set; }

        /// <summary>
        /// Fecha de inicio del contrato
        /// </summary>
        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Seleccione la Fecha del Contrato (*) ")]
        public string FechaContrato { get; set; }

        /// <summary>
        /// Valor del contrato
        /// </summary>
        [Required]
        [Display(Name = "Ingrese valor de contrato (*)")]
        public string Valor { get; set; }

        /// <summary>
        /// Fecha de firma del contrato
        /// </summary>
        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Seleccione la Fecha de Firma del Contrato (*) ")]
        public string FechaFirma { get; set; }

        /// <summary>
        /// Fecha de termianción del contrato
        /// </summary>
        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Seleccione la Fecha terminación del Contrato (*) ")]
        public string FechaTerminacion { get; set; }
        /// <summary>
        /// An unposted TipoContratoId keeps 0, and Required accepts 0 on a long.
        /// </summary>
        [Required]
        [Display(Name ="Seleccione el Tipo de Contrato (*)")]
        public long TipoContratoId { get; set; }
        /// <summary>
        /// Contract types are not posted back; refill them before redisplaying the form.
        /// </summary>
        public IEnumerable<SelectListItem> ListaTipoContrato { get; set; }

        /// <summary>
        /// Documento has no validation attribute, so a post with no file still binds.
        /// </summary>
        [Display(Name = "Carga de archivo PDF (*)")]
        public HttpPostedFileBase Documento { get; set; }
        public ArchivoModel DocumentoModel { get; set; }
        /// <summary>
        /// Archivo documento Id
        /// </summary>
        public long DocumentoId { get; set; }
    }
}
