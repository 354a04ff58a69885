/*
 * Holds one row of contract figures, each kept as a string so that any cell text can be stored
 * without numeric conversion.
 */
using PPE.Utils;
using System.Web;

namespace SelraVia.Models
{
    public class ExcelViewModel
    {
        public string Documento { get; set; }

        public string SalarioBase { get; set; }

        public string BeneficioNoPrestacional { get; set; }

        public string BonoAlimentacion { get; set; }

        public string Otros { get; set; }

        public string Liquidacion { get; set; }

        public string Indemnizacion { get; set; }

        public string DiasVacaiones { get; set; }
    }
}
