/*
 * Quantity-range-type catalog: a plain CatalogoBl over TipoRangoCantidad with no parent table.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoRangoCantidadBl : CatalogoBl
    {
        public TipoRangoCantidadBl(SesionModel sesion = null) : base(sesion, "TipoRangoCantidad", "un tipo de rango de cantidad") { }
    }
}
