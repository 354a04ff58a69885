/*
 * Models for registering customer invoices against a budget and for viewing and listing them.
 * CrearFacturaClienteViewModel drives the entry form through dropdowns for company, customer,
 * product, work order and budget, and can carry several invoice rows in ListaDatosFactura, each a
 * FacturaClienteViewModel with the same selections and amounts. VerFacturaClienteViewModel and
 * ListarFacturaClienteViewModel hold stored invoices for display, and
 * ConsultarValoresTotalesFacturaClienteViewModel carries two totals.
 */
#region

using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using SelraVia.Helpers;


#endregion

namespace SelraVia.Areas.Produccion.Models
{
    public class CrearFacturaClienteViewModel
    {
        /// <summary>
        /// Five option lists start empty; ListaImpuestos and ListaDatosFactura are not created here
        /// and stay null until assigned.
        /// </summary>
        public CrearFacturaClienteViewModel()
        {

            ListaEmpresas = new List<SelectListItem>();
            ListaClientes = new List<SelectListItem>();
            ListaProductos = new List<SelectListItem>();
            ListaOrdenTrabajo = new List<SelectListItem>();
            ListaPresupuesto = new List<SelectListItem>();
        }

      
        /// <summary>
        /// Each selection is nullable, so an unselected dropdown is held as null rather than 0.
        /// </summary>
        [Display(Name = "Seleccione una empresa (*)")]
        public long? EmpresaId { get; set; }
        public IEnumerable<SelectListItem> ListaEmpresas { get; set; }

        [Display(Name = "Seleccione un cliente (*)")]
        public long? ClienteId { get; set; }
        public  IEnumerable<SelectListItem> ListaClientes { get; set; }

        [Display(Name = "Seleccione un producto (*)")]
        public long? ProductoId { get; set; }
        public  IEnumerable<SelectListItem> ListaProductos { get; set; }

        [Display(Name = "Seleccione una OT (*)")]
        public long? OrdenTrabajoId { get; set; }
        public IEnumerable<SelectListItem> ListaOrdenTrabajo { get; set; }

        /// <summary>
        /// The budget id is text, unlike the numeric selections, and its list is declared as List
        /// so items can be added directly.
        /// </summary>
        [Display(Name = "Seleccione un presupuesto (*)")]
        public string PresupuestoId { get; set; }
        public List<SelectListItem> ListaPresupuesto { get; set; }

        [Display(Name = "Número de la factura")]
        public string NumeroFactura { get; set; }

        /// <summary>
        /// Dates are kept as strings; the Fecha attribute is given the dd/MM/yyyy pattern they are
        /// expected to follow.
        /// </summary>
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de la factura")]
        public string FechaFactura { get; set; }

        /// <summary>
        /// Amounts are nullable, so an empty field stays null instead of becoming 0.
        /// </summary>
        [Display(Name = "Valor factura ($)")]
        public decimal? ValorFacturaSinIva { get; set; }

        [Display(Name = "Impuesto")]
        public long? ImpuestoId { get; set; }
        public List<SelectListItem> ListaImpuestos { get; set; }


        [Display(Name = "Valor impuestos ($)")]
        public decimal? ValorIvaFactura { get; set; }


        [Display(Name = "Archivo")]
        public string Archivo { get; set; }

        public List<FacturaClienteViewModel> ListaDatosFactura { get; set; }
    }

    /// <summary>
    /// One invoice row inside ListaDatosFactura; unlike the create form its amounts are
    /// non-nullable decimals, so a row always holds a number, 0 when none was set.
    /// </summary>
    public class FacturaClienteViewModel
    {
        [Display(Name = "Seleccione una empresa (*)")]
        public long? EmpresaId { get; set; }
        [Display(Name = "Seleccione un cliente (*)")]
        public long? ClienteId { get; set; }
        [Display(Name = "Seleccione un producto (*)")]
        public long? ProductoId { get; set; }
        [Display(Name = "Seleccione una OT (*)")]
        public long? OrdenTrabajoId { get; set; }
        [Display(Name = "Seleccione un presupuesto (*)")]
        public string PresupuestoId { get; set; }
        [Display(Name = "Número de la factura")]
        public string NumeroFactura { get; set; }

        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de la factura")]
        public string FechaFactura { get; set; }
        [Display(Name = "Valor factura ($)")]
        public decimal ValorFacturaSinIva { get; set; }
        [Display(Name = "Valor impuestos ($)")]
        public decimal ValorIvaFactura { get; set; }
    }

    /// <summary>
    /// Stored invoice as shown for viewing; amounts are double rather than decimal, so moving them
    /// into the decimal models needs an explicit cast. ValorTotalFactura is its own property, not
    /// derived here from the other two.
    /// </summary>
    public class VerFacturaClienteViewModel
    {
        public long PresupuestoId { get; set; }
        public long EmpresaId { get; set; }
        public long ClienteId { get; set; }
        public long ProductoId { get; set; }
        public long OrdenTrabajoId { get; set; }
        public long Id { get; set; }
        public string NumeroFactura { get; set; }
        public double ValorFacturaSinIva { get; set; }
        public double ValorIvaFactura { get; set; }
        public double ValorTotalFactura { get; set; }
        public string FechaFactura { get; set; }
        public string UsuarioRegistro { get; set; }
        public string FechaRechazo { get; set; }
        public string HoraFecha { get; set; }
        public string UsuarioRechazo { get; set; }
        public string EstadoSigla { get; set; }

    }

    public class ConsultarValoresTotalesFacturaClienteViewModel
    {
        public double ValorTotalFactura { get; set; }
        public double ValorTotalPagoCliente { get; set; }
    }

    public class ListarFacturaClienteViewModel
    {
        public ListarFacturaClienteViewModel()
        {

            // One empty list instance is assigned to all four option properties, so they share the
            // same object; assign a new list rather than adding through a cast. Example: casting
            // ListaCliente to List and adding an item would make ListaEmpresas, ListaProducto and
            // ListaOt show it too.
            IEnumerable<SelectListItem> listaVacia = ListaEmpresas = new List<SelectListItem>();
            
            ListaProducto = ListaCliente = listaVacia;
            ListaOt = listaVacia;
        }

        [Display(Name = "Empresa:")]
        public IEnumerable<SelectListItem> ListaEmpresas { get; set; }
        [Display(Name = "Cliente:")]
        public IEnumerable<SelectListItem> ListaCliente { get; set; }

        [Display(Name = "Producto:")]
        public IEnumerable<SelectListItem> ListaProducto { get; set; }

        [Display(Name = "Seleccione una OT:")]
        public IEnumerable<SelectListItem> ListaOt { get; set; }


        /// <summary>
        /// These ids are non-nullable, so an unset one is 0; OrdenCompra is a numeric id, unlike
        /// the text OrdenTrabajo below.
        /// </summary>
        public long EmpresaId { get; set; }
        public long ClienteId { get; set; }
        public long ProductoId { get; set; }
        public long OrdenCompra { get; set; }


        [Display(Name = "Empresa:")]
        public string Empresa { get; set; }

        [Display(Name = "Cliente:")]
        public string Cliente { get; set; }

        [Display(Name = "Producto:")]
        public string Producto { get; set; }

        [Display(Name = "Órden de trabajo:")]
        public string OrdenTrabajo { get; set; }

        [Display(Name = "Número consecutivo de factura:")]
        public long IdFactura { get; set; }

        [Display(Name = "Número factura:")]
        public string Factura { get; set; }

        [Display(Name = "Fecha de factura:")]
        public string FechaFactura { get; set; }

        [Display(Name = "Número de ppto:")]
        public string NumeroPresupuesto { get; set; }

        /// <summary>
        /// ValorFactura, ValorImpuestos and Total are separate properties; this model does not
        /// compute Total from the other two.
        /// </summary>
        [Display(Name = "Valor de la factura:")]
        public decimal ValorFactura { get; set; }

        [Display(Name = "Valor de impuestos:")]
        public decimal ValorImpuestos { get; set; }

        [Display(Name = "Total:")]
        public decimal Total { get; set; }

        public decimal ValorTotalPagoCliente { get; set; }


        [Display(Name = "Estado de la factura:")]
        public string EstadoFactura { get; set; }

        [Display(Name = "Fecha de registro:")]
        public string FechaRegistro { get; set; }

        [Display(Name = "Usuario que registró:")]
        public string UsuarioRegistro { get; set; }


        
    }
}
