/*
 * Form data for creating a production order from a budget. The supplier and payment method are
 * chosen from dropdown lists, and four required dates are strings tagged with the dd/MM/yyyy Fecha
 * pattern. It also requires a delivery place, observations and a volume. The item id lists carry
 * the budget items selected for the order.
 */
using SelraVia.Helpers;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;


namespace SelraVia.Areas.Produccion.Models
{
    public class CrearOrdenProduccionViewModel
    {
        public CrearOrdenProduccionViewModel()
        {
            // Only the two dropdown lists are created here, so views can enumerate them on first
            // render without a null check.
            ListaProveedores = new List<SelectListItem>();
            ListaFormasPago = new List<SelectListItem>();
        }

        public long PresupuestoId { get; set; }
        [Required]
        [Display(Name = "Proveedor")]
        public long ProveedorId { get; set; }
        public List<SelectListItem> ListaProveedores { get; set; }
        [Required]
        [Display(Name = "Forma de pago (*)")]
        public long FormaPagoId { get; set; }
        public List<SelectListItem> ListaFormasPago { get; set; }
        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de Entrega (*)")]
        public string FechaEntrega { get; set; }
        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de Radicación (*)")]
        public string FechaRadicacion { get; set; }
        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Vigencia Inicial (*)")]
        public string FechaVigenciaInicial { get; set; }
        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Vigencia Final (*)")]
        public string FechaVigenciaFinal { get; set; }
        [Required]
        [Display(Name = "Lugar de Entrega")]
        public string LugarEntrega { get; set; }
        [Required]
        [Display(Name = "Observaciones")]
        public string Observacion { get; set; }
        [Display(Name = "Nota Legal")]
        public string NotaLegal { get; set; }
        [Required]
        [Display(Name = "Volumen")]
        public long Volumen { get; set; }
        /// <summary>
        /// ListaItems and ListaItemsAsociados are not initialized, so they stay null unless model
        /// binding or the caller fills them.
        /// </summary>
        public List<long> ListaItems { get; set; }
        public List<long> ListaItemsAsociados { get; set; }

    }
}
