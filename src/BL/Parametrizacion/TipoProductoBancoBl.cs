using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoProductoBancoBl : CatalogoBl
    {
        public TipoProductoBancoBl(SesionModel sesion = null) : base(sesion, "TipoProductoBanco", "un tipo de producto bancario") { }
    }
}
