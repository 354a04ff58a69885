using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoDocumentoLegalEmpresaBl : CatalogoBl
    {
        public TipoDocumentoLegalEmpresaBl(SesionModel sesion = null) : base(sesion, "TipoDocumentoLegalEmpresa", "un tipo de documento legal de empresa") { }
    }
}
