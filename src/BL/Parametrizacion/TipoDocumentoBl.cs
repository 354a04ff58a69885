/*
 * Document-type catalog: a plain CatalogoBl over TipoDocumento with no parent table.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoDocumentoBl : CatalogoBl
    {
        public TipoDocumentoBl(SesionModel sesion = null) : base(sesion, "TipoDocumento", "un tipo de documento") { }
    }
}
