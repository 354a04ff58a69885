/*
 * Catalog of Parentesco rows; every operation is inherited from CatalogoBl, with no parent table.
 */
using PPE.Utils;

namespace BL.General
{
    public class ParentescoBl : CatalogoBl
    {
        public ParentescoBl(SesionModel sesion = null) : base(sesion, "Parentesco", "un parentesco") { }
    }
}
