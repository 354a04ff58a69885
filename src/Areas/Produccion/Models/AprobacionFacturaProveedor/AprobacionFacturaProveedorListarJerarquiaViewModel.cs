/*
 * Names the invoice whose approval chain is listed.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class AprobacionFacturaProveedorListarJerarquiaViewModel
    {
        public long FacturaId { get; set; }
    }
}
