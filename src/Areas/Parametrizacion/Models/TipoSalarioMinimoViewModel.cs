/*
 * List row for a TipoSalarioMinimo; Valor is a double here, whereas the create and edit forms use
 * decimal.
 */
using System.Web;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class TipoSalarioMinimoViewModel
    {
        public long Id { get; set; }
        public int Ano { get; set; }
        public double Valor { get; set; }
        public string Estado { get; set; }
    }
}
