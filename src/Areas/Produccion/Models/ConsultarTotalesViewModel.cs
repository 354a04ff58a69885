namespace SelraVia.Areas.Produccion.Models
{
    /// <summary>
    /// Budget totals as pairs of internal and external subtotal and cost doubles, plus gross
    /// profitability stored as a float.
    /// </summary>
    public class ConsultarTotalesViewModel
    {
        public double TotalSubtotalInterno { get; set; }
        public double TotalCostoInterno { get; set; }
        public double TotalSubtotalExterno { get; set;}
        public double TotalCostoExterno { get; set;}
        public float PorcentajeRentabilidadBruta { get; set; }
    }
}
