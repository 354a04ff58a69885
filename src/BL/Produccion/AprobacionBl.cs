using Dapper;
using PPE.Utils;
using System.Data;

namespace BL.Produccion
{
    /// <summary>
    /// Aprobación de un presupuesto (o de un anticipo o una legalización suya) por su jerarquía: la solicitud copia los grupos y usuarios de la jerarquía del tipo
    /// (la de la empresa, el cliente y el centro de costo del presupuesto, o la más general de la empresa); los grupos responden
    /// en orden, todos sus usuarios; un rechazo o la aprobación del último grupo cierran la solicitud y mueven el estado del presupuesto.
    /// </summary>
    public class AprobacionBl : BaseBl
    {
        public enum AprobacionStatus
        {
            Pendiente = 1,
            Aprobada = 2,
            Aprobado = 2,
            Approved = 2,
            Rechazada = 3,
            Rechazado = 3,
            Rejected = 3
        }

        private readonly int _tipo;
        private readonly long _pendiente, _aprobado, _rechazado;
        private readonly string _entidad;

        /// <summary>El correo institucional de la persona ps: el de su registro de empleado (el activo, el más reciente); sin registro, nulo.</summary>
        private const string CorreoEmpresarial = "(SELECT em.CorreoInstitucional FROM Empleado em WHERE em.PersonaId = ps.Id ORDER BY em.Estado DESC, em.Id DESC LIMIT 1) AS CorreoEmpresarial";

        /// <summary>Datos de la solicitud y de su presupuesto para las listas y los correos.</summary>
        protected virtual string Solicitud => SolicitudPresupuesto;

        private const string SolicitudPresupuesto = @"SELECT a.Id, a.PresupuestoId, a.EntidadId, a.EntidadId AS AnticipoId, a.EntidadId AS LegalizacionId, v.VersionInterna, v.VersionExterna AS VersionPresupuesto, v.VersionExterna, tp.Nombre AS PresupuestoTipo, e.NombreComercial AS Empresa,
                c.NombreComercial AS Cliente, pr.Nombre AS Producto, ot.Codigo AS OrdenTrabajo, ps.PrimerNombre || ' ' || ps.PrimerApellido AS EnviadoPor,
                ps.Correo AS CorreoPersonal, " + CorreoEmpresarial + @", to_char(a.FechaHora, 'DD/MM/YYYY HH24:MI') AS FechaHora,
                CASE a.EstadoId WHEN 1 THEN 'Pendiente' WHEN 2 THEN 'Aprobada' ELSE 'Rechazada' END AS Estado, a.EstadoId
            FROM Aprobacion a JOIN Presupuesto p ON p.Id = a.PresupuestoId
            JOIN (SELECT DISTINCT ON (PresupuestoId) * FROM PresupuestoVersion ORDER BY PresupuestoId, Id DESC) v ON v.PresupuestoId = p.Id
            LEFT JOIN TipoPresupuesto tp ON tp.Id = p.TipoPresupuestoId LEFT JOIN Empresa e ON e.Id = p.EmpresaId LEFT JOIN Cliente c ON c.Id = p.ClienteId
            LEFT JOIN OrdenTrabajo ot ON ot.Id = p.OrdenTrabajoId LEFT JOIN ClienteProducto pr ON pr.Id = ot.ProductoId JOIN Usuario us ON us.Id = a.UsuarioId JOIN Persona ps ON ps.Id = us.PersonaId";

        /// <summary>El orden del grupo que debe responder (el menor con respuestas pendientes).</summary>
        private const string Turno = "(SELECT MIN(Orden) FROM AprobacionGrupoUsuario WHERE AprobacionId = {0} AND EstadoId = 1)";

        /// <param name="tipo">GestionCustom.JerarquiaAprobacionTipo.</param>
        /// <param name="pendiente">Estado del presupuesto (o de la entidad) mientras se aprueba; aprobado y rechazado, al terminar.</param>
        /// <param name="entidad">Tabla que se aprueba en vez del presupuesto (Anticipo, Legalizacion); su estado es Estado{entidad}Id.</param>
        protected AprobacionBl(SesionModel sesion, int tipo, long pendiente, long aprobado, long rechazado, string entidad = null) : base(sesion)
        {
            (_tipo, _pendiente, _aprobado, _rechazado, _entidad) = (tipo, pendiente, aprobado, rechazado, entidad);
        }

        /// <summary>Crea la solicitud; Result es su Id.</summary>
        protected Transaction Crear(long presupuestoId, string observaciones, long? entidadId = null) =>
            Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    if (c.ExecuteScalar<bool>(@"SELECT EXISTS (SELECT 1 FROM Aprobacion WHERE PresupuestoId = @presupuestoId AND JerarquiaAprobacionTipoId = @_tipo AND EstadoId = 1
                            AND EntidadId IS NOT DISTINCT FROM @entidadId)", new { presupuestoId, _tipo, entidadId }, t))
                        return new Transaction { Message = "El presupuesto ya tiene una solicitud de aprobación pendiente." };
                    var jerarquia = c.ExecuteScalar<long?>(@"SELECT j.Id FROM JerarquiaAprobacion j JOIN Presupuesto p ON p.Id = @presupuestoId AND p.EmpresaId = j.EmpresaId
                        WHERE j.JerarquiaAprobacionTipoId = @_tipo AND j.Estado AND (j.ClienteId IS NULL OR j.ClienteId = p.ClienteId)
                            AND (j.CentroCostoId IS NULL OR j.CentroCostoId = p.CentroCostoId)
                        ORDER BY (j.ClienteId IS NOT NULL)::int + (j.CentroCostoId IS NOT NULL)::int DESC, j.Id LIMIT 1", new { presupuestoId, _tipo }, t);
                    if (jerarquia == null)
                        return new Transaction { Message = "No hay una jerarquía de aprobación para el presupuesto." };
                    var id = c.ExecuteScalar<long>(@"INSERT INTO Aprobacion (JerarquiaAprobacionTipoId, PresupuestoId, EntidadId, Observaciones, UsuarioId)
                        VALUES (@_tipo, @presupuestoId, @entidadId, @observaciones, @usuario) RETURNING Id", new { _tipo, presupuestoId, entidadId, observaciones, usuario = _sesion.Id }, t);
                    c.Execute(@"INSERT INTO AprobacionGrupoUsuario (AprobacionId, Orden, Grupo, UsuarioId) SELECT @id, g.Orden, g.Grupo, gu.UsuarioId
                        FROM JerarquiaAprobacionGrupo g JOIN JerarquiaAprobacionGrupoUsuario gu ON gu.JerarquiaAprobacionGrupoId = g.Id WHERE g.JerarquiaAprobacionId = @jerarquia",
                        new { id, jerarquia }, t);
                    CambiarEstado(c, t, presupuestoId, entidadId, _pendiente);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Solicitud de aprobación enviada.", Result = id };
                }
            });

        /// <summary>Las respuestas que le tocan al usuario de la sesión (estado de la solicitud: null, todas).</summary>
        public Transaction Listar<T>(RequestDT request, long? estado) =>
            Paginar<T>(request, @"SELECT s.*, g.Id AS AprobacionPresupuestoGrupoUsuarioId, g.Id AS AprobacionCierrePresupuestoGrupoUsuarioId,
                g.Id AS AprobacionCancelacionPresupuestoGrupoUsuarioId, g.Orden AS AprobacionPresupuestoGrupoId FROM (" + Solicitud + @") s
                JOIN AprobacionGrupoUsuario g ON g.AprobacionId = s.Id JOIN Aprobacion a ON a.Id = s.Id
                WHERE a.JerarquiaAprobacionTipoId = @_tipo AND g.UsuarioId = @usuario AND (CAST(@estado AS int) IS NULL OR s.EstadoId = @estado)",
                new { _tipo, usuario = _sesion.Id, estado });

        /// <summary>Registra la respuesta del usuario de la sesión, si es su turno; Result es el Id de la solicitud.</summary>
        protected Transaction Responder(long grupoUsuarioId, int statusId, string observaciones) =>
            Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    var aprobacion = c.QueryFirstOrDefault<(long Id, long PresupuestoId, long? EntidadId)>(@"SELECT a.Id, a.PresupuestoId, a.EntidadId FROM AprobacionGrupoUsuario g JOIN Aprobacion a ON a.Id = g.AprobacionId
                        WHERE g.Id = @grupoUsuarioId AND g.UsuarioId = @usuario AND g.EstadoId = 1 AND a.EstadoId = 1 AND a.JerarquiaAprobacionTipoId = @_tipo
                            AND g.Orden = " + string.Format(Turno, "a.Id"), new { grupoUsuarioId, usuario = _sesion.Id, _tipo }, t);
                    if (aprobacion.Id == 0)
                        return new Transaction { Message = "No tiene una aprobación pendiente por responder en su turno." };
                    if (statusId != (int)AprobacionStatus.Aprobada && statusId != (int)AprobacionStatus.Rechazada)
                        return new Transaction { Message = "La respuesta debe ser aprobada o rechazada." };
                    c.Execute("UPDATE AprobacionGrupoUsuario SET EstadoId = @statusId, Observacion = @observaciones, FechaHoraRespuesta = now() WHERE Id = @grupoUsuarioId",
                        new { statusId, observaciones, grupoUsuarioId }, t);
                    var final = statusId == (int)AprobacionStatus.Rechazada ? AprobacionStatus.Rechazada
                        : c.ExecuteScalar<bool>("SELECT EXISTS (SELECT 1 FROM AprobacionGrupoUsuario WHERE AprobacionId = @Id AND EstadoId = 1)", new { aprobacion.Id }, t)
                            ? AprobacionStatus.Pendiente : AprobacionStatus.Aprobada;
                    if (final != AprobacionStatus.Pendiente)
                    {
                        c.Execute("UPDATE Aprobacion SET EstadoId = @final WHERE Id = @Id", new { final = (int)final, aprobacion.Id }, t);
                        CambiarEstado(c, t, aprobacion.PresupuestoId, aprobacion.EntidadId, final == AprobacionStatus.Aprobada ? _aprobado : _rechazado);
                    }
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Respuesta registrada.", Result = aprobacion.Id };
                }
            });

        /// <summary>Estado de la solicitud (AprobacionStatus).</summary>
        public Transaction ConsultarStatus(long id) =>
            Ejecutar(c => new Transaction { State = TransactionState.Ok, Result = c.ExecuteScalar<long?>("SELECT EstadoId FROM Aprobacion WHERE Id = @id", new { id }) });

        /// <summary>Usuarios del grupo al que le toca responder.</summary>
        public Transaction ListarUsuariosSiguientesPendientesPorAprobar<T>(long id) =>
            ConsultarLista<T>(@"SELECT ps.PrimerNombre || ' ' || ps.PrimerApellido AS NombreCompleto, " + CorreoEmpresarial + @", ps.Correo AS CorreoPersonal
                FROM AprobacionGrupoUsuario g JOIN Usuario u ON u.Id = g.UsuarioId JOIN Persona ps ON ps.Id = u.PersonaId
                WHERE g.AprobacionId = @id AND g.EstadoId = 1 AND g.Orden = " + string.Format(Turno, "@id"), new { id });

        public Transaction Consultar<T>(long id) => ConsultarUno<T>("SELECT * FROM (" + Solicitud + ") s WHERE s.Id = @id", new { id });

        /// <summary>Las respuestas de la última solicitud del presupuesto (o de la entidad), por grupo.</summary>
        public Transaction ListarJerarquia<T>(long presupuestoId, RequestDT request) =>
            Paginar<T>(request, @"SELECT g.Orden, g.Grupo, p.PrimerNombre || ' ' || p.PrimerApellido AS Persona,
                    (SELECT CASE WHEN bool_or(o.EstadoId = 3) THEN 3 WHEN bool_and(o.EstadoId = 2) THEN 2 ELSE 1 END FROM AprobacionGrupoUsuario o
                        WHERE o.AprobacionId = g.AprobacionId AND o.Orden = g.Orden) AS GrupoStatusId,
                    g.EstadoId AS GrupoUsuarioStatusId, g.Observacion, to_char(g.FechaHoraRespuesta, 'DD/MM/YYYY HH24:MI') AS FechaHoraRespuesta
                FROM AprobacionGrupoUsuario g JOIN Usuario u ON u.Id = g.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                WHERE g.AprobacionId = (SELECT MAX(Id) FROM Aprobacion WHERE " + (_entidad == null ? "PresupuestoId" : "EntidadId") + @" = @presupuestoId AND JerarquiaAprobacionTipoId = @_tipo)",
                new { presupuestoId, _tipo });

        protected virtual void CambiarEstado(IDbConnection c, IDbTransaction t, long presupuestoId, long? entidadId, long estado)
        {
            if (_entidad != null)
            {
                c.Execute("UPDATE " + _entidad + " SET Estado" + _entidad + "Id = @estado WHERE Id = @entidadId", new { estado, entidadId }, t);
                return;
            }
            c.Execute("UPDATE Presupuesto SET EstadoPresupuestoId = @estado WHERE Id = @presupuestoId", new { estado, presupuestoId }, t);
            c.Execute(PresupuestoBl.Historico, new { PresupuestoId = presupuestoId, UsuarioId = _sesion.Id }, t);
        }
    }
}
