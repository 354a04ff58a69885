/*
 * Names the budget whose quotation approval chain is listed.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class AprobacionCotizacionListarJerarquiaViewModel
    {
        public long PresupuestoId { get; set; }
    }
}
