/*
 * Holds the data for invoice and payment screens: supplier invoice lists, details, creation and
 * payment closing, customer payment entry, tax editing, and budget item rows grouped by supplier,
 * purchase order or production order. The classes only carry data. The few constructors just seed
 * dropdown lists. MVC model binding fills the posted models, and it runs the Required,
 * StringLength, Range and Fecha attributes on them. Display names supply the Spanish label text,
 * and a "(*)" in that text is only a visual marker, since validation comes from the attributes
 * alone. Listing models keep several numbers as strings while detail models keep them as long, so
 * any mapping between them has to convert.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Security.Claims;
using System.ComponentModel.DataAnnotations;
using SelraVia.Helpers;
using Newtonsoft.Json;


namespace SelraVia.Areas.Produccion.Models
{
    /// <summary>
    /// One invoice payment row with flat display columns, plus three SelectListItem sequences set
    /// beside three long ids, which is the shape a dropdown filter binds to.
    /// </summary>
    public class ListarFacturaPagoProveedorViewModel
    {
        public ListarFacturaPagoProveedorViewModel() 
        {
            ListaEmpresas = new List<SelectListItem>();
            // Only ListaEmpresas gets a new list. The local variable hands that same instance to
            // ListaCliente and ListaProducto, so all three start as one shared empty list.
            // Assigning a different sequence to any one property detaches it and leaves the other
            // two unchanged.
            var empresas=ListaEmpresas;
            ListaCliente =empresas;
            ListaProducto = empresas;
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Empresa:")]
        public IEnumerable<SelectListItem> ListaEmpresas { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Cliente:")]
        public IEnumerable<SelectListItem> ListaCliente { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Producto:")]
        public IEnumerable<SelectListItem> ListaProducto { get; set; }

       

        /// <summary>
        /// These ids stay at the long default of 0 when nothing is posted or set, so 0 doubles as
        /// "no selection" for any code reading them.
        /// </summary>
        public long EmpresaId { get; set; }

        public long ClienteId { get; set; }

        public long ProductoId { get; set; }

        /// <summary>
        /// OrdenCompra is numeric here while OrdenTrabajo is a string. Copying from
        /// ListaFacturasViewModel, where OrdenTrabajo is a long, needs a ToString call.
        /// </summary>
        public long OrdenCompra { get; set; }

        public string Empresa { get; set; }

        public string Cliente { get; set; }

        public string OrdenTrabajo { get; set; }

        public string ReferenciaOrdenTrabajo { get; set; }

        /// <summary>
        /// The budget number and both version fields are strings here but long in the detail
        /// classes. For example, a long value of 12 must be turned into "12" when copied into this
        /// row.
        /// </summary>
        public string NumeroPresupuesto { get; set; }

        public string VersionPresupuestoInterno { get; set; }

        public string VersionPresupuestoExterno { get; set; }


        public string Proveedor { get; set; }

        public string NitProveedor { get; set; }

        public string TipoDocumento { get; set; }

        /// <summary>
        /// IdFactura is the numeric key of the invoice, while NumeroFactura is its printed number
        /// kept as text, so the two are not interchangeable.
        /// </summary>
        public long IdFactura { get; set; }

        public string NumeroFactura { get; set; }

        /// <summary>
        /// All the date fields here are already-formatted strings. The view shows them as given,
        /// and nothing in this class parses or checks their format.
        /// </summary>
        public string FechaFactura { get; set; }

        public string FechaVencimiento { get; set; }

        public string FechaRegistro { get; set; }

        public string EstadoFactura { get; set; }

        /// <summary>
        /// NumeroPago is a long in this row but a string in
        /// ConsultarDetalleFacturaPagoProveedorViewModel.
        /// </summary>
        public long NumeroPago { get; set; }

        /// <summary>
        /// Nothing in the class ties Total to Subtotal plus TotalImpuestos. Values of 100 and 19 do
        /// not force a Total of 119, so whatever fills the row decides whether they agree.
        /// </summary>
        public double Subtotal { get; set; }

        public double TotalImpuestos { get; set; }

        public double Total { get; set; }

        /// <summary>
        /// EstadoPago is text here, whereas ListarFacturaPagoClienteViewModel holds its payment
        /// state as a long.
        /// </summary>
        public string EstadoPago { get; set; }

        public string Observacion { get; set; }

        public string FechaPago { get; set; }

        public string UsuarioRegistro { get; set; }
        
    }



    /// <summary>
    /// The read-only detail of one supplier invoice and its payment. Each property carries a
    /// Display name that MVC label helpers such as LabelFor and DisplayNameFor read for the
    /// caption.
    /// </summary>
    public class ConsultarDetalleFacturaPagoProveedorViewModel
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "Número de OC")]
        public long OrdenCompra { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Empresa")]
        public string Empresa { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Cliente")]
        public string Cliente { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Órden de Trabajo")]
        public string OrdenTrabajo { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Referencia Órden de Trabajo")]
        public string ReferenciaOrdenTrabajo { get; set; }

        /// <summary>
        /// These three budget fields are long here, so an absent value shows as 0 rather than as an
        /// empty cell.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Número de presupuesto")]
        public long NumeroPresupuesto { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Versión del presupuesto interno")]
        public long VersionPresupuestoInterno { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Versión del presupuesto externo")]
        public long VersionPresupuestoExterno { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Usuario generó la OC")]
        public string UsuarioGeneroOc { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Fecha de registro de la OC")]
        public string FechaRegistroOc { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Proveedor")]
        public string Proveedor { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Razon social proveedor")]
        public string RazonSocialProveedor { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Nit del Proveedor")]
        public string NitProveedor { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Teléfono del Proveedor")]
        public string TelefonoProveedor { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Tipo de documento")]
        public string TipoDocumento { get; set; }

        /// <summary>
        /// The invoice number is numeric in this detail but a string in
        /// ListarFacturaPagoProveedorViewModel, so a number with letters in it cannot be held here.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Número de factura")]
        public long NumeroFactura { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Fecha de la factura")]
        public string FechaFactura { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Fecha de vencimiento de la factura")]
        public string FechaVencimiento { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Estado de la factura")]
        public string EstadoFactura{get; set;}

        [System.ComponentModel.DataAnnotations.Display(Name = "Usuario que registró")]
        public string UsuarioRegistro { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Fecha de registro")]
        public string FechaRegistro { get; set; }

        /// <summary>
        /// Attachments are carried as one string per side, one for the invoice and one for the
        /// payment, not as a list of files.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Adjuntos pago")]
        public string AdjuntoComprimidoFactura { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Número de pago")]
        public string NumeroPago { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Subtotal")]
        public double Subtotal { get; set; }

        /// <summary>
        /// Volumen is a long here but a double in CrearFacturaProveedorViewModel. Copying 2.7
        /// across needs an explicit choice: a cast gives 2 and Convert.ToInt64 gives 3.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Volumen")]
        public long Volumen { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Impuesto")]
        public double Impuesto { get; set; }

        /// <summary>
        /// This total is named ValorTotal, while the listing classes call the same kind of figure
        /// Total.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Total")]
        public double ValorTotal { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Estado del pago")]
        public string EstadoPago { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Usuario que registró el pago")]
        public string UsuarioRegistroPago { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Fecha del pago")]
        public string FechaPago { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Adjuntos pago")]
        public string AdjuntoComprimidoPago { get; set; }


    }



    /// <summary>
    /// The form for closing a payment. It carries the payment, invoice and order ids, the user id
    /// and a mandatory remark.
    /// </summary>
    public class CierrePagoViewModel
    {
        /// <summary>
        /// The lowercase id properties bind from form fields with the same names, so renaming them
        /// means renaming the fields too.
        /// </summary>
        public long idPagoProveedor { get; set; }

        /// <summary>
        /// The default RequiredAttribute rejects null, empty and whitespace-only text, so a remark
        /// made only of spaces fails validation.
        /// </summary>
        [Required]
        [Display(Name = "Observaciones: (*)")]
        public string Observacion { get; set; }

        public long UsuarioId { get; set; }

        [Display(Name = "Id factura:")]
        public long idFactura { get; set; }

        [Display(Name = "Orden de compra")]
        public long idOrdenCompra { get; set; }
       
    }



    /// <summary>
    /// The edit form for a tax record: a name, a country and a type chosen from dropdowns, an
    /// optional percentage and an on/off state.
    /// </summary>
    public class EditarImpuestoViewModel
    {
        public EditarImpuestoViewModel() 
        {
            // The chained assignment makes ListaTiposImpuesto and ListaPaises the same List
            // instance. Adding items through one property before the other is reassigned puts
            // those items in both dropdowns.
            ListaTiposImpuesto = ListaPaises = new List<SelectListItem>();
        }

        public long Id { get; set; }


        /// <summary>
        /// Required and StringLength(45) together accept 1 to 45 characters. A 46-character name
        /// fails, and so do null and empty text.
        /// </summary>
        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }


        [Required]
        [Display(Name = "Pais (*)")]
        public long PaisId { get; set; }
        /// <summary>
        /// The dropdown sources are typed as List here rather than IEnumerable, so callers can Add
        /// options directly.
        /// </summary>
        public List<SelectListItem> ListaPaises { get; set; }


        [Required]
        [Display(Name = "Tipo (*)")]
        public int TipoImpuestoId { get; set; }
        public List<SelectListItem> ListaTiposImpuesto { get; set; }


        /// <summary>
        /// The range covers 0 to 100 inclusive: 100 passes, while 101 and -1 fail. Because the
        /// property is nullable and has no Required, leaving it blank passes, since RangeAttribute
        /// does not check null.
        /// </summary>
        [Display(Name = "Porcentaje")]
        [Range(typeof(int), "0", "100")]
        public float? Porcentaje { get; set; }


        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }



    /// <summary>
    /// The form for recording a supplier document against a purchase order. It carries the type,
    /// number, dates, amounts, volume, remarks and attachments.
    /// </summary>
    public class CrearFacturaProveedorViewModel 
    {
        public CrearFacturaProveedorViewModel()
        {
            // Both lists are created up front so a view can loop over them without a null check.
            // Adjuntos is not created here and stays null until binding or a caller sets it.
            ListaTipos = new List<SelectListItem>();
            ListaAdjuntos = new List<Adjunto>();
        }

        /// <summary>
        /// No attribute checks the order id, so it arrives as 0 if the form leaves it out.
        /// </summary>
        public long OrdenCompra { get; set; }


        /// <summary>
        /// The selected document type binds into a long, so every Value in ListaTipos must be
        /// numeric text for the choice to bind.
        /// </summary>
        [Required]
        [Display(Name = "Tipo de Documento: (*)")]
        public long TipoDocumento { get; set; }
        public List<SelectListItem> ListaTipos { get; set; }


        [Required]
        [Display(Name = "Número de Documento: (*)")]
        public long NumeroDocumento { get; set; }


        /// <summary>
        /// The pattern handed to Fecha is day, then month, then a four-digit year. The field stays
        /// a string, so any later parse must use the same pattern, because a culture-dependent
        /// parse could swap day and month.
        /// </summary>
        [Required]
        [Display(Name = "Fecha de Documento: (*)")]
        [Fecha("dd/MM/yyyy")]
        public string FechaDocumento { get; set; }


        [Required]
        [Display(Name = "Fecha de Vencimiento Documento: (*)")]
        [Fecha("dd/MM/yyyy")]
        public string FechaVencimientoDocumento { get; set; }


        /// <summary>
        /// The three amounts carry no validation attributes. Values of 1000 and 190 allow any
        /// total, since nothing here requires ValorTotalDocumento to be 1190.
        /// </summary>
        [Display(Name = "Valor Documento: ")]
        public double ValorDocumento { get; set; }


        [Display(Name = "Impuesto Documento: ")]
        public double ImpuestoDocumento { get; set; }


        [Display(Name = "Total:")]
        public double ValorTotalDocumento { get; set; }


        /// <summary>
        /// Volumen is a double here, so fractional volumes are possible at this step.
        /// </summary>
        [Display(Name = "Volumen:")]
        public double Volumen { get; set; }


        [Display(Name = "Ingrese las observaciones correspondientes: ")]
        public string Observacion { get; set; }



        [Display(Name = "Seleccione la imagen de la factura: ")]
        public long Documento { get; set; }

        /// <summary>
        /// Adjuntos uses the FileP type, while ListaAdjuntos uses the nested Adjunto type, so the
        /// two lists are filled separately.
        /// </summary>
        public List<FileP> Adjuntos { get; set; }
        public List<Adjunto> ListaAdjuntos { get; set; }
        /// <summary>
        /// A single string stands for the whole set of attachments, next to the per-file lists
        /// above.
        /// </summary>
        public string AdjuntoComprimido { get; set; }


        /// <summary>
        /// The nested class is named from outside as CrearFacturaProveedorViewModel.Adjunto. It
        /// keeps Nombre, Ruta and OriginalName apart, so the stored name and path can differ from
        /// the name of the uploaded file.
        /// </summary>
        public class Adjunto
        {
            public string Nombre { get; set; }

            public string Ruta { get; set; }

            public string OriginalName { get; set; }


        }
    }






    /// <summary>
    /// One row of an invoice list. FechaHora is already formatted text and TipoDocumento is its
    /// display name, not an id.
    /// </summary>
    public class ListarFacturaViewModel
    {
        public long Id { get; set; }

        public string Usuario { get; set; }

        public string FechaHora { get; set; }

        public string TipoDocumento { get; set; }

        public long NumeroDocumento { get; set; }

        public double ValorDocumento { get; set; }

        public double ImpuestoDocumento { get; set; }

        public double ValorTotalDocumento { get; set; }
    }



    /// <summary>
    /// One row of an advance list: a number, a request date kept as text and a user name.
    /// </summary>
    public class ListarAnticipoFacturaViewModel
    {
        public long NumeroAnticipo { get; set; }

        public string FechaSolicitud { get; set; }

        public string Usuario { get; set; }

        

        
    }


    /// <summary>
    /// Has no ViewModel suffix but plays the same role. It carries both an invoice status and an
    /// order status as separate strings.
    /// </summary>
    public class ConsultarFacturaProveedor
    {
        public long OrdenCompraId { get; set; }

        public long FacturaId { get; set; }

        public long NumeroDocumento { get; set; }

        public string NitProveedor { get; set; }

        public string NombreLegal { get; set; }

        public double ValorDocumento { get; set; }

        public double ImpuestoDocumento { get; set; }

        public double ValorTotalDocumento { get; set; }
        
        public string Estado { get; set; }
        public string EstadoOrden { get; set; }


    }






    /// <summary>
    /// One row of a supplier invoice list. OrdenTrabajo is a long here but a string in every other
    /// class in this file that has it.
    /// </summary>
    public class ListaFacturasViewModel
    {
        public long Id { get; set; }
        public long OrdenCompra { get; set; }

        public string Factura { get; set; }

        public string Empresa { get; set; }

        public string Cliente { get; set; }

        public long OrdenTrabajo { get; set; }

        public string ReferenciaOrdenTrabajo { get; set; }

        public string NumeroPresupuesto { get; set; }

        public string VersionPresupuestoInterno { get; set; }

        public string VersionPresupuestoExterno { get; set; }


        public string Proveedor { get; set; }

        public string NitProveedor { get; set; }

        /// <summary>
        /// The amounts are double with no link between them, as in the other listing rows.
        /// </summary>
        public double Subtotal { get; set; }

        public double TotalImpuestos { get; set; }

        public double Total { get; set; }

        public string Estado { get; set; }

        public  string UsuarioRegistro { get; set; }
    }


    /// <summary>
    /// The detail of one invoice. The labelled fields describe the invoice header, and the
    /// unlabelled block from Id onward carries item-level figures in decimal.
    /// </summary>
    public class ConsultarDetalleFacturaViewModel
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "Número de OC")]
        public long OrdenCompra { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Empresa")]
        public string Empresa { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Cliente")]
        public string Cliente { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Órden de Trabajo")]
        public string OrdenTrabajo { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Referencia del presupuesto")]
        public string ReferenciaOrdenTrabajo { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Número de presupuesto")]
        public long NumeroPresupuesto { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Versión del presupuesto interno")]
        public long VersionPresupuestoInterno { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Versión del presupuesto externo")]
        public long VersionPresupuestoExterno { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Fecha de radicación")]
        public string FechaRadicacion { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Proveedor")]
        public string Proveedor { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Proveedor")]
        public string RazonSocialProveedor { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Nit del Proveedor")]
        public string NitProveedor { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Teléfono del Proveedor")]
        public string TelefonoProveedor { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Subtotal")]
        public double Subtotal { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Impuesto")]
        public double Impuesto { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Total")]
        public double ValorTotal { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Volumen")]
        public long Volumen { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Tipo de documento")]
        public string TipoDocumento { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Número de factura")]
        public long NumeroFactura { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Fecha de la factura")]
        public string FechaFactura { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Fecha de vencimiento de la factura")]
        public string FechaVencimiento { get; set; }

        
        [System.ComponentModel.DataAnnotations.Display(Name = "Observaciones")]
        public string Observacion { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Adjuntos")]
        public string AdjuntoComprimido { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Fecha de registro")]
        public string FechaRegistro { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Usuario que registró")]
        public string UsuarioRegistro { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Estado de la factura")]
        public string EstadoFactura { get; set; }


        [System.ComponentModel.DataAnnotations.Display(Name = "Número de pago")]
        public string NumeroPago { get; set; }



        /// <summary>
        /// These item-level fields have no Display names, so label helpers fall back to the
        /// property names.
        /// </summary>
        public long Id { get; set; }
        public string DescripcionInterna { get; set; }
        public int Dias { get; set; }
        public int Cantidad { get; set; }
        public decimal ValorUnitarioInterno { get; set; }
        public decimal SubTotalInterno { get; set; }
        public decimal ValorImpuestoInterno { get; set; }
        /// <summary>
        /// Total is a decimal while ValorTotal above is a double. Mixing the two takes an explicit
        /// conversion, and casting a double outside the range of decimal throws OverflowException.
        /// </summary>
        public decimal Total { get; set; }

        public string EstadoOrden { get; set; }

    }


    /// <summary>
    /// The form for recording a customer payment. It has dropdowns for company, payment type,
    /// customer, budget and invoice, an amount, an optional deduction and a date.
    /// </summary>
    public class CrearFacturaPagoClienteViewModel
    {
        public CrearFacturaPagoClienteViewModel()
        {
            // Five of the six dropdown lists are created here. ListaImpuestos is not, so it stays
            // null until a caller assigns it.
            ListaEmpresas = new List<SelectListItem>();
            ListaTipoPagos = new List<SelectListItem>();
            ListaClientes = new List<SelectListItem>();
            ListaPresupuesto = new List<SelectListItem>();
            ListaFacturas = new List<SelectListItem>();
            
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Seleccione una empresa (*)")]
        public long EmpresaId { get; set; }
        public IEnumerable<SelectListItem> ListaEmpresas { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Seleccione un tipo de pago (*)")]
        public long TipoPagoId { get; set; }
        public IEnumerable<SelectListItem> ListaTipoPagos { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Seleccione un cliente (*)")]
        public long ClienteId { get; set; }
        public IEnumerable<SelectListItem> ListaClientes { get; set; }

        /// <summary>
        /// The budget choice binds as a string, unlike the other selections, which bind as long.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Seleccione un presupuesto (*) ")]
        public string PresupuestoId { get; set; }
        public List<SelectListItem> ListaPresupuesto { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Número de factura (*) ")]
        public long FacturaId { get; set; }
        public IEnumerable<SelectListItem> ListaFacturas { get; set; }

        /// <summary>
        /// ValorPagado has no Range attribute, so zero or negative amounts pass attribute
        /// validation.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Total del pago ($) ")]
        public decimal ValorPagado { get; set; }

        /// <summary>
        /// ImpuestoId is nullable, so choosing the empty option binds null rather than 0.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Descuento")]
        public long? ImpuestoId { get; set; }
        public List<SelectListItem> ListaImpuestos { get; set; }

        /// <summary>
        /// Leaving this amount blank binds null, which keeps "not entered" apart from an entered 0.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Valor Descuento ($)")]
        public decimal? ValorIvaFactura { get; set; }

        /// <summary>
        /// The only property in this class with [Required]. The "(*)" in the other labels does not
        /// stop them from being posted empty.
        /// </summary>
        [Required]
        [Fecha("dd/MM/yyyy")]
        [System.ComponentModel.DataAnnotations.Display(Name = "Fecha de pago ")]
        public string FechaPago { get; set; }

        /// <summary>
        /// A nested name-and-value pair with a double value, named from outside as
        /// CrearFacturaPagoClienteViewModel.Impuestos.
        /// </summary>
        public class Impuestos
        {
            public string Nombre { get; set; }
            public double Valor { get; set; }
        }

    }


    /// <summary>
    /// One row of a customer payment list. IdPago is text, and EstadoPago is a numeric code whose
    /// meaning is not defined in this class.
    /// </summary>
    public class ListarFacturaPagoClienteViewModel
    {
        public string IdPago { get; set; }

        public string NumeroInternoFactura { get; set; }

       public string Empresa { get; set; }

       public string Cliente { get; set; }

       public string Producto { get; set; }

       public string OrdenTrabajo { get; set; }

       public string NumeroPresupuesto { get; set; }

       public string NumeroFactura { get; set; }

       /// <summary>
       /// These amounts are double, while the matching fields in
       /// ConsultarDetalleFacturaPagoClienteViewModel are decimal.
       /// </summary>
       public double ValorFactura { get; set; }

       public double Impuestos { get; set; }

       public double Total { get; set; }

       public string EstadoFactura { get; set; }

       public string TipoPago { get; set; }

       public double TotalPago { get; set; }

       public string FechaPago { get; set; }

       public string UsuarioRegistroPago { get; set; }

       public long EstadoPago { get; set; }
    }


    /// <summary>
    /// The read-only detail of one customer invoice payment, with decimal amounts and Display
    /// captions.
    /// </summary>
    public class ConsultarDetalleFacturaPagoClienteViewModel
    {

        [System.ComponentModel.DataAnnotations.Display(Name = "Número de factura interno")]
        public long NumeroFacturaInterno { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Empresa")]
        public string Empresa { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Cliente")]
        public string Cliente { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Producto")]
        public string Producto { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Órden de Trabajo")]
        public string OrdenTrabajo { get; set; }


        [System.ComponentModel.DataAnnotations.Display(Name = "Número de presupuesto")]
        public long NumeroPresupuesto { get; set; }


        [System.ComponentModel.DataAnnotations.Display(Name = "Número de factura")]
        public string NumeroFactura { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Fecha de la factura")]
        public string FechaFactura { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Valor factura")]
        public decimal Subtotal { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Valor impuestos")]
        public decimal Impuesto { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Total")]
        public decimal ValorTotal { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Usuario que registró")]
        public string UsuarioRegistro { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Fecha registro")]
        public string FechaRegistro { get; set; }
       

        [System.ComponentModel.DataAnnotations.Display(Name = "Estado de la factura")]
        public string EstadoFactura { get; set; }


        [System.ComponentModel.DataAnnotations.Display(Name = "Tipo del pago")]
        public string TipoPago { get; set; }


        [System.ComponentModel.DataAnnotations.Display(Name = "Fecha del pago")]
        public string FechaPago { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Usuario que registró el pago")]
        public string UsuarioRegistroPago { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Total pago")]
        public decimal TotalPago { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Estado del pago")]
        public string EstadoPago { get; set; }

    }


    /// <summary>
    /// An editable budget item. The nullable ids for production order, purchase order and supplier
    /// are null when the item has no such link.
    /// </summary>
    public class PresupuestoItemAsociadoViewModel
    {
        public long Id { get; set; }

        public bool Bloquear { get; set; }

        public long Orden { get; set; }

        public long? OrdenProduccionId { get; set; }

        public long? OrdenCompraId { get; set; }


        public string Nombre { get; set; }

        public string Descripcion { get; set; }

        public long? ProveedorId { get; set; }

        public int Dias { get; set; }

        public int Cantidad { get; set; }

        public decimal ValorUnitario { get; set; }

        public decimal SubTotal { get; set; }

        /// <summary>
        /// The advance percentage is a float with no range check in this class, so values above 100
        /// are not rejected here.
        /// </summary>
        public float PorcentajeAnticipo { get; set; }

        /// <summary>
        /// Impuestos is a list of long values that no constructor creates, so it is null unless
        /// binding or a caller fills it.
        /// </summary>
        public List<long> Impuestos { get; set; }

        public float Volumen { get; set; }

        public decimal Costo { get; set; }

        /// <summary>
        /// Pairs of a type id and a value are kept separately for the internal and external rates,
        /// next to the TarifarioId.
        /// </summary>
        public long TarifarioId { get; set; }

        public long TipoTarifarioInterno { get; set; }

        public double ValorTarifaInterna { get; set; }

        public long TipoTarifarioExterno { get; set; }

        public double ValorTarifaExterna { get; set; }
    }


    /// <summary>
    /// Carries only one item id.
    /// </summary>
    public class ListarPresupuestoItemAsociadoViewModel
    {
        public long ItemId { get; set; }
        
    }


    /// <summary>
    /// The editable subset of a budget item: the supplier link, quantities, unit value, list of tax
    /// ids and volume, without order links or rates.
    /// </summary>
    public class PresupuestoItemEditarAsociadoViewModel
    {
        public long Id { get; set; }

        public string Nombre { get; set; }

        public string Descripcion { get; set; }

        public long? ProveedorId { get; set; }

        public int Dias { get; set; }

        public int Cantidad { get; set; }

        public decimal ValorUnitario { get; set; }
        public List<long> Impuestos { get; set; }

        public float Volumen { get; set; }
    }


    /// <summary>
    /// A budget item grouped by supplier. Id and ItemId are separate keys, ItemOrden is an int
    /// while Orden is a long, and Iva is held as text.
    /// </summary>
    public class PresupuestoItemAsociadoPorProveedorViewModel
    {
        public long Id { get; set; }

        public long ItemId { get; set; }

        public int ItemOrden { get; set; }

        public long Orden { get; set; }

        public string Grupo { get; set; }

        public string Nombre { get; set; }

        public string Iva { get; set; }

        public string Descripcion { get; set; }

        public int Dias { get; set; }

        public int Cantidad { get; set; }

        public decimal ValorUnitario { get; set; }

        public decimal SubTotal { get; set; }

        public float Volumen { get; set; }

        /// <summary>
        /// Costo is a double while SubTotal is a decimal, so comparing or adding them needs a
        /// conversion.
        /// </summary>
        public double Costo { get; set; }
    }

    /// <summary>
    /// The same shape as the production order class below, without Id, ItemId and Iva.
    /// </summary>
    public class PresupuestoItemAsociadoPorOrdenCompraViewModel
    {
        public int ItemOrden { get; set; }

        public long Orden { get; set; }

        public string Grupo { get; set; }

        public string Nombre { get; set; }

        public string Descripcion { get; set; }

        public int Dias { get; set; }

        public int Cantidad { get; set; }

        public decimal ValorUnitario { get; set; }

        public decimal SubTotal { get; set; }

        public float Volumen { get; set; }

        public double Costo { get; set; }
    }

    /// <summary>
    /// Matches the purchase order class field for field, so changing one usually means changing
    /// both.
    /// </summary>
    public class PresupuestoItemAsociadoPorOrdenProduccionViewModel
    {
        public int ItemOrden { get; set; }

        public long Orden { get; set; }

        public string Grupo { get; set; }

        public string Nombre { get; set; }

        public string Descripcion { get; set; }

        public int Dias { get; set; }

        public int Cantidad { get; set; }

        public decimal ValorUnitario { get; set; }

        public decimal SubTotal { get; set; }

        public float Volumen { get; set; }

        public double Costo { get; set; }
    }
}
