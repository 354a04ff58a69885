/*
 * Models for budget item advances: the request form with its attachments, per-item figures used
 * when legalizing an advance, company tax and withholding rates, listing and detail views of
 * advances, per-item advance totals, and budget profitability. The request form holds the items to
 * legalize in Anticipos, one PresupuestoDetalleAnticipoViewModel per item, while the listing and
 * detail models repeat the same advance summary for table and detail screens.
 */
#region

using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using SelraVia.Helpers;

#endregion

namespace SelraVia.Areas.Produccion.Models
{
   
    
    public class PresupuestoItemAnticipoViewModel
    {
        /// <summary>
        /// Only the two option lists start empty; Adjuntos, ListaAdjuntos and Anticipos stay null
        /// until assigned.
        /// </summary>
        public PresupuestoItemAnticipoViewModel()
        {
            TipoAnticipo = new List<SelectListItem>();
            FormaPago = new List<SelectListItem>();
        }
        [Display(Name = "Item:")]
        public long Item { get; set; }

        /// <summary>
        /// The budget, version, status and company ids are plain longs, so an unset one is 0.
        /// </summary>
        public long PresupuestoId { get; set; }
        public long VersionPresupuestoId { get; set; }
        public long EstadoId { get; set; }
        public long EmpresaId { get; set; }
        public long Asociado { get; set; }

        /// <summary>
        /// Both dates are required but kept as plain text with no format attribute, so parsing is
        /// left to the code that reads them.
        /// </summary>
        [Required]
        [Display(Name = "Fecha anticipo: (*)")]
        public string FechaAnticipo { get; set; }

        [Required]
        [Display(Name = "Fecha de legalización de anticipo: (*)")]
        public string FechaLegalizacionAnticipo { get; set; }

        /// <summary>
        /// Each selected id pairs with the TipoAnticipo or FormaPago list that fills its dropdown.
        /// </summary>
        [Required]
        [Display(Name = "Tipo de anticipo: (*)")]
        public long TipoAnticipoId { get; set; }

        public List<SelectListItem> TipoAnticipo { get; set; }


        [Required]
        [Display(Name = "Forma de pago: (*)")]
        public long FormaPagoId { get; set; }

        public List<SelectListItem> FormaPago { get; set; }

        /// <summary>
        /// Razones must be non-empty and at most 500 characters.
        /// </summary>
        [Required]
        [MaxLength(500)]
        [Display(Name = "Razones por las que genera el anticipo: (*)")]
        public string Razones { get; set; }

        public List<FileP> Adjuntos { get; set; }
        public List<Adjunto> ListaAdjuntos { get; set; }

        #region Propiedades para la legalización
        public List<PresupuestoDetalleAnticipoViewModel> Anticipos { get; set; }

        #endregion

        #region Datos para guardar el anticipo
        /// <summary>
        /// A single string for the compressed attachments, held apart from the Adjuntos and
        /// ListaAdjuntos lists.
        /// </summary>
        public string AdjuntoComprimido { get; set; }

        #endregion
        /// <summary>
        /// Although it has the same members as CrearFacturaPagoProveedorViewModel.Adjunto, the two
        /// are distinct nested types, so moving attachments between them means copying each field.
        /// </summary>
        public class Adjunto
        {
            public string Nombre { get; set; }
            public string Ruta { get; set; }
            public string OriginalName { get; set; }
        }
    }

    
    /// <summary>
    /// Per-item advance figures: the totals, available amount and advance amounts are decimal,
    /// while PorcentajeAnticipo is a double, so using it in decimal arithmetic requires a cast.
    /// </summary>
    public class PresupuestoDetalleAnticipoViewModel
    {

        public long Id { get; set; }
        public long Orden { get; set; }
        public string Grupo { get; set; }
        public string Nombre { get; set; }
        public int Dias { get; set; }
        public int Cantidad { get; set; }
        public decimal ValorUnitario { get; set; }
        public decimal Total { get; set; }
        public decimal TotalSolicitado { get; set; }
        public decimal Disponible { get; set; }
        public decimal ValorAnticipo { get; set; }
        public decimal Impuestos { get; set; }
        public decimal TotalImpuestoAnticipo { get; set; }
        public decimal Exedente { get; set; }
        public double PorcentajeAnticipo { get; set; }
        /// <summary>
        /// Ids of the taxes applied to this item, held as int while ImpuestosEmpresaViewModel.Id is
        /// long.
        /// </summary>
        public int[] IdImpuetos { get; set; }

        [Display(Name = "Fecha de desembolso: ")]
        public string FechaDesembolso { get; set; }
    }

    /// <summary>
    /// Rate per tax id as a float; RetencionesEmpresaViewModel below keys its rates by a string id
    /// instead.
    /// </summary>
    public class ImpuestosEmpresaViewModel
    {
        public long Id { get; set; }
        public float Porcentaje { get; set; }
    }

    public class RetencionesEmpresaViewModel
    {
        public string Id { get; set; }
        public float Value { get; set; }
    }

    /// <summary>
    /// Summary of one advance for listing; NumerosLegalizacion is text rather than a number.
    /// </summary>
    public class ListarAnticipoViewModel
    {
        public long Id { get; set; }
        public string UsuarioRegistro { get; set; }
        public string RazonSolicitud { get; set; }
        public string FechaRegistro { get; set; }
        public string FechaAnticipo { get; set; }
        public string FechaLegalizacionAnticipo { get; set; }
        public string FormaPago { get; set; }
        public string Estado { get; set; }
        public decimal TotalAnticipo { get; set; }
        public string NumerosLegalizacion { get; set; }
        public string FechaDesembolso { get; set; }
        public decimal TotalLegalizado { get; set; }
        public decimal TotalDesembolsado { get; set; }
    }

    public class ConsultarDetalleAnticipoViewModel
    {
        public long Id { get; set; }

        [Display(Name = "Usuario registró: ")]
        public string UsuarioRegistro { get; set; }

        [Display(Name = "Razones por las que genera el anticipo: ")]
        public string RazonSolicitud { get; set; }

        [Display(Name = "Fecha de registro: ")]
        public string FechaRegistro { get; set; }

        [Display(Name = "Fecha anticipo: ")]
        public string FechaAnticipo { get; set; }

        [Display(Name = "Fecha de legalización de anticipo: ")]
        public string FechaLegalizacionAnticipo { get; set; }

        [Display(Name = "Forma de pago: ")]
        public string FormaPago { get; set; }

        [Display(Name = "Estado: ")]
        public string Estado { get; set; }

        /// <summary>
        /// Named FechaDesembolsoAnticipo here but FechaDesembolso in the listing model, so copying
        /// between the two must map this field by hand.
        /// </summary>
        [Display(Name = "Fecha de desembolso: ")]
        public string FechaDesembolsoAnticipo { get; set; }

        [Display(Name = "Total del anticipo: ")]
        public decimal TotalAnticipo { get; set; }

        [Display(Name = "Número de legalizaciones: ")]
        public string NumerosLegalizacion { get; set; }

        [Display(Name = "Total legalizado: ")]
        public decimal TotalLegalizado { get; set; }

        [Display(Name = "Total desembolsado: ")]
        public decimal TotalDesembolsado { get; set; }

        [Display(Name = "Adjunto: ")]
        public string Adjunto { get; set; }

    }

    public class ListarItemAnticiposDetalleViewModel
    {
        public long Anticipo { get; set; }
        public long Item { get; set; }
        public string Grupo { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public long Dias { get; set; }
        public long Cantidad { get; set; }
        public decimal ValorUnitario { get; set; }
        public decimal ValorItem { get; set; }
        public decimal ValorAnticipo { get; set; }
        public decimal ValorImpuestos { get; set; }
        public decimal ValorTotal { get; set; }
        public string FechaDesembolso { get; set; }
        public string Estado { get; set; }
    }

    /// <summary>
    /// Per-item running figures for advances, keyed by PresupuestoItemId.
    /// </summary>
    public class ListarValoresAnticiposViewModel
    {
        public long PresupuestoItemId { get; set; }
        public decimal TotalItem { get; set; }
        public decimal ValorTotalBruto { get; set; }
        public decimal ValorImpuestos { get; set; }
        public decimal AcumuladoAnticipo { get; set; }
        public decimal TotalImpuestoAnticipo { get; set; }
        public string FechaDesembolso { get; set; }
    }

    /// <summary>
    /// Profitability figures for one budget version; versions are int here but long in the approval
    /// models, so passing one into the other needs a cast.
    /// </summary>
    public class PresupuestoRentabilidadViewModel
    {
        public long Id { get; set; }
        
        /// <summary>
        /// Presupuesto versión interna
        /// </summary>
        public int PresupuestoVersionInterna { get; set; }

        /// <summary>
        /// Presupuesto versión externa
        /// </summary>
        public int PresupuestoVersionExterna { get; set; }

        public string EstadoPresupuesto { get; set; }

        /// <summary>
        /// Total del costo interno del producto
        /// </summary>
        public decimal TotalCostoInterno { get; set; }

        /// <summary>
        /// Total del costo externo del producto
        /// </summary>
        public decimal TotalCostoExterno { get; set; }

        /// <summary>
        /// Porcentaje de la rentabilidad bruta del producto
        /// </summary>
        public decimal RentabilidadBruta { get; set; }

        /// <summary>
        /// Porcentaje de la rentabilidad neta del producto
        /// </summary>
        public decimal RentabilidadNeta { get; set; }
    }
}
