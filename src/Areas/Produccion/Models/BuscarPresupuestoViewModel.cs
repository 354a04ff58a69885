/*
 * Holds the data-only view models for the production budget screens. They cover searching budgets,
 * showing a budget's history, profitability and items, and creating, viewing, cancelling, editing
 * and listing the purchase orders tied to a budget. No class has behaviour beyond auto-properties
 * and constructors: values are set by MVC model binding from posted forms or by callers, and views
 * read them back. A dropdown travels as an id property paired with a List<SelectListItem>, and
 * some constructors create those lists empty beforehand. Validation rules live only in the
 * DataAnnotations attributes on the search, create, edit and cancel models.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;
using DataAnnotationsExtensions;
using SelraVia.Helpers;
using BL.Produccion;

namespace SelraVia.Areas.Produccion.Models
{
    /// <summary>
    /// Search form model. FiltroId picks an entry from ListaTipoFiltro, and most other criteria are
    /// nullable ids that stay null when their field is not posted. That lets a caller tell a
    /// criterion left unchosen from a real id.
    /// </summary>
    public class BuscarPresupuestoViewModel
    {
        /// <summary>
        /// Creates five of the six dropdown lists empty so a view can enumerate them before options
        /// are added. ListaTipoPresupuesto is not created here and stays null until a caller
        /// assigns it.
        /// </summary>
        public BuscarPresupuestoViewModel()
        {
            ListaTipoFiltro = new List<SelectListItem>();
            ListaEmpresas = new List<SelectListItem>();
            ListaOrdenTrabajo = new List<SelectListItem>();
            ListaPresuestoEstado = new List<SelectListItem>();
            ListaEstadoOrdenTrabajo = new List<SelectListItem>();
        }

        /// <summary>
        /// Non-nullable, so it is 0 until set, unlike the nullable criteria below.
        /// </summary>
        [Display(Name = "Tipo de filtro (*)")]
        public long FiltroId { get; set; }
        public List<SelectListItem> ListaTipoFiltro { get; set; }

        [Display(Name = "Orden trabajo (*)")]
        public long? OrdenTrabajoId { get; set; }
        public List<SelectListItem> ListaOrdenTrabajo { get; set; }

        [Display(Name = "Empresa: (*)")]
        public long? EmpresaId { get; set; }
        public List<SelectListItem> ListaEmpresas { get; set; }

        [Display(Name = "Cliente (*)")]
        public long? ClienteId { get; set; }

        [Display(Name = "Número de presupuesto (*)")]
        public long? PresupuestoId { get; set; }

        [Display(Name = "Tipo de presupuesto (*)")]
        public long? TipoPresupuestoId { get; set; }
        /// <summary>
        /// Paired with TipoPresupuestoId, but left null by the constructor, unlike the other lists.
        /// </summary>
        public List<SelectListItem> ListaTipoPresupuesto { get; set; }

        /// <summary>
        /// Also non-nullable, unlike the other criteria ids, so 0 rather than null is what an unset
        /// value looks like.
        /// </summary>
        [Display(Name = "Estado orden trabajo (*)")]
        public long OrdenTrabajoEstadoId { get; set; }
        public List<SelectListItem> ListaEstadoOrdenTrabajo { get; set; }

        [Display(Name = "Estado de Presupuesto (*)")]
        public long? EstadoId { get; set; }
        public List<SelectListItem> ListaPresuestoEstado { get; set; }

    }

    /// <summary>
    /// One row of a budget search result. Every field except Id and ValorPresupuesto is
    /// display-ready text.
    /// </summary>
    public class BuscarPresupuestoPorOrdenTrabajoViewModel
    {
        public long Id { get; set; }
        public string ConsecutivoInterno { get; set; }
        public string ConsecutivoExterno { get; set; }
        public string TipoPresupuesto { get; set; }
        public string Referencia { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
        public string Producto { get; set; }
        public string OrdenTrabajo { get; set; }
        public string EstadoPresupuesto { get; set; }
        /// <summary>
        /// An int, so this amount carries no fractional part, unlike the decimal money values in
        /// the item models.
        /// </summary>
        public int ValorPresupuesto { get; set; }
        /// <summary>
        /// Creation timestamp carried as already formatted text, so any sorting on it compares
        /// strings, not dates.
        /// </summary>
        public string FechaHoraCreacion { get; set; }
    }

    /// <summary>
    /// One saved version of a budget: both version counters as numbers, with every date, person and
    /// state field as display text.
    /// </summary>
    public class PresupuestoHistoricoViewModel
    {
        public int VersionInterna { get; set; }
        public int VersionExterna { get; set; }
        public string Referencia { get; set; }
        public string FechaVigenciaInicial { get; set; }
        public string FechaVigenciaFinal { get; set; }
        public string NotaAdicional { get; set; }
        public string NumeroAprobacion { get; set; }
        public string LugarEjecucion { get; set; }
        public string DirigidoA { get; set; }
        public string Observaciones { get; set; }
        public string EstadoPresupuesto { get; set; }
        public string PersonaModificacion { get; set; }
        public string FechaHoraModificacion { get; set; }
    }

    /// <summary>
    /// Profitability figures for a whole budget. All are decimal, so they combine with the decimal
    /// subtotals of PresupuestoItemViewModel without casts.
    /// </summary>
    public class RentabilidadPresupuestoViewModel
    {
        public decimal SubTotalAsociados { get; set; }
        public decimal SubTotalInterno { get; set; }
        public decimal TotalCostoInterno { get; set; }
        public decimal SubTotalExterno { get; set; }
        public decimal TotalCostoExterno { get; set; }
        public decimal TotalCostoInternoConAsociado { get; set; }
        public decimal RentabilidadNeta { get; set; }
        public decimal TotalRentabilidadNeta { get; set; }
        public decimal RentabilidadBrutaComision { get; set; }
        public decimal TotalRentabilidadBrutaComision { get; set; }
        public decimal RentabilidadBruta { get; set; }
        public decimal TotalRentabilidadBruta { get; set; }
        public decimal PorcentajeUtilidadComercial { get; set; }
        public decimal ValorComision { get; set; }
    }
    
    /// <summary>
    /// Full row of a budget item for the grid. Money fields mix decimal, double and float. C# has
    /// no implicit conversion between decimal and double or float, so arithmetic across, for
    /// example, SubTotalInterno and CostoOC needs an explicit cast.
    /// </summary>
    public class PresupuestoItemViewModel
    {
        public long Id { get; set; }
        public bool Bloquear { get; set; }
        public long Orden { get; set; }
        public bool Comisionable { get; set; }
        public bool Mandato { get; set; }
        /// <summary>
        /// Both nullable: null when no production order or purchase order id is set for the item.
        /// </summary>
        public long? OrdenProduccionId { get; set; }
        public long? OrdenCompraId { get; set; }
        public String Grupo { get; set; }
        public String Nombre { get; set; }
        public String DescripcionInterna { get; set; }
        public long? ProveedorId { get; set; }
        public int Dias { get; set; }
        public int Cantidad { get; set; }
        public decimal ValorUnitarioInterno { get; set; }
        public decimal SubTotalInterno { get; set; }
        public double PorcentajeAnticipo { get; set; }
        /// <summary>
        /// Tax id lists are not created by any constructor, so they are null until assigned or
        /// bound, and a view must check before iterating.
        /// </summary>
        public List<long> ImpuestosInterno { get; set; }
        public float Volumen { get; set; }
        public Double CostoOC { get; set; }
        public Double TotalAnticipos { get; set; }
        public Double CostoInterno { get; set; }
        public String DescripcionExterna { get; set; }
        public decimal ValorUnitarioExterno { get; set; }
        public List<long> ImpuestosExterno { get; set; }
        public decimal SubTotalExterno { get; set; }
        public decimal CostoExterno { get; set; }
        public decimal RentabilidadParcial { get; set; }
        public float PorcentajeRentabilidadParcial { get; set; }
        public int CantidadAsociados { get; set; }
        public decimal SubTotalAsociados { get; set; }
        public decimal TotalCostoAsociados { get; set; }
        public int CantidadAnticipos { get; set; }
        /// <summary>
        /// One TarifarioId is shared by both sides, but the tariff type and value are kept
        /// separately for the internal and external side.
        /// </summary>
        public long TarifarioId { get; set; }
        public long TipoTarifarioInterno { get; set; }
        public Double ValorTarifaInterna { get; set; }
        public long TipoTarifarioExterno { get; set; }
        public Double ValorTarifaExterna { get; set; }
    }

    /// <summary>
    /// Posted form for editing an item, carrying only the editable fields. Dias and Cantidad are
    /// nullable, so an empty input binds to null.
    /// </summary>
    public class PresupuestoItemEditarViewModel
    {
        public long Id { get; set; }
        public String Grupo { get; set; }
        public String Nombre { get; set; }
        public String DescripcionInterna { get; set; }
        public long? ProveedorId { get; set; }
        public int? Dias { get; set; }
        public int? Cantidad { get; set; }
        public decimal ValorUnitarioInterno { get; set; }
        public List<long> ImpuestosInterno { get; set; }
        public float Volumen { get; set; }
        public String DescripcionExterna { get; set; }
        public decimal ValorUnitarioExterno { get; set; }
        public List<long> ImpuestosExterno { get; set; }
    }

    /// <summary>
    /// Read-only item row grouped by supplier. The tax appears as text in Iva rather than as the id
    /// lists used by the full item model.
    /// </summary>
    public class PresupuestoItemInternoPorProveedorViewModel
    {
        public long Id { get; set; }
        public long Orden { get; set; }
        public int CantidadAsociados { get; set; }
        public String Grupo { get; set; }
        public String Nombre { get; set; }
        public String Descripcion { get; set; }
        public int Dias { get; set; }
        public int Cantidad { get; set; }
        /// <summary>
        /// Text rather than an id, so it is meant for display and cannot be mapped back to a tax
        /// without a lookup.
        /// </summary>
        public string Iva { get; set; }
        public decimal ValorUnitario { get; set; }
        public decimal SubTotal { get; set; }
        public float Volumen { get; set; }
        public Double Costo { get; set; }
    }

    /// <summary>
    /// Same properties as the production-order row below. Compared with the supplier row, it lacks
    /// CantidadAsociados and Iva.
    /// </summary>
    public class PresupuestoItemInternoPorOrdenCompraViewModel
    {
        public long Id { get; set; }
        public long Orden { get; set; }
        public String Grupo { get; set; }
        public String Nombre { get; set; }
        public String Descripcion { get; set; }
        public int Dias { get; set; }
        public int Cantidad { get; set; }
        public decimal ValorUnitario { get; set; }
        public decimal SubTotal { get; set; }
        public float Volumen { get; set; }
        public Double Costo { get; set; }
    }

    /// <summary>
    /// Same shape as the purchase-order row above, kept as its own type.
    /// </summary>
    public class PresupuestoItemInternoPorOrdenProduccionViewModel
    {
        public long Id { get; set; }
        public long Orden { get; set; }
        public String Grupo { get; set; }
        public String Nombre { get; set; }
        public String Descripcion { get; set; }
        public int Dias { get; set; }
        public int Cantidad { get; set; }
        public decimal ValorUnitario { get; set; }
        public decimal SubTotal { get; set; }
        public float Volumen { get; set; }
        public Double Costo { get; set; }
    }

    /// <summary>
    /// Chooser for copying items from another budget. It holds company, client, work order state
    /// and work order ids, with option lists only for company and state. No constructor creates the
    /// lists, so they are null until assigned.
    /// </summary>
    public class CopiarItemOtroPresupuestoViewModel
    {
        public long EmpresaId { get; set; }

        public List<SelectListItem> ListaEmpresas { get; set; }
        public long ClienteId { get; set; }
        public long OrdenTrabajoEstadoId { get; set; }

        public List<SelectListItem> ListaOrdenesTrabajoEstado { get; set; }
        public long OrdenTrabajoId { get; set; }
    }

    /// <summary>
    /// Purchase-order line as listed for selection. Comisionable and Mandato are long here, while
    /// PresupuestoItemViewModel keeps them as bool, and C# has no implicit conversion between the
    /// two, so mapping needs an explicit one.
    /// </summary>
    public class ListarItemOrdenCompraViewModel
    {
        public long Posicion { get; set; }
        public long Id { get; set; }
        public long OrdenCompraId { get; set; }
        public long CantidadAsociado { get; set; }
        public long CantidadAsociadoProveedor { get; set; }
        public long Comisionable { get; set; }
        public long Mandato { get; set; }
        public String GrupoItem { get; set; }
        public String NombreItem { get; set; }
        public String DescripcionInterna { get; set; }
        public long? ProveedorId { get; set; }
        public int Dias { get; set; }
        public int Cantidad { get; set; }
        public double ValorUnitarioInterno { get; set; }
        public double SubTotalInterno { get; set; }
        public double PorcentajeAnticipo { get; set; }
        /// <summary>
        /// A single nullable tax id per side, where the item model keeps a list of tax ids; null
        /// when no tax id is set.
        /// </summary>
        public long? ImpuestoInternoId { get; set; }
        public float Volumen { get; set; }
        public double CostoInterno { get; set; }
        public String DescripcionExterno { get; set; }
        public Double ValorUnitarioExterno { get; set; }
        public Double SubTotalExterno { get; set; }
        public long? ImpuestoExternoId { get; set; }
        public Double TotalExterno { get; set; }
        public float PorcentajeRentabilidad { get; set; }
        public Double TotalRentabilidad { get; set; }
        public long NumeroAsociado { get; set; }
        public Double TotalCostoAsociado { get; set; }
        public Double Saldo { get; set; }
        /// <summary>
        /// Only one tariff type and value here, where PresupuestoItemViewModel keeps separate
        /// internal and external ones.
        /// </summary>
        public long TarifarioId { get; set; }
        public long TipoTarifario { get; set; }
        public Double ValorTarifa { get; set; }
        public Double ValorAcumulado { get; set; }
        public Double ValorDisponible { get; set; }
    }

    /// <summary>
    /// Same properties as ListarItemOrdenCompraViewModel plus OrdenProduccionId, so code that fills
    /// one can be mirrored for the other.
    /// </summary>
    public class ListarItemOrdenProduccionViewModel
    {
        public long Posicion { get; set; }
        public long Id { get; set; }
        public long OrdenCompraId { get; set; }
        public long OrdenProduccionId { get; set; }
        public long CantidadAsociado { get; set; }
        public long CantidadAsociadoProveedor { get; set; }
        public long Comisionable { get; set; }
        public long Mandato { get; set; }
        public String GrupoItem { get; set; }
        public String NombreItem { get; set; }
        public String DescripcionInterna { get; set; }
        public long? ProveedorId { get; set; }
        public int Dias { get; set; }
        public int Cantidad { get; set; }
        public double ValorUnitarioInterno { get; set; }
        public double SubTotalInterno { get; set; }
        public double PorcentajeAnticipo { get; set; }
        public long? ImpuestoInternoId { get; set; }
        public float Volumen { get; set; }
        public double CostoInterno { get; set; }
        public String DescripcionExterno { get; set; }
        public Double ValorUnitarioExterno { get; set; }
        public Double SubTotalExterno { get; set; }
        public long? ImpuestoExternoId { get; set; }
        public Double TotalExterno { get; set; }
        public float PorcentajeRentabilidad { get; set; }
        public Double TotalRentabilidad { get; set; }
        public long NumeroAsociado { get; set; }
        public Double TotalCostoAsociado { get; set; }
        public Double Saldo { get; set; }
        public long TarifarioId { get; set; }
        public long TipoTarifario { get; set; }
        public Double ValorTarifa { get; set; }
        public Double ValorAcumulado { get; set; }
        public Double ValorDisponible { get; set; }
    }


    /// <summary>
    /// Purchase-order line for invoicing, holding only internal values. Total is a stored property,
    /// not computed from SubTotalInterno and ValorImpuestoInterno, so whoever fills it must set it.
    /// </summary>
    public class ListarItemOrdenCompraFacturaViewModel
    {
        public long Posicion { get; set; }
        public long Id { get; set; }
        public long OrdenCompraId { get; set; }
        public string DescripcionInterna { get; set; }
        public int Dias { get; set; }
        public int Cantidad { get; set; }
        public double ValorUnitarioInterno { get; set; }
        public double SubTotalInterno { get; set; }
        public double ValorImpuestoInterno { get; set; }
        public Double Total { get; set; }
    }

    /// <summary>
    /// Same layout for associated entries, using names without the Interno suffix. Here too, Total
    /// is stored rather than derived.
    /// </summary>
    public class ListarAsociadosOrdenCompraFacturaViewModel
    {
        public long Posicion { get; set; }
        public long Id { get; set; }
        public long OrdenCompraId { get; set; }
        public string Descripcion { get; set; }
        public int Dias { get; set; }
        public int Cantidad { get; set; }
        public double ValorUnitario { get; set; }
        public double SubTotal { get; set; }
        public double ValorImpuesto { get; set; }
        public Double Total { get; set; }
    }

    /// <summary>
    /// Summary row of a purchase order within a budget. Dates, user and state are display text,
    /// while both budget version numbers stay ints.
    /// </summary>
    public class PresupuestoOrdenCompraViewModel
    {
        public long Id { get; set; }
        public int PresupuestoVersionInterna { get; set; }
        public int PresupuestoVersionExterna { get; set; }
        public string Proveedor { get; set; }
        public string FormaPago { get; set; }
        public string FechaEntrega { get; set; }
        public string FechaRadicacion { get; set; }
        public string FechaVigenciaInicial { get; set; }
        public string FechaVigenciaFinal { get; set; }
        public string LugarEntrega { get; set; }
        public string Usuario { get; set; }
        public string FechaHoraCreacion { get; set; }
        public string Estado { get; set; }
    }

    /// <summary>
    /// Create form for a purchase order on a budget. Supplier and payment method are chosen by id
    /// from their option lists.
    /// </summary>
    public class CrearPresupuestoOrdenCompraViewModel
    {
        /// <summary>
        /// Creates both dropdown lists empty so the view can render before options are loaded.
        /// ListaItems and ListaItemsAsociados are not created here.
        /// </summary>
        public CrearPresupuestoOrdenCompraViewModel()
        {
            ListaProveedores = new List<SelectListItem>();
            ListaFormasPago = new List<SelectListItem>();
        }

        public long PresupuestoId { get; set; }

        /// <summary>
        /// Required on a non-nullable long: the property always holds a number, 0 by default, so
        /// the attribute alone does not reject a value of 0.
        /// </summary>
        [Required]
        [Display(Name = "Proveedor")]
        public long ProveedorId { get; set; }

        public List<SelectListItem> ListaProveedores { get; set; }

        [Required]
        [Display(Name = "Forma de pago (*)")]
        public long FormaPagoId { get; set; }

        public List<SelectListItem> ListaFormasPago { get; set; }

        /// <summary>
        /// All four dates are strings tagged with Fecha and the dd/MM/yyyy pattern: two-digit day,
        /// then month, then four-digit year. No rule in this class compares the dates with one
        /// another.
        /// </summary>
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

        /// <summary>
        /// LugarEntrega and Observacion are required here, while NotaLegal below is optional.
        /// </summary>
        [Required]
        [Display(Name = "Lugar de Entrega")]
        public string LugarEntrega { get; set; }

        [Required]
        [Display(Name = "Observaciones")]
        public string Observacion { get; set; }

        [Display(Name = "Nota Legal")]
        public string NotaLegal { get; set; }

        /// <summary>
        /// A long here, whereas the item models keep Volumen as float.
        /// </summary>
        [Required]
        [Display(Name = "Volumen")]
        public long Volumen { get; set; }

        /// <summary>
        /// Ids of the chosen items and associated entries. The constructor leaves them unset, so
        /// they are null unless assigned or posted.
        /// </summary>
        public List<long> ListaItems { get; set; }
        public List<long> ListaItemsAsociados { get; set; }
    }

    /// <summary>
    /// Read-only view of a purchase order. Descriptive fields are already text, and the numeric
    /// EstadoId sits beside the Estado label.
    /// </summary>
    public class ConsultarPresupuestoOrdenCompraViewModel
    {
        public long OrdenCompraId { get; set; }
        public long PresupuestoId { get; set; }

        [Display(Name = "Version Interna")]
        public int PresupuestoVersionInterna { get; set; }

        [Display(Name = "Version Externa")]
        public int PresupuestoVersionExterna { get; set; }

        [Display(Name = "Proveedor")]
        public string Proveedor { get; set; }


        [Display(Name = "Forma de Pago")]
        public string FormaPago { get; set; }


        [Display(Name = "Fecha Entrega")]
        public string FechaEntrega { get; set; }


        [Display(Name = "Fecha radicación")]
        public string FechaRadicacion { get; set; }


        [Display(Name = "Vigencia Inicial")]
        public string FechaVigenciaInicial { get; set; }


        [Display(Name = "Vigencia Final")]
        public string FechaVigenciaFinal { get; set; }


        [Display(Name = "Lugar Entrega")]
        public string LugarEntrega { get; set; }


        [Display(Name = "Observación")]
        public string Observacion { get; set; }


        [Display(Name = "Nota Legal")]
        public string NotaLegal { get; set; }


        [Display(Name = "Usuario Creador")]
        public string Usuario { get; set; }


        [Display(Name = "Fecha y Hora Creación")]
        public string FechaHoraCreacion { get; set; }


        [Display(Name = "Estado")]
        public string Estado { get; set; }

        public long EstadoId { get; set; }

    }

    /// <summary>
    /// Same read-only fields as the consult model, plus the cancellation note, which is the only
    /// validated input.
    /// </summary>
    public class CancelarPresupuestoOrdenCompraViewModel
    {
        public long OrdenCompraId { get; set; }

        [Display(Name = "Version Interna")]
        public int PresupuestoVersionInterna { get; set; }

        [Display(Name = "Version Externa")]
        public int PresupuestoVersionExterna { get; set; }

        [Display(Name = "Proveedor")]
        public string Proveedor { get; set; }


        [Display(Name = "Forma de Pago")]
        public string FormaPago { get; set; }


        [Display(Name = "Fecha Entrega")]
        public string FechaEntrega { get; set; }


        [Display(Name = "Fecha radicación")]
        public string FechaRadicacion { get; set; }


        [Display(Name = "Vigencia Inicial")]
        public string FechaVigenciaInicial { get; set; }


        [Display(Name = "Vigencia Final")]
        public string FechaVigenciaFinal { get; set; }


        [Display(Name = "Lugar Entrega")]
        public string LugarEntrega { get; set; }


        [Display(Name = "Observación")]
        public string Observacion { get; set; }


        [Display(Name = "Nota Legal")]
        public string NotaLegal { get; set; }


        [Display(Name = "Usuario Creador")]
        public string Usuario { get; set; }


        [Display(Name = "Fecha y Hora Creación")]
        public string FechaHoraCreacion { get; set; }

        [Display(Name = "Estado")]
        public string Estado { get; set; }

        public long EstadoId { get; set; }

        /// <summary>
        /// Required and at most 100 characters, so a longer note fails model validation.
        /// </summary>
        [Required]
        [StringLength(100)]
        [Display(Name = "Observaciones de la cancelación (*)")]
        public string ObservacionesCancelacion { get; set; }
    }

    /// <summary>
    /// Edit form. Supplier and payment method are plain text here, so this model cannot carry a
    /// change to them. The four dates are required and tagged with the dd/MM/yyyy pattern.
    /// LugarEntrega and Observacion are optional here, though both are required in the create
    /// model.
    /// </summary>
    public class EditarPresupuestoOrdenCompraViewModel
    {
        public long OrdenCompraId { get; set; }

        [Display(Name = "Version Interna")]
        public int PresupuestoVersionInterna { get; set; }

        [Display(Name = "Version Externa")]
        public int PresupuestoVersionExterna { get; set; }

        [Display(Name = "Proveedor")]
        public string Proveedor { get; set; }


        [Display(Name = "Forma de Pago")]
        public string FormaPago { get; set; }


        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha Entrega")]
        public string FechaEntrega { get; set; }


        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha radicación")]
        public string FechaRadicacion { get; set; }

        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Vigencia Inicial")]
        public string FechaVigenciaInicial { get; set; }

        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Vigencia Final")]
        public string FechaVigenciaFinal { get; set; }


        [Display(Name = "Lugar Entrega")]
        public string LugarEntrega { get; set; }


        [Display(Name = "Observación")]
        public string Observacion { get; set; }


        [Display(Name = "Nota Legal")]
        public string NotaLegal { get; set; }


        [Display(Name = "Usuario Creador")]
        public string Usuario { get; set; }


        [Display(Name = "Fecha y Hora Creación")]
        public string FechaHoraCreacion { get; set; }


        [Display(Name = "Estado")]
        public string Estado { get; set; }

        public long EstadoId { get; set; }
    }

    /// <summary>
    /// Carries only a production order id.
    /// </summary>
    public class CrearApartirOrdenProduccionViewModel
    {
        public long OrdenProduccionId { get; set; }
    }

    /// <summary>
    /// Purchase-order header whose creation and filing moments are split into separate date and
    /// time strings, plus two line lists.
    /// </summary>
    public class ListarOrdenCompraViewModel
    {
        /// <summary>
        /// Both lists start empty, so a view can loop over them even when there are no lines or
        /// associated entries.
        /// </summary>
        public ListarOrdenCompraViewModel()
        {
            ListaItem = new List<ListarOrdenCompraViewModel.Item>();
            ListaAsociado = new List<ListarOrdenCompraViewModel.Item>();
        }

        
        public long OrdenCompraId { get; set; }
        public string Proveedor { get; set; }
        public string FechaCreacion { get; set; }
        public string HoraCreacion { get; set; }
        public string UsuarioCreador { get; set; }
        public List<ListarOrdenCompraViewModel.Item> ListaItem { get; set; }
        public List<ListarOrdenCompraViewModel.Item> ListaAsociado { get; set; }
        public string TipoDocumento { get; set; }
        public long NumeroDocumento { get; set; }
        public string FechaRadicacion { get; set; }
        public string HoraRadicacion { get; set; }

        /// <summary>
        /// One line type shared by ListaItem and ListaAsociado. Dias and Cantidad are long here,
        /// while the item models use int, and no line total is stored.
        /// </summary>
        public class Item 
        {
            public string NombreItem { get; set; }
            public long Dias { get; set; }
            public long Cantidad { get; set; }
            public double ValorUnitario { get; set; }
        }

    }

    /// <summary>
    /// Same as ListarOrdenCompraViewModel plus CantidadItem. Its nested Item is a distinct type
    /// with the same properties, so instances of one cannot be put into the other's lists without
    /// copying.
    /// </summary>
    public class ListarOrdenCompraProveedorViewModel
    {
        /// <summary>
        /// As in the sibling model, both lists start empty so views can enumerate them straight
        /// away.
        /// </summary>
        public ListarOrdenCompraProveedorViewModel()
        {
            ListaItem = new List<ListarOrdenCompraProveedorViewModel.Item>();
            ListaAsociado = new List<ListarOrdenCompraProveedorViewModel.Item>();
        }


        public long OrdenCompraId { get; set; }
        public string Proveedor { get; set; }
        public string FechaCreacion { get; set; }
        public string HoraCreacion { get; set; }
        public string UsuarioCreador { get; set; }
        public List<ListarOrdenCompraProveedorViewModel.Item> ListaItem { get; set; }
        public List<ListarOrdenCompraProveedorViewModel.Item> ListaAsociado { get; set; }
        /// <summary>
        /// A stored count, not derived from ListaItem.Count, so whoever fills the model must keep
        /// the two in step.
        /// </summary>
        public long CantidadItem { get; set; }
        public string TipoDocumento { get; set; }
        public long NumeroDocumento { get; set; }
        public string FechaRadicacion { get; set; }
        public string HoraRadicacion { get; set; }

        /// <summary>
        /// Mirrors ListarOrdenCompraViewModel.Item property for property, including the long Dias
        /// and Cantidad.
        /// </summary>
        public class Item
        {
            public string NombreItem { get; set; }
            public long Dias { get; set; }
            public long Cantidad { get; set; }
            public double ValorUnitario { get; set; }
        }

    }
}
