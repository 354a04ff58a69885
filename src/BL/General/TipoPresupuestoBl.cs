/*
 * Catalog of TipoPresupuesto rows; every operation is inherited from CatalogoBl, with no parent
 * table.
 */
using PPE.Utils;

namespace BL.General
{
    public class TipoPresupuestoBl : CatalogoBl
    {
        public TipoPresupuestoBl(SesionModel sesion = null) : base(sesion, "TipoPresupuesto", "un tipo de presupuesto") { }
    }
}
