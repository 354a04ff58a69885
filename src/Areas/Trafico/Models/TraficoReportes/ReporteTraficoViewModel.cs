/*
 * Request and response shapes for the traffic report charts and tables. The pie filters nest step
 * by step: the business-unit pie takes a date range and a company, the state pie adds one business
 * unit, the client pie adds a state, the executive pie adds a client, and the product pie adds an
 * executive. Each level except the product one also carries a list of ids at its own level.
 * UsuarioId is nullable throughout, so a request without a user binds to null.
 */
using System.Collections.Generic;
using System.Web.Mvc;
namespace SelraVia.Areas.Trafico.Models
{
    public class ReporteTraficoViewModel
    {

        public ReporteTraficoViewModel()
        {
            ListaEmpresas = new List<SelectListItem>();
        }

        public IEnumerable<SelectListItem> ListaEmpresas { get; set; }
    }

    public class GraficaPieEmpresaViewModel
    {
        /// <summary>
        /// The lowercase names y and indexLabel are serialised as written, so any chart script that
        /// reads these keys depends on this exact casing.
        /// </summary>
        public string y { get; set; }
        public string indexLabel { get; set; }
        public long Id { get; set; }
    }

    public class TablaEmpresaViewModel
    {
        public string Empresa { get; set; }

        /// <summary>
        /// Cant is a long count for the company named in the same row.
        /// </summary>
        public long Cant { get; set; }
    }

    // Filtro por unidad de negocio

    public class UnidadNegocioIdViewModel
    {
        public long? UsuarioId { get; set; }
        public long UnidadNegocio { get; set; }
    }

    public class UnidadNegocioPieViewModel
    {

        /// <summary>
        /// Dates travel as plain strings, so binding does no date parsing or format check; that
        /// happens wherever these models are consumed.
        /// </summary>
        public string FechaInicial { get; set; }
        public string FechaFinal { get; set; }
        public long EmpresasId { get; set; }
        public List<long> ListaUnidadesNegocioId { get; set; }
        public long? UsuarioId { get; set; }
    }

    public class EstadoUnidadNegocioPieViewModel
    {

        public string FechaInicial { get; set; }
        public string FechaFinal { get; set; }
        public long EmpresasId { get; set; }
        public long UnidadNegocioId { get; set; }
        public long? UsuarioId { get; set; }
        /// <summary>
        /// listaEstados starts lowercase, unlike its sibling lists. MVC model binding matches names
        /// without regard to case, but serialised output keeps the lowercase.
        /// </summary>
        public List<long> listaEstados { get; set; }

    }

    public class ClienteViewModel
    {
        public long ClienteId { get; set; }
    }

    public class EjecutivosViewModel
    {
        public long EjecutivoId { get; set; }
    }


    // modelo de la grafica de pie de clientes

    public class ClientePieViewModel
    {
        public string FechaInicial { get; set; }
        public string FechaFinal { get; set; }
        public long EmpresasId { get; set; }
        public long UnidadNegocioId { get; set; }
        public long? UsuarioId { get; set; }
        /// <summary>
        /// EstadoUnidad holds the single state chosen at the previous level, while ListaClientes
        /// holds the client ids for this level.
        /// </summary>
        public long EstadoUnidad { get; set; }
        public List<long> ListaClientes { get; set; }
    }

    public class EjecutivoPieViewModel
    {
        public string FechaInicial { get; set; }
        public string FechaFinal { get; set; }
        public long EmpresasId { get; set; }
        public long UnidadNegocioId { get; set; }
        public long? UsuarioId { get; set; }
        public long EstadoUnidad { get; set; }
        public long ClienteId { get; set; }
        public List<long> ListaEjecutivos { get; set; }
    }

    // modelo de la grafica de pie de productos

    public class ProductoPieViewModel
    {

        public string FechaInicial { get; set; }
        public string FechaFinal { get; set; }
        public long EmpresasId { get; set; }
        public long UnidadNegocioId { get; set; }
        public long? UsuarioId { get; set; }
        public long EstadoUnidad { get; set; }
        public long ClienteId { get; set; }
        /// <summary>
        /// No id list is carried here; the chain ends with the single executive that was chosen.
        /// </summary>
        public long EjecutivoId { get; set; }
    }

}
