/*
 * Carries the budget id for turning a quotation into a budget; the other class is empty.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class PresupuestoCotizacionViewModel
    {
        public PresupuestoCotizacionViewModel() { }
    }

    public class PresupuestoCotizacionConvertirEnPresupuestoViewModel
    {
        public long PresupuestoId { get; set; }
    }
}
