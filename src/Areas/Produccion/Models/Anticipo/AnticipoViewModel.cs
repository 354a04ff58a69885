/*
 * Holds one advance for an MVC form: ids linking it to a budget and budget version, the required
 * payment method id with its dropdown options, a required disbursement date kept as text, notes of
 * at most 500 characters and the disbursed amount.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Models
{
    public class AnticipoViewModel
    {
        public AnticipoViewModel()
        {
            // Starts the options list empty rather than null.
            FormaPago = new List<SelectListItem>();
        }

        public long Id { get; set; }
        public long PresupuestoId { get; set; }
        public long VersionPresupuestoId { get; set; }

        [Required]
        [Display(Name = "Forma de pago: (*)")]
        public long FormaPagoId { get; set; }
        public List<SelectListItem> FormaPago { get; set; }
        
        [Required]
        [Helpers.Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de Desembolso; (*)")]
        public string FechaDesembolso { get; set; }
        
        [MaxLength(500)]
        [Display(Name = "Observaciones: (*)")]
        public string Observaciones { get; set; }

        public decimal Desembolsado { get; set; }
    }
}
