/*
 * Credit-type catalog: a plain CatalogoBl over TipoCredito with no parent table.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoCreditoBl : CatalogoBl
    {
        public TipoCreditoBl(SesionModel sesion = null) : base(sesion, "TipoCredito", "un tipo de crédito") { }
    }
}
