/*
 * Holds the cost and profit totals of one activity as double values, each with a Display label
 * that MVC's label and display helpers show in place of the property name. The class only stores
 * these values: every total is supplied from outside and none is computed here. Because they are
 * doubles, the amounts are binary floating point rather than exact decimals.
 */
using System.ComponentModel.DataAnnotations;
namespace SelraVia.Areas.Produccion.Models
{
    public class ConsultarResumenActividadViewModel
    {
        public long Id { get; set; }

        [Display(Name = "Total Costo Interno")]
        public double TotalCostoInterno { get; set; }

        /// <summary>
        /// The label reads as a client cost without VAT, while the property is named
        /// TotalSubtotalExterno; views built with the display helpers show the label text.
        /// </summary>
        [Display(Name = "Total Costo Cliente Sin Iva")]
        public double TotalSubtotalExterno { get; set; }

        [Display(Name = "Valor Comisionable")]
        public double ValorComisionable { get; set; }

        [Display(Name = "Valor No Comisionable")]
        public double ValorNoComisionable { get; set; }

        [Display(Name = "Reintegros")]
        public double Reintegros { get; set; }

        [Display(Name = "Excedentes Asociados")]
        public double ExcedentesAsociados { get; set; }

        [Display(Name = "Total Costos de Ejecucion")]
        public double TotalCostosEjecucion { get; set; }

        [Display(Name = "Gastos Adicionales")]
        public double GastosAdicionales { get; set; }

        [Display(Name = "Imprevistos")]
        public double Imprevistos { get; set; }

        [Display(Name = "Gastos Administrativos")]
        public double GastosAdministrativos { get; set; }

        /// <summary>
        /// The label keeps its leading and trailing spaces exactly as written.
        /// </summary>
        [Display(Name = " Comision Agencia ")]
        public double ComisionAgencia { get; set; }

        [Display(Name = "Factoring")]
        public double Factoring { get; set; }

        [Display(Name = "Total Actividad")]
        public double TotalActividad { get; set; }

        [Display(Name = "Total Comisiones Por Descuento")]
        public double TotalComisionesPorDescuento { get; set; }

        [Display(Name = "Utilidad Comercial")]
        public double UtilidadComercial { get; set; }

        [Display(Name = "Volumen")]
        public double Volumen { get; set; }

        [Display(Name = "Utilidad Marginal")]
        public double UtilidadMarginal { get; set; }

        [Display(Name = "Intereses Bancarios")]
        public double InteresesBancarios { get; set; }
    }
}
