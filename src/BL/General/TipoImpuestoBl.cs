/*
 * Catalog of TipoImpuesto rows; every operation is inherited from CatalogoBl, with no parent
 * table.
 */
using PPE.Utils;

namespace BL.General
{
    public class TipoImpuestoBl : CatalogoBl
    {
        public TipoImpuestoBl(SesionModel sesion = null) : base(sesion, "TipoImpuesto", "un tipo de impuesto") { }
    }
}
