/*
 * Catalog of ModalidadPago rows; every operation is inherited from CatalogoBl, with no parent
 * table.
 */
using PPE.Utils;

namespace BL.General
{
    public class ModalidadPagoBl : CatalogoBl
    {
        public ModalidadPagoBl(SesionModel sesion = null) : base(sesion, "ModalidadPago", "una modalidad de pago") { }
    }
}
