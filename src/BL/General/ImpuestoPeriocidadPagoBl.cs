/*
 * Catalog of ImpuestoPeriocidadPago rows; every operation is inherited from CatalogoBl, with no
 * parent table.
 */
using PPE.Utils;

namespace BL.General
{
    public class ImpuestoPeriocidadPagoBl : CatalogoBl
    {
        public ImpuestoPeriocidadPagoBl(SesionModel sesion = null) : base(sesion, "ImpuestoPeriocidadPago", "una periodicidad de pago") { }
    }
}
