/*
 * Holds the form for recording a payment against a supplier invoice tied to a purchase order, with
 * its attachments, a required payment date and tax or discount figures.
 */
using SelraVia.Helpers;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Models
{
    public class CrearFacturaPagoProveedorViewModel
    {
        /// <summary>
        /// Only ListaAdjuntos starts as an empty list; Adjuntos and ListaImpuestos stay null until
        /// assigned, so code must check them before enumerating.
        /// </summary>
        public CrearFacturaPagoProveedorViewModel()
        {
            ListaAdjuntos = new List<Adjunto>();

        }

        [Display(Name = "Número de OC")]
        public long NumeroOrdenCompra { get; set; }

        [Display(Name = "Número de la Factura")]
        public string  Factura { get; set; }

        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de pago")]
        public string FechaPago { get; set; }

        public List<FileP> Adjuntos { get; set; }
        public List<Adjunto> ListaAdjuntos { get; set; }
        public string AdjuntoComprimido { get; set; }
        public string Documento { get; set; }
        public long NumeroFacturaProveedorId { get; set; }

        /// <summary>
        /// Whatever their names say, the form labels this choice and ValorIvaFactura below as a
        /// discount.
        /// </summary>
        [Display(Name = "Descuento")]
        public long? ImpuestoId { get; set; }
        public List<SelectListItem> ListaImpuestos { get; set; }


        [Display(Name = "Valor Descuento ($)")]
        public decimal? ValorIvaFactura { get; set; }


        public decimal? TotalFactura { get; set; }
        public decimal? TotalPago { get; set; }

        public class Adjunto
        {
            public string Nombre { get; set; }
            public string Ruta { get; set; }
            public string OriginalName { get; set; }
        }
    }
}
