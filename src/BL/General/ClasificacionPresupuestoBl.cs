/*
 * Catalog of ClasificacionPresupuesto rows; CatalogoBl supplies every operation, including the
 * duplicate-name message built from the description.
 */
using PPE.Utils;

namespace BL.General
{
    public class ClasificacionPresupuestoBl : CatalogoBl
    {
        public ClasificacionPresupuestoBl(SesionModel sesion = null) : base(sesion, "ClasificacionPresupuesto", "una clasificación de presupuesto") { }
    }
}
