/*
 * Service provider catalog on CatalogoBl, with no parent. It adds a lookup by text id.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class ProveedorServicioBl : CatalogoBl
    {
        public ProveedorServicioBl(SesionModel sesion = null) : base(sesion, "ProveedorServicio", "un proveedor de servicio") { }

        /// <summary>
        /// Non-numeric text returns the "does not exist" message without querying. Numeric text
        /// goes to the long overload.
        /// </summary>
        public Transaction Consultar<T>(string id) =>
            long.TryParse(id, out var numero) ? Consultar<T>(numero) : new Transaction { Message = "El registro no existe." };
    }
}
