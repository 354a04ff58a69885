/*
 * Two summary shapes, one for activity totals and one for taxes and financial costs, both using
 * decimal so amounts keep exact base-10 values, unlike the double fields of the activity summary
 * view model. Neither class computes anything, so totals such as UtilidadFinal are stored exactly
 * as given.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class ListarResumenActividadViewModel
    {
        public decimal TotalLegalizado { get; set; }
        public decimal TotalValoresComisionables { get; set; }
        public decimal TotalValoresNoComisionables { get; set; }
        public decimal TotalExcedenteAsociados { get; set; }
        public decimal TotalCostosEjecucion { get; set; }
        public decimal TotalComisionPresupuesto { get; set; }
        public decimal TotalActividad { get; set; }
        public decimal RentabilidadBrutaPresupuesto { get; set; }
        public decimal UtilidadComercial { get; set; }
        public decimal Volumen { get; set; }
    }

    public class ListarResumenImpuestosViewModel
    {
        public decimal TotalValorSinImpuestos { get; set; }
        public decimal TotalImpuestos { get; set; }
        public decimal Factoring { get; set; }
        public decimal AnticiposInteresesBancarios { get; set; }
        public decimal TotalCostosFinancierosMasImpuestos { get; set; }
        public decimal UtilidadFinal { get; set; }
    }
}
