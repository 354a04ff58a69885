/*
 * Reads and updates the providers linked to a company through EmpresaProveedor.
 * ConsultarEmpresaProveedores pages the links, then runs one extra query per row to attach that
 * provider's service names. ConsultarEmpresaProveedorPorId loads one provider as seen from a
 * company, then attaches every company that provider is linked to. Both return the first failing
 * Transaction they meet, so the caller gets either the full result or that error.
 */
using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>
    /// Proveedores de cada empresa (la asociación de Proveedor con su día de pago).
    /// </summary>
    public class EmpresaProveedorBl : BaseBl
    {
        public EmpresaProveedorBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Los proveedores de la empresa, cada uno con sus servicios.</summary>
        public Transaction ConsultarEmpresaProveedores<T, TServicio>(long id, RequestDT request)
        {
            // Tipo joins the provider's service names with ', ' in alphabetical order, so two
            // services give 'A, B'; a provider with no services gets NULL, because string_agg over
            // no rows returns NULL.
            var transaccion = Paginar<T>(request, @"SELECT ep.Id, p.NombreComercial AS Nombre, p.Direccion, p.Telefono, p.Correo AS Email,
                (SELECT string_agg(s.Nombre, ', ' ORDER BY s.Nombre) FROM ProveedorServicioAsociacion a JOIN ProveedorServicio s ON s.Id = a.ProveedorServicioId
                 WHERE a.ProveedorId = p.Id) AS Tipo, p.Nit, ep.Estado, ep.ProveedorId
                FROM EmpresaProveedor ep JOIN Proveedor p ON p.Id = ep.ProveedorId WHERE ep.EmpresaId = @id", new { id });
            if (transaccion.State == TransactionState.Error)
                return transaccion;
            // Each row of T must expose ProveedorId and a settable Servicios, and this loop issues
            // one query per row on top of the paging query.
            foreach (var fila in transaccion.Result)
            {
                var servicios = ConsultarLista<TServicio>(@"SELECT s.Nombre FROM ProveedorServicioAsociacion a JOIN ProveedorServicio s ON s.Id = a.ProveedorServicioId
                    WHERE a.ProveedorId = @ProveedorId ORDER BY s.Nombre", new { fila.ProveedorId });
                // One failing service query abandons the whole listing and returns that error
                // instead.
                if (servicios.State == TransactionState.Error)
                    return servicios;
                fila.Servicios = servicios.Result;
            }
            return transaccion;
        }

        /// <summary>
        /// Changes only the link's Estado; the provider row keeps its own Estado, which
        /// ListarOpciones checks separately.
        /// </summary>
        public Transaction CambiarEstadoEmpresaProveedorPorId(long id, bool estado) =>
            Guardar("UPDATE EmpresaProveedor SET Estado = @estado WHERE Id = @id", new { id, estado }, "Estado del proveedor en la empresa cambiado correctamente.");

        /// <summary>El proveedor visto desde una empresa: sus datos, su día de pago en ella y todas sus empresas.</summary>
        public Transaction ConsultarEmpresaProveedorPorId<T>(long empresaId, long proveedorId, bool editar)
        {
            // Pais, Departamento and Ciudad are inner joins, so no row comes back for a provider
            // missing any of them or not linked to this company.
            var transaccion = ConsultarUno<T>(@"SELECT p.Id, ep.EmpresaId, p.NombreComercial, p.NombreLegal, p.Nit, p.Direccion, p.Telefono, p.Correo,
                pa.Nombre AS Pais, d.Nombre AS Departamento, ci.Nombre AS Ciudad, ep.DiaPago
                FROM EmpresaProveedor ep JOIN Proveedor p ON p.Id = ep.ProveedorId JOIN Pais pa ON pa.Id = p.ParPaisId
                JOIN Departamento d ON d.Id = p.ParDepartamentoId JOIN Ciudad ci ON ci.Id = p.ParCiudadId
                WHERE ep.EmpresaId = @empresaId AND ep.ProveedorId = @proveedorId", new { empresaId, proveedorId });
            if (transaccion.State == TransactionState.Error)
                return transaccion;
            // Lists every company linked to the provider, active or not, ordered by company name,
            // without filtering on empresaId.
            var empresas = ConsultarLista<SelraVia.Areas.Gestion.Models.ListarEmpresasProveedorViewModel>(@"SELECT ep.Id, ep.EmpresaId, e.NombreComercial AS NombreEmpresa,
                ep.DiaPago, ep.Estado FROM EmpresaProveedor ep JOIN Empresa e ON e.Id = ep.EmpresaId WHERE ep.ProveedorId = @proveedorId ORDER BY e.NombreComercial", new { proveedorId });
            if (empresas.State == TransactionState.Error)
                return empresas;
            // T must expose a settable Empresas property to receive this list.
            transaccion.Result.Empresas = empresas.Result;
            return transaccion;
        }

        /// <summary>Proveedores activos asociados (y activos) en la empresa.</summary>
        public Transaction ListarOpciones<T>(long empresaId) =>
            ConsultarLista<T>(@"SELECT CAST(p.Id AS text) AS Value, p.NombreComercial AS Text FROM EmpresaProveedor ep JOIN Proveedor p ON p.Id = ep.ProveedorId
                WHERE ep.EmpresaId = @empresaId AND ep.Estado AND p.Estado ORDER BY p.NombreComercial", new { empresaId });
    }
}
