/*
 * Payment-type catalog: a plain CatalogoBl over TipoPago with no parent table.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoPagoBl : CatalogoBl
    {
        public TipoPagoBl(SesionModel sesion = null) : base(sesion, "TipoPago", "un tipo de pago") { }
    }
}
