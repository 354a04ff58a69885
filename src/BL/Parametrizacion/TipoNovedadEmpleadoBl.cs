/*
 * Employee-novelty-type catalog: a plain CatalogoBl over TipoNovedadEmpleado with no parent.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoNovedadEmpleadoBl : CatalogoBl
    {
        public TipoNovedadEmpleadoBl(SesionModel sesion = null) : base(sesion, "TipoNovedadEmpleado", "un tipo de novedad de empleado") { }
    }
}
