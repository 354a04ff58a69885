/*
 * Query input that names one business plan by cost center, client and year, with Anio held as an
 * int.
 */
using System.Web;

namespace SelraVia.Areas.Gestion.Models
{
    public class EmpresaClientePlanNegocioRequest
    {
        public long CentroCostoId { get; set; }
        public long ClienteId { get; set; }
        public int Anio { get; set; }
    }
}
