/*
 * Two list models for invoicing purchase orders. The first is one row per order, with company,
 * client, work order, budget numbers, supplier contact and amounts; Subtotal and Total are
 * preformatted strings while Impuesto and Volumen are longs. The second groups an order's taxes,
 * keyed by OrdenCompraId, as nested Impuestos entries holding a tax id, name and double total.
 */
using System.Collections.Generic;

namespace SelraVia.Areas.Produccion.Models
{
    public class ListarOrdenCompraFacruraViewModel
    {
        public long OrdenCompraId { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
        public string OrdenTrabajo { get; set; }
        public string DescripcionOrdenTrabajo { get; set; }
        public string Referencia { get; set; }
        public long NumeroPresupuesto { get; set; }
        public long NumeroPresupuestoCliente { get; set; }
        public string FechaRadicacion { get; set; }
        public long NumeroOrdenCompra { get; set; }
        public string Proveedor { get; set; }
        public string NitProveedor { get; set; }
        public string TelefonoProveedor { get; set; }
        public string Subtotal { get; set; }
        public long Impuesto { get; set; }
        public string Total { get; set; }
        public long Volumen { get; set; }
        /// <summary>
        /// Links the row to its invoice record.
        /// </summary>
        public long FacturaId { get; set; }
    }

    public class ListarImpuestoOrdenCompraFacturaViewModel
    {
        public ListarImpuestoOrdenCompraFacturaViewModel()
        {
            // The tax list starts empty, so an order without taxes enumerates as zero entries
            // rather than null.
            ListaImpuestos = new List<Impuestos>();
        }
        public long OrdenCompraId { get; set; }
        public List<Impuestos> ListaImpuestos { get; set; }
        public class Impuestos
        {
            public long ImpuestoId { get; set; }
            public string NombreImpuesto { get; set; }
            public double TotalImpuesto { get; set; }
        }
    }
}
