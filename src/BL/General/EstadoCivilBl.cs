/*
 * Catalog of EstadoCivil rows; every operation is inherited from CatalogoBl, with no parent table.
 */
using PPE.Utils;

namespace BL.General
{
    public class EstadoCivilBl : CatalogoBl
    {
        public EstadoCivilBl(SesionModel sesion = null) : base(sesion, "EstadoCivil", "un estado civil") { }
    }
}
