/*
 * Advance-type catalog: a plain CatalogoBl over TipoAnticipo with no parent table.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoAnticipoBl : CatalogoBl
    {
        public TipoAnticipoBl(SesionModel sesion = null) : base(sesion, "TipoAnticipo", "un tipo de anticipo") { }
    }
}
