/*
 * Figures for a newly created budget version: its internal and external numbers and consecutives,
 * totals, gross profitability and the commissionable and non-commissionable split, all as doubles.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class CrearVersionViewModel
    {
        public long VersionInterna { get; set; }
        public long VersionExterna { get; set; }
        public string ConsecutivoInterno { get; set; }
        public string ConsecutivoExterno { get; set; }
        public double TotalSubtotalInterno { get; set; }
        public double TotalCostoInterno { get; set; }
        public double TotalSubtotalExterno { get; set; }
        public double TotalCostoExterno { get; set; }
        /// <summary>
        /// Stored as a double here, while ConsultarTotalesViewModel holds the same figure as a
        /// float.
        /// </summary>
        public double PorcentajeRentabilidadBruta { get; set; }
        public double ValorComisionable { get; set; }
        public double ValorNoComisionable { get; set; }
    }
}
