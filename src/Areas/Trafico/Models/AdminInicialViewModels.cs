using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;
using SelraVia.Helpers;

namespace SelraVia.Areas.Trafico.Models
{
    /// <summary>
    /// viewModel de OtsCreadadPieViewModel
    /// </summary>
    public class OtsCreadadPieViewModel
    {
        /// <summary>
        /// y cantidad
        /// </summary>
        public int y { get; set; }

        /// <summary>
        /// indexLabel
        /// </summary>
        public string indexLabel { get; set; }
    }

    /// <summary>
    /// OtsCreadadTablaViewModel
    /// </summary>
    public class OtsCreadadTablaViewModel
    {
        /// <summary>
        /// Cantidad
        /// </summary>
        public int Cant { get; set; }

        /// <summary>
        /// Estado
        /// </summary>
        public string Estado { get; set; }

    }

    /// <summary>
    /// ClienteTablaViewModel
    /// </summary>
    public class ClienteTablaViewModel
    {
        /// <summary>
        /// ClienteId
        /// </summary>
        public long ClienteId { get; set; }
        /// <summary>
        /// Cliente
        /// </summary>
        public string Cliente { get; set; }

        /// <summary>
        /// Activas
        /// </summary>
        public long Activas { get; set; }

        /// <summary>
        /// Cerradas
        /// </summary>
        public long Cerradas { get; set; }

    }

    /// <summary>
    /// ProductosTablaViewModel
    /// </summary>
    public class ProductosTablaViewModel
    {
        /// <summary>
        /// Cantidad
        /// </summary>
        public long Cantidad { get; set; }

        /// <summary>
        /// Producto
        /// </summary>
        public string Producto { get; set; }

        /// <summary>
        /// ClienteId
        /// </summary>
        public long ClienteId { get; set; }

        /// <summary>
        /// Tarea
        /// </summary>
        public long Tarea { get; set; }
    }

    /// <summary>
    /// ConsolidadoViewModel
    /// </summary>
    public class ConsolidadoViewModel
    {
        /// <summary>
        /// Nombre
        /// </summary>
        public string Nombre { get; set; }

        /// <summary>
        /// Cargo
        /// </summary>
        public string Cargo { get; set; }
    }

    /// <summary>
    /// ProductosViewModel
    /// </summary>
    public class ProductosViewModel
    {
        /// <summary>
        /// Id
        /// </summary>
        public long Id { get; set; }
    }

    /// <summary>
    /// Carries only a client id.
    /// </summary>
    public class DetalleTareasViewModel
    {
        /// <summary>
        /// Being a non-nullable long, a request that omits this field binds as 0, not null. Callers
        /// therefore see 0 when no client was sent.
        /// </summary>
        public long ClienteId { get; set; }
    }

    /// <summary>
    /// OtPorClienteTablaViewModel
    /// </summary>
    public class OtPorClienteTablaViewModel
    {
        /// <summary>
        /// Codigo
        /// </summary>
        public string Codigo { get; set; }

        /// <summary>
        /// Referencia
        /// </summary>
        public string Referencia { get; set; }

        /// <summary>
        /// Numero
        /// </summary>
        public string Numero { get; set; }

        /// <summary>
        /// TareaId
        /// </summary>
        public long TareaId { get; set; }
    }

    /// <summary>
    /// SumatoriaProductosViewModel
    /// </summary>
    public class SumatoriaProductosViewModel
    {
        /// <summary>
        /// FechaInicial
        /// </summary>
        public string FechaInicial { get; set; }

        /// <summary>
        /// FechaFinal
        /// </summary>
        public string FechaFinal { get; set; }
    }

    /// <summary>
    /// PresupuestosTablaViewModel
    /// </summary>
    public class PresupuestosTablaViewModel
    {

        /// <summary>
        /// Estado
        /// </summary>
        public string Estado { get; set; }

        /// <summary>
        /// Cantidad
        /// </summary>
        public long Cantidad { get; set; }

        /// <summary>
        /// Valor
        /// </summary>
        public long Valor { get; set; }
    }

    /// <summary>
    /// EstadoPresupuestoViewModel
    /// </summary>
    public class EstadoPresupuestoViewModel
    {
        /// <summary>
        /// EstadoPresupuestoViewModel
        /// </summary>
        public EstadoPresupuestoViewModel()
        {
            // Starts as an empty list rather than null, so a view can enumerate it before the
            // controller assigns the company options. Building a drop-down from it would otherwise
            // meet a null reference.
            ListaEmpresas = new List<SelectListItem>();
        }

        /// <summary>
        /// ListaEmpresas
        /// </summary>
        public IEnumerable<SelectListItem> ListaEmpresas { get; set; }
    }

    /// <summary>
    /// One row of the per-company budget table. Cantidad and Total are long, unlike the int Cant in
    /// OtsCreadadTablaViewModel, so aggregated sums above the int range fit without overflow.
    /// </summary>
    public class TablaEmpresaPresupuestoViewModel
    {
        /// <summary>
        /// Empresa
        /// </summary>
        public string Empresa { get; set; }

        /// <summary>
        /// Cantidad
        /// </summary>
        public long Cantidad { get; set; }

        /// <summary>
        /// Total asigandos
        /// </summary>
        public long Total { get; set; }
    }
}
