/*
 * Names the legalization whose approval chain is listed.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class AprobacionLegalizacionListarJerarquiaViewModel
    {
        public long LegalizacionId { get; set; }
    }
}
