/*
 * Holds the view models for the report screens. UnoAUnoViewModel carries the selected ids and the
 * option lists for the financial report filters, and its constructor creates every list empty so a
 * view can enumerate them even if nothing fills them. IndicadoresTraficoViewModel keeps its date
 * range as text marked with the dd/MM/yyyy Fecha attribute, plus a company list.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using System.Web.UI.WebControls;
using SelraVia.Helpers;

namespace SelraVia.Areas.Reportes.Models
{
    public class UnoAUnoViewModel
    {
        public UnoAUnoViewModel()
        {
            ListaEmpresas = new List<SelectListItem>();
            // The financial controller actions never fill this list, so it stays empty there.
            ListaOrdenTrabajo = new List<SelectListItem>();
            ListaEstadoOrdenTrabajo = new List<SelectListItem>();
            ListaAnios = new List<SelectListItem>();
        }
       /// <summary>
       /// AnioId and OrdenTrabajoEstadoId are non-nullable and start at 0, while the other ids
       /// start as null.
       /// </summary>
       [Display(Name = "Año")]
       public long AnioId { get; set; }

       public List<SelectListItem> ListaAnios { get; set; }

        [Display(Name = "Empresa: (*)")]
        public long? EmpresaId { get; set; }
        public List<SelectListItem> ListaEmpresas { get; set; }

        [Display(Name = "Cliente (*)")]
        public long? ClienteId { get; set; }
        [Display(Name = "Producto (*)")]
        public long? ProductoId { get; set; }
        [Display(Name = "Estado orden trabajo (*)")]
        public long OrdenTrabajoEstadoId { get; set; }
        public List<SelectListItem> ListaEstadoOrdenTrabajo { get; set; }

        [Display(Name = "Orden trabajo (*)")]
        public long? OrdenTrabajoId { get; set; }
        public List<SelectListItem> ListaOrdenTrabajo { get; set; }
    }

    public class IndicadoresTraficoViewModel
    {
        public IndicadoresTraficoViewModel()
        {
            Empresas = new List<SelectListItem>();
        }

        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha Inicial(*)")]
        public string FechaInicial { get; set; }

        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha Final(*)")]
        public string FechaFinal { get; set; }
        public List<SelectListItem> Empresas { get; set; }
    }

    public class ApiTraficoBLViewModel
    {
        public ApiTraficoBLViewModel()
        {

        }
    }

}
