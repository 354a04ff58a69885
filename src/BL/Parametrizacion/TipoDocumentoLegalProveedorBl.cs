/*
 * Supplier legal-document-type catalog: a plain CatalogoBl over TipoDocumentoLegalProveedor with
 * no parent.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoDocumentoLegalProveedorBl : CatalogoBl
    {
        public TipoDocumentoLegalProveedorBl(SesionModel sesion = null) : base(sesion, "TipoDocumentoLegalProveedor", "un tipo de documento legal de proveedor") { }
    }
}
