/*
 * Handles administrative requests sent to a traffic department. It serves the lookups for
 * departments, directors, request types and ratings, and creates a request and its file rows in
 * one database transaction. It also returns paged listings that attach the department's directors
 * to each row, records status notes with their history, and closes requests with a rating or
 * changes their state. The Directores, Columnas and Tablas SQL fragments are reused by several
 * queries, either wrapped as derived tables or concatenated. Their column names (Id, Nombre,
 * Correo) and table aliases (s, d, ts, e) must therefore stay stable.
 */
using Dapper;
using PPE.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BL.Trafico
{
    /// <summary>
    /// Solicitudes administrativas a un departamento de tráfico: creación con archivos, status, cierre calificado y estado.
    /// </summary>
    public class TraficoAdministrativoBl : BaseBl
    {
        public TraficoAdministrativoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Directores (usuarios con EsDirector) activos del departamento de tráfico.</summary>
        internal const string Directores = @"SELECT u.Id, p.PrimerNombre || ' ' || p.PrimerApellido AS Nombre, p.Correo FROM UsuarioDepartamento ud
            JOIN Usuario u ON u.Id = ud.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
            WHERE ud.DepartamentoTraficoId = @depto AND ud.Estado AND u.Estado AND u.EsDirector";

        /// <summary>Departamentos de tráfico activos (a los que se dirige una solicitud).</summary>
        public Transaction ConsultarEmpresas<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM DepartamentoTrafico WHERE Estado ORDER BY Nombre");

        /// <summary>
        /// Directores is wrapped as a derived table so the same depto parameter feeds it. ORDER BY
        /// 2 sorts by Text, the director's full name.
        /// </summary>
        public Transaction ListarDirectores<T>(long id) =>
            ConsultarLista<T>("SELECT CAST(d.Id AS text) AS Value, d.Nombre AS Text FROM (" + Directores + ") d ORDER BY 2", new { depto = id });

        /// <summary>
        /// Only active request types of the given department are listed. Id is cast to text so
        /// Value has the same type as in the other lookups.
        /// </summary>
        public Transaction ListaRequerimientos<T>(long id) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM TipoSolicitudAdministrativa WHERE DepartamentoTraficoId = @id AND Estado ORDER BY Nombre", new { id });

        /// <summary>
        /// Crea la solicitud con sus archivos (ya copiados a su carpeta); el Id va en Result (0 si falló).
        /// </summary>
        public Transaction Crear<T>(object model)
        {
            var transaction = Ejecutar(c =>
            {
                // The header insert and every file row share one transaction. If a file insert
                // throws, Commit is never reached and disposing the uncommitted transaction rolls
                // it back, so no request is left without its files.
                using (var t = c.BeginTransaction())
                {
                    // Dapper binds the named parameters from the model's properties, for example
                    // Observacion into Descripcion and FechaTrabajo as a DD/MM/YYYY string.
                    // Passing t enlists each command in the open transaction.
                    var id = c.ExecuteScalar<long>(@"INSERT INTO SolicitudAdministrativa (DepartamentoTraficoId, TipoSolicitudAdministrativaId, Titulo, Descripcion, Responsable, FechaTrabajo, UsuarioId)
                        VALUES (@DeptoId, @TipoRequerimiento, @Titulo, @Observacion, @Responsable, to_date(@FechaTrabajo, 'DD/MM/YYYY'), @UsuarioId) RETURNING Id", model, t);
                    // The model is read dynamically, so it needs a ListaArchivos enumerable whose
                    // items have Path and OriginalName. An empty list inserts no file rows; a null
                    // one throws and aborts the whole creation.
                    foreach (dynamic archivo in (IEnumerable)((dynamic)model).ListaArchivos)
                        c.Execute("INSERT INTO SolicitudAdministrativaArchivo (SolicitudAdministrativaId, Path, NombreOriginal) VALUES (@id, @Path, @OriginalName)",
                            new { id, Path = (string)archivo.Path, OriginalName = (string)archivo.OriginalName }, t);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Solicitud creada correctamente.", Result = id };
                }
            });
            // Callers get 0 instead of null when no Id came back. A successful insert keeps the Id
            // from RETURNING.
            if (transaction.Result == null) transaction.Result = 0L;
            return transaction;
        }

        /// <summary>Correos de los directores del departamento de la solicitud.</summary>
        public List<T> ListaCorreosDirectoresDepto<T>(long id)
        {
            // Runs two queries: first the request's department, then its directors' mails. When
            // the request does not exist, department 0 is queried instead of throwing.
            var transaction = ConsultarLista<T>("SELECT d.Correo FROM (" + Directores + ") d WHERE d.Correo IS NOT NULL",
                new { depto = ConsultarUno<long>("SELECT DepartamentoTraficoId FROM SolicitudAdministrativa WHERE Id = @id", new { id }).Result ?? 0L });
            // A failed or non-list result becomes an empty list, so callers can always iterate.
            return transaction.Result as List<T> ?? new List<T>();
        }

        /// <summary>
        /// Columnas de una solicitud: fechas, quién la pidió, departamento, tipo, último status de quien la pidió y de los demás.
        /// </summary>
        internal const string Columnas = @"s.Id, to_char(s.FechaCreacion, 'DD/MM/YYYY') AS FechaCreacion, to_char(s.FechaCreacion, 'HH24:MI') AS HoraCreacion,
                to_char(s.FechaTrabajo, 'DD/MM/YYYY') AS Fecha, ps.PrimerNombre || ' ' || ps.PrimerApellido AS SolicitadoPor, d.Nombre AS Depto, ts.Nombre AS TipoRequerimiento,
                s.Titulo, s.Descripcion, e.Nombre AS Estado, s.EstadoId,
                (SELECT st.Status FROM SolicitudAdministrativaStatus st WHERE st.SolicitudAdministrativaId = s.Id AND st.UsuarioId = s.UsuarioId ORDER BY st.Id DESC LIMIT 1) AS Status,
                (SELECT st.Status FROM SolicitudAdministrativaStatus st WHERE st.SolicitudAdministrativaId = s.Id AND st.UsuarioId <> s.UsuarioId ORDER BY st.Id DESC LIMIT 1) AS StatusDir";

        /// <summary>
        /// This FROM clause for Columnas uses inner joins. A request whose user, person,
        /// department, type or state row is missing drops out of listings.
        /// </summary>
        internal const string Tablas = @" FROM SolicitudAdministrativa s JOIN Usuario us ON us.Id = s.UsuarioId JOIN Persona ps ON ps.Id = us.PersonaId
                JOIN DepartamentoTrafico d ON d.Id = s.DepartamentoTraficoId JOIN TipoSolicitudAdministrativa ts ON ts.Id = s.TipoSolicitudAdministrativaId
                JOIN SolicitudEstado e ON e.Id = s.EstadoId";

        /// <summary>Solicitudes que hizo el usuario, del estado pedido (0: todos), con los directores del departamento como responsables.</summary>
        public Transaction Listar<T, TR>(long estadoId, long usuarioId, RequestDT request)
        {
            // An estadoId of 0 disables the state filter; any other value, such as 2, keeps only
            // the caller's requests in that state.
            var transaction = Paginar<T>(request, "SELECT " + Columnas + ", s.MarcaId AS Marca" + Tablas +
                " WHERE s.UsuarioId = @usuarioId AND (@estadoId = 0 OR s.EstadoId = @estadoId)", new { estadoId, usuarioId });
            // After paging, each row gets Responsables through two extra queries per row on one
            // shared connection. The first finds the row's department, the second reads its
            // directors' names, so a page of 10 costs 20 queries.
            if (transaction.State == TransactionState.Ok)
                using (var c = Conexion())
                    foreach (dynamic fila in (IEnumerable)transaction.Result)
                        fila.Responsables = c.Query<TR>("SELECT d.Nombre FROM (" + Directores + ") d ORDER BY 1",
                            new { depto = c.ExecuteScalar<long>("SELECT DepartamentoTraficoId FROM SolicitudAdministrativa WHERE Id = @Id", new { Id = (long)fila.Id }) }).ToList();
            return transaction;
        }

        /// <summary>Status de la solicitud (del que la pidió o de los del departamento).</summary>
        public Transaction Crear(object model) =>
            Guardar("INSERT INTO SolicitudAdministrativaStatus (SolicitudAdministrativaId, Status, UsuarioId) VALUES (@IdSolicitud, @Status, @UsuarioId)", model, "Status creado correctamente.");

        /// <summary>
        /// Newest status first, ordered by Id rather than by FechaCreacion.
        /// </summary>
        public Transaction HistoricoStatus<T>(long solicitudId, RequestDT request) =>
            Paginar<T>(request, @"SELECT s.SolicitudAdministrativaId AS SolicitudId, p.PrimerNombre || ' ' || p.PrimerApellido AS Empleado,
                    to_char(s.FechaCreacion, 'DD/MM/YYYY HH24:MI:SS') AS FechaCreacion, s.Status
                FROM SolicitudAdministrativaStatus s JOIN Usuario u ON u.Id = s.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                WHERE s.SolicitudAdministrativaId = @solicitudId ORDER BY s.Id DESC", new { solicitudId });

        public Transaction ListaCalificacion<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM SolicitudCalificacion ORDER BY Id");

        /// <summary>Cierra la solicitud (terminada) con la calificación del servicio y su observación.</summary>
        public Transaction CierreSolicitud(object model) =>
            Ejecutar(c => c.Execute(@"UPDATE SolicitudAdministrativa SET EstadoId = 3, CalificacionId = @CalificacionId, ObservacionCierre = @Observacion,
                    UsuarioCierreId = @UsuarioId, FechaCierre = now() WHERE Id = @SolicitudId AND EstadoId <> 3", model) == 0
                ? new Transaction { Message = "La solicitud no existe o ya está cerrada." }
                : new Transaction { State = TransactionState.Ok, Message = "Solicitud cerrada correctamente." });

        /// <summary>
        /// The state's name is looked up first, so an unknown Estado is rejected before any update
        /// and the name can be reused in the message.
        /// </summary>
        public Transaction CambiarEstado(object model) =>
            Ejecutar(c =>
            {
                var nombre = c.QueryFirstOrDefault<string>("SELECT Nombre FROM SolicitudEstado WHERE Id = @Estado", model);
                if (nombre == null)
                    return new Transaction { Message = "Debe seleccionar un estado válido." };
                // Zero affected rows means no request has that Id. Unlike CierreSolicitud, this
                // can set any state, including 3, without filling the closing rating, user or
                // date.
                return c.Execute("UPDATE SolicitudAdministrativa SET EstadoId = @Estado WHERE Id = @Id", model) == 0
                    ? new Transaction { Message = "La solicitud no existe." }
                    : new Transaction { State = TransactionState.Ok, Message = "La solicitud quedó en estado " + nombre + "." };
            });
    }
}
