/*
 * Client legal-document-type catalog: a plain CatalogoBl over TipoDocumentoLegalCliente with no
 * parent.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoDocumentoLegalClienteBl : CatalogoBl
    {
        public TipoDocumentoLegalClienteBl(SesionModel sesion = null) : base(sesion, "TipoDocumentoLegalCliente", "un tipo de documento legal de cliente") { }
    }
}
