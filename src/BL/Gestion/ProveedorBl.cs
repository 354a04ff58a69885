/*
 * Manages suppliers, their links to companies with a payment day, and the services they offer.
 * CrearProveedor inserts the supplier and its company links in one transaction. The other writes
 * go through Guardar with a success message and, for some, a duplicate message.
 * ConsultarProveedorPorId combines two reads into one result: the supplier, and its company links
 * from SqlAsociaciones. The link and service lists return the association Ids that the state,
 * payment-day and removal methods take.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Linq;

namespace BL.Gestion
{
    /// <summary>
    /// Proveedores: datos, empresas a las que se asocian (día de pago) y servicios que prestan.
    /// </summary>
    public class ProveedorBl : BaseBl
    {
        private const string Duplicado = "Ya existe un proveedor con ese documento.";
        private const string DuplicadoEmpresa = "El proveedor ya está asociado a esa empresa.";

        public ProveedorBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// TipoProveedor joins the names of the supplier's services, sorted and comma separated,
        /// such as 'A, B'; a supplier with no services gets NULL from string_agg.
        /// </summary>
        public Transaction ConsultarProveedores<T>(RequestDT request) =>
            Paginar<T>(request, @"SELECT p.Id, p.NombreComercial, p.Nit, p.Direccion, p.Telefono, p.Correo,
                (SELECT string_agg(s.Nombre, ', ' ORDER BY s.Nombre) FROM ProveedorServicioAsociacion a JOIN ProveedorServicio s ON s.Id = a.ProveedorServicioId
                 WHERE a.ProveedorId = p.Id) AS TipoProveedor, p.Estado FROM Proveedor p");

        public Transaction CrearProveedor(CrearProveedorViewModel model) =>
            Ejecutar(c =>
            {
                // The supplier and its company links commit together, so a failing link insert
                // leaves no supplier row behind.
                using (var t = c.BeginTransaction())
                {
                    var id = c.ExecuteScalar<long>(@"INSERT INTO Proveedor (NombreComercial, NombreLegal, Nit, ParPaisId, ParDepartamentoId, ParCiudadId,
                        Direccion, Telefono, Correo, FechaConstitucion, CorreoGerente) VALUES (@NombreComercial, @NombreLegal, @Nit, @ParPaisId,
                        @ParDepartamentoId, @ParCiudadId, @Direccion, @Telefono, @Correo, @FechaConstitucion, @CorreoGerente) RETURNING Id", model, t);
                    // A null Empresas list inserts no links; each link uses the new supplier Id
                    // returned by the INSERT above.
                    foreach (var empresa in model.Empresas ?? Enumerable.Empty<AsociarEmpresaProveedorViewModel>())
                        c.Execute("INSERT INTO EmpresaProveedor (EmpresaId, ProveedorId, DiaPago) VALUES (@EmpresaId, @id, @DiaPago)",
                            new { empresa.EmpresaId, id, empresa.DiaPago }, t);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Proveedor creado correctamente.", Result = id };
                }
            }, Duplicado);

        /// <summary>
        /// The UPDATE runs through ConsultarUno so that RETURNING Id makes the updated row's Id the
        /// result; an unknown Id returns no row.
        /// </summary>
        public Transaction CambiarEstadoProvedorPorId<T>(long id, bool estado) =>
            ConsultarUno<T>("UPDATE Proveedor SET Estado = @estado WHERE Id = @id RETURNING Id", new { id, estado });

        /// <summary>
        /// El proveedor con sus empresas; para editar trae los Id de país, departamento y ciudad, para ver sus nombres.
        /// </summary>
        public Transaction ConsultarProveedorPorId<T, TEmpresa>(long id, bool editar)
        {
            // Pais, Departamento and Ciudad are inner joins, so a supplier missing any of them is
            // not found.
            var transaccion = ConsultarUno<T>(@"SELECT p.Id, p.NombreComercial, p.NombreLegal, p.Nit, p.ParPaisId, p.ParDepartamentoId, p.ParCiudadId,
                pa.Nombre AS Pais, d.Nombre AS Departamento, ci.Nombre AS Ciudad, p.Direccion, p.Telefono, p.Correo, p.FechaConstitucion, p.CorreoGerente
                FROM Proveedor p JOIN Pais pa ON pa.Id = p.ParPaisId JOIN Departamento d ON d.Id = p.ParDepartamentoId JOIN Ciudad ci ON ci.Id = p.ParCiudadId
                WHERE p.Id = @id", new { id });
            // Each read hands back its own Transaction on Error, so a failure in either read is
            // passed on unchanged.
            if (transaccion.State == TransactionState.Error)
                return transaccion;
            var empresas = ConsultarLista<TEmpresa>(SqlAsociaciones + " WHERE ep.ProveedorId = @id ORDER BY e.NombreComercial", new { id });
            if (empresas.State == TransactionState.Error)
                return empresas;
            // Result is used as dynamic, so T must expose a settable Empresas that accepts the
            // link list.
            transaccion.Result.Empresas = empresas.Result;
            return transaccion;
        }

        /// <summary>El Id del país del proveedor.</summary>
        public Transaction ConsultarPaisPorId(long id) =>
            ConsultarUno<long?>("SELECT ParPaisId FROM Proveedor WHERE Id = @id", new { id });

        /// <summary>
        /// Same active-service option list as ListarServicios&lt;T&gt;().
        /// </summary>
        public Transaction ConsultarListaTiposProveedores<T>() => ListarServicios<T>();

        public Transaction EditarProveedor(EditarProveedorViewModel model) =>
            Guardar(@"UPDATE Proveedor SET NombreComercial = @NombreComercial, NombreLegal = @NombreLegal, Nit = @Nit, ParPaisId = @ParPaisId,
                ParDepartamentoId = @ParDepartamentoId, ParCiudadId = @ParCiudadId, Direccion = @Direccion, Telefono = @Telefono, Correo = @Correo,
                FechaConstitucion = @FechaConstitucion, CorreoGerente = @CorreoGerente WHERE Id = @Id", model, "Proveedor editado correctamente.", Duplicado);

        /// <summary>
        /// Shared by ConsultarProveedorPorId and ListarAsociacionEmpresasProveedor. The link Id is
        /// returned as both Id and AsociacionId, and Estado also comes as the text 'Activo' or
        /// 'Inactivo'.
        /// </summary>
        private const string SqlAsociaciones = @"SELECT ep.Id, ep.Id AS AsociacionId, ep.EmpresaId, e.NombreComercial AS NombreEmpresa, ep.DiaPago,
            ep.Estado, CASE WHEN ep.Estado THEN 'Activo' ELSE 'Inactivo' END AS DescripcionEstado FROM EmpresaProveedor ep JOIN Empresa e ON e.Id = ep.EmpresaId";

        public Transaction ListarAsociacionEmpresasProveedor<T>(long id, RequestDT request) =>
            Paginar<T>(request, SqlAsociaciones + " WHERE ep.ProveedorId = @id", new { id });

        /// <summary>
        /// model.Id is the supplier Id here, bound as ProveedorId; the second message is for a
        /// company already linked.
        /// </summary>
        public Transaction CrearAsociacionEmpresaProveedor(AsociarEmpresaProveedorViewModel model) =>
            Guardar("INSERT INTO EmpresaProveedor (EmpresaId, ProveedorId, DiaPago) VALUES (@EmpresaId, @Id, @DiaPago)",
                new { model.EmpresaId, model.Id, model.DiaPago }, "Empresa asociada correctamente.", DuplicadoEmpresa);

        public Transaction CambiarEstadoAsociacion(CambiarEstadoAsociacionViewModel model) =>
            Guardar("UPDATE EmpresaProveedor SET Estado = @Estado WHERE Id = @Id", model, "Estado de la asociación cambiado correctamente.");

        /// <summary>
        /// The form's Dias becomes DiaPago, and AsociacionId picks the EmpresaProveedor row.
        /// </summary>
        public Transaction EditarAsociacionEmpresaProveedor(EditarAsociacionEmpresaProveedor model) =>
            Guardar("UPDATE EmpresaProveedor SET DiaPago = @Dias WHERE Id = @AsociacionId", model, "Día de pago editado correctamente.");

        /// <summary>
        /// Active services only, as text Value and Nombre Text pairs ordered by name, for option
        /// lists.
        /// </summary>
        public Transaction ListarServicios<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM ProveedorServicio WHERE Estado ORDER BY Nombre");

        /// <summary>
        /// a.Id is the association Id, the one EliminarAsociacionServicio expects, not the service
        /// Id.
        /// </summary>
        public Transaction ListarServicios<T>(long id, RequestDT request) =>
            Paginar<T>(request, @"SELECT a.Id, s.Nombre FROM ProveedorServicioAsociacion a JOIN ProveedorServicio s ON s.Id = a.ProveedorServicioId
                WHERE a.ProveedorId = @id", new { id });

        public Transaction EliminarAsociacionServicio(long id) =>
            Guardar("DELETE FROM ProveedorServicioAsociacion WHERE Id = @id", new { id }, "Servicio retirado del proveedor.");

        /// <summary>
        /// The last message is for a service already linked to the supplier.
        /// </summary>
        public Transaction CrearAsociacionServicio(long servicioId, long proveedorId) =>
            Guardar("INSERT INTO ProveedorServicioAsociacion (ProveedorId, ProveedorServicioId) VALUES (@proveedorId, @servicioId)",
                new { proveedorId, servicioId }, "Servicio asociado correctamente.", "El servicio ya está asociado al proveedor.");
    }
}
