/*
 * Employee legal-document-type catalog: a plain CatalogoBl over TipoDocumentoLegalEmpleado with no
 * parent.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoDocumentoLegalEmpleadoBl : CatalogoBl
    {
        public TipoDocumentoLegalEmpleadoBl(SesionModel sesion = null) : base(sesion, "TipoDocumentoLegalEmpleado", "un tipo de documento legal de empleado") { }
    }
}
