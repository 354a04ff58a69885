/*
 * Catalog of RH rows; every operation is inherited from CatalogoBl, with no parent table.
 */
using PPE.Utils;

namespace BL.General
{
    public class RHBl : CatalogoBl
    {
        public RHBl(SesionModel sesion = null) : base(sesion, "RH", "un RH") { }
    }
}
