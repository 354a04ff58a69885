/*
 * List row for SalarioIntegral entries; Periodo and Anio stay strings and Estado is text rather
 * than the form's bool.
 */
using System.Web;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class SalarioIntegralViewModel
    {
        public long Id { get; set; }
        public string Anio { get; set; }
        public string Periodo { get; set; }
        public double Valor { get; set; }
        public string Estado { get; set; }
    }
}
