/*
 * Catalog of Sexo rows; every operation is inherited from CatalogoBl, with no parent table.
 */
using PPE.Utils;

namespace BL.General
{
    public class SexoBl : CatalogoBl
    {
        public SexoBl(SesionModel sesion = null) : base(sesion, "Sexo", "un sexo") { }
    }
}
