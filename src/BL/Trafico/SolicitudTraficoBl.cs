/*
 * Reads and writes traffic requests of one kind, fixed per subclass by the Tipo value and by
 * whether the form carries a delivery date. Every query on the Solicitud table either stamps or
 * filters that Tipo, so subclasses share the table without seeing each other's rows. Create and
 * edit return the request Id in Result. Listing pages the requests and then fills each row with
 * its responsibles and contacts over a second connection. Contacts, status, observations and
 * responsibles are child rows keyed by the request Id, and a state change checks that the target
 * state exists before updating.
 */
using Dapper;
using PPE.Utils;
using System.Collections;
using System.Linq;

namespace BL.Trafico
{
    /// <summary>
    /// Solicitudes de tráfico (del cliente o pendientes, según el tipo): datos, contactos, responsables, status y observaciones.
    /// </summary>
    public abstract class SolicitudTraficoBl : BaseBl
    {
        /// <summary>
        /// Written into Solicitud.Tipo on insert and matched in each read, update and listing; it
        /// is spliced into the SQL text as a quoted literal rather than bound as a parameter.
        /// </summary>
        private readonly string _tipo;
        /// <summary>
        /// When false, Crear and Editar neither name nor set the FechaEntrega column, so the model
        /// need not supply it.
        /// </summary>
        private readonly bool _conFechaEntrega;

        protected SolicitudTraficoBl(SesionModel sesion, string tipo, bool conFechaEntrega) : base(sesion)
        {
            _tipo = tipo;
            _conFechaEntrega = conFechaEntrega;
        }

        private long UsuarioId => _sesion?.Id ?? Sesion.GetId() ?? 0;

        private string Fecha(string formato) => _conFechaEntrega ? string.Format(formato, "to_date(@FechaEntrega, 'DD/MM/YYYY')") : "";

        /// <summary>
        /// Value carries the Id as text for option binding; departments and groups list only rows
        /// whose Estado is true, by name, while states list every row by Id.
        /// </summary>
        public Transaction ConsultarDepartamentos<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM DepartamentoTrafico WHERE Estado ORDER BY Nombre");

        public Transaction ConsultarGrupos<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM SolicitudGrupo WHERE Estado ORDER BY Nombre");

        public Transaction ConsultarEstados<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM SolicitudEstado ORDER BY Id");

        /// <summary>El Id de la solicitud va en Result (0 si falló: los controladores lo leen como long).</summary>
        private static Transaction ConId(Transaction t)
        {
            // Only fills a missing Result; an Id already set by a successful call is kept.
            if (t.Result == null) t.Result = 0L;
            return t;
        }

        /// <summary>
        /// Inserts and reads back the new Id in one statement; a GruposId of 0 is stored as NULL
        /// through NULLIF, and the user comes from the model's UsuarioId.
        /// </summary>
        public Transaction Crear(object model) =>
            ConId(Ejecutar(c => new Transaction
            {
                State = TransactionState.Ok,
                Message = "Solicitud creada correctamente.",
                Result = c.ExecuteScalar<long>(@"INSERT INTO Solicitud (Tipo, DepartamentoTraficoId, GrupoId, EstadoId, Titulo" + (_conFechaEntrega ? ", FechaEntrega" : "") + @", UsuarioId)
                    VALUES ('" + _tipo + "', @DeptoId, NULLIF(@GruposId, 0), @EstadoId, @Titulo" + Fecha(", {0}") + ", @UsuarioId) RETURNING Id", model)
            }));

        /// <summary>
        /// Maps columns to the form's names and turns a null group back into 0, the reverse of the
        /// NULLIF on save; the date comes out as DD/MM/YYYY, the same pattern Fecha parses, and a
        /// request of another Tipo is not found.
        /// </summary>
        public Transaction Editar<T>(long id) =>
            ConsultarUno<T>(@"SELECT Id AS IdSolicitud, DepartamentoTraficoId AS DeptoId, COALESCE(GrupoId, 0) AS GruposId, EstadoId, Titulo,
                to_char(FechaEntrega, 'DD/MM/YYYY') AS FechaEntrega FROM Solicitud WHERE Id = @id AND Tipo = '" + _tipo + "'", new { id });

        /// <summary>
        /// Zero rows updated means no request with that Id under this Tipo; otherwise Result is
        /// IdSolicitud read dynamically, so the model must expose that member with a value castable
        /// to long.
        /// </summary>
        public Transaction Editar(object model) =>
            ConId(Ejecutar(c => c.Execute(@"UPDATE Solicitud SET DepartamentoTraficoId = @DeptoId, GrupoId = NULLIF(@GruposId, 0), EstadoId = @EstadoId, Titulo = @Titulo" +
                    Fecha(", FechaEntrega = {0}") + " WHERE Id = @IdSolicitud AND Tipo = '" + _tipo + "'", model) == 0
                ? new Transaction { Message = "La solicitud no existe." }
                : new Transaction { State = TransactionState.Ok, Message = "Solicitud editada correctamente.", Result = (long)((dynamic)model).IdSolicitud }));

        /// <summary>
        /// Solicitudes del usuario, del estado (0: todos) y los grupos pedidos, con su último status y observación,
        /// sus responsables y sus contactos.
        /// </summary>
        public Transaction Listar<T, TR>(long estadoId, int[] grupoId, long usuarioId, RequestDT request)
        {
            // A null group list, or one holding only zeros, passes null so the ANY test is
            // skipped; otherwise zeros are dropped, e.g. [0, 3, 5] becomes [3, 5]. The CAST types
            // a null array, and the latest status and observation are those with the highest Id.
            var transaction = Paginar<T>(request, @"SELECT s.Id, s.Titulo, d.Nombre AS Departamento, g.Nombre AS Grupo, to_char(s.FechaCreacion, 'DD/MM/YYYY') AS FechaCreacion,
                    e.Nombre AS Estado, s.EstadoId, to_char(s.FechaEntrega, 'DD/MM/YYYY') AS FechaEntrega,
                    (SELECT o.Observacion FROM SolicitudObservacion o WHERE o.SolicitudId = s.Id ORDER BY o.Id DESC LIMIT 1) AS Observacion,
                    (SELECT st.Status FROM SolicitudStatus st WHERE st.SolicitudId = s.Id ORDER BY st.Id DESC LIMIT 1) AS Status
                FROM Solicitud s JOIN DepartamentoTrafico d ON d.Id = s.DepartamentoTraficoId LEFT JOIN SolicitudGrupo g ON g.Id = s.GrupoId
                JOIN SolicitudEstado e ON e.Id = s.EstadoId
                WHERE s.Tipo = '" + _tipo + @"' AND s.UsuarioId = @usuarioId AND (@estadoId = 0 OR s.EstadoId = @estadoId)
                  AND (CAST(@grupoId AS int[]) IS NULL OR s.GrupoId = ANY(@grupoId))",
                new { estadoId, grupoId = grupoId == null || !grupoId.Any(g => g != 0) ? null : grupoId.Where(g => g != 0).ToArray(), usuarioId });
            // Only a successful page is filled in; rows are used as dynamic, so T must accept
            // Responsables and Contactos, and each row costs two more queries on one connection.
            if (transaction.State == TransactionState.Ok)
                using (var c = Conexion())
                    foreach (dynamic fila in (IEnumerable)transaction.Result)
                    {
                        // Responsibles take their names from Persona through PersonaId, while
                        // contacts keep their own name columns; both are ordered by insertion Id.
                        fila.Responsables = c.Query<TR>(@"SELECT p.PrimerNombre || ' ' || p.PrimerApellido AS Nombre FROM SolicitudResponsable r
                            JOIN Persona p ON p.Id = r.PersonaId WHERE r.SolicitudId = @Id ORDER BY r.Id", new { Id = (long)fila.Id }).ToList();
                        fila.Contactos = c.Query<TR>("SELECT PrimerNombre || ' ' || PrimerApellido AS Nombre FROM SolicitudContacto WHERE SolicitudId = @Id ORDER BY Id",
                            new { Id = (long)fila.Id }).ToList();
                    }
            return transaction;
        }

        /// <summary>
        /// concat_ws skips null name parts, so a contact with no middle names reads as two words;
        /// the phone columns are renamed Fijo and Cel.
        /// </summary>
        public Transaction ListarContactos<T>(long solicitudId, RequestDT request) =>
            Paginar<T>(request, @"SELECT Id AS ContactoId, SolicitudId, concat_ws(' ', PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido) AS Nombre,
                Cargo, Correo, Telefono AS Fijo, Celular AS Cel FROM SolicitudContacto WHERE SolicitudId = @solicitudId", new { solicitudId });

        public Transaction EliminarContacto(long id) =>
            Guardar("DELETE FROM SolicitudContacto WHERE Id = @id", new { id }, "Contacto eliminado correctamente.");

        /// <summary>
        /// The model's CorreoElectronico fills the Correo column, and IdSolicitud links the contact
        /// to its request.
        /// </summary>
        public Transaction CrearContacto(object model) =>
            Guardar(@"INSERT INTO SolicitudContacto (SolicitudId, PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido, Cargo, Correo, Telefono, Celular, FechaCumpleanos)
                VALUES (@IdSolicitud, @PrimerNombre, @SegundoNombre, @PrimerApellido, @SegundoApellido, @Cargo, @CorreoElectronico, @Telefono, @Celular, @FechaCumpleanos)",
                model, "Contacto creado correctamente.");

        /// <summary>
        /// Matches the term anywhere in the names or the email, ignoring case, across all requests'
        /// contacts; ORDER BY 2 sorts by the full name and at most 20 rows return.
        /// </summary>
        public Transaction BuscarContacto<T>(string term) =>
            ConsultarLista<T>(@"SELECT CAST(Id AS text) AS Id, concat_ws(' ', PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido) AS NombreCompleto
                FROM SolicitudContacto WHERE concat_ws(' ', PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido, Correo) ILIKE @term ORDER BY 2 LIMIT 20",
                new { term = "%" + term + "%" });

        /// <summary>
        /// The author is taken from the model's UsuarioId, not from the session.
        /// </summary>
        public Transaction CrearStatus(object model) =>
            Guardar("INSERT INTO SolicitudStatus (SolicitudId, Status, UsuarioId) VALUES (@IdSolicitud, @Status, @UsuarioId)", model, "Status creado correctamente.");

        /// <summary>Personas activas que no son usuarios del sistema.</summary>
        public Transaction ListarOpcionesPersonasNoUsuarios<T>() =>
            ConsultarLista<T>(@"SELECT CAST(p.Id AS text) AS Value, p.PrimerNombre || ' ' || p.PrimerApellido AS Text FROM Persona p
                WHERE NOT EXISTS (SELECT 1 FROM Usuario u WHERE u.PersonaId = p.Id) ORDER BY 2");

        /// <summary>El responsable es la persona elegida (UsuarioId del formulario).</summary>
        public Transaction CrearResponsable(object model) =>
            Guardar("INSERT INTO SolicitudResponsable (SolicitudId, PersonaId) VALUES (@IdSolicitud, @UsuarioId)", model,
                "Responsable asignado correctamente.", "La persona ya es responsable de la solicitud.");

        /// <summary>
        /// Newest first; the author's name goes through Usuario to Persona, so the inner joins drop
        /// a status whose user or person row is missing.
        /// </summary>
        public Transaction HistoricoStatus<T>(long solicitudId, RequestDT request) =>
            Paginar<T>(request, @"SELECT s.SolicitudId, p.PrimerNombre || ' ' || p.PrimerApellido AS Empleado, to_char(s.FechaCreacion, 'DD/MM/YYYY HH24:MI:SS') AS FechaCreacion, s.Status
                FROM SolicitudStatus s JOIN Usuario u ON u.Id = s.UsuarioId JOIN Persona p ON p.Id = u.PersonaId WHERE s.SolicitudId = @solicitudId ORDER BY s.Id DESC", new { solicitudId });

        public Transaction CrearObservacion(object model) =>
            Guardar("INSERT INTO SolicitudObservacion (SolicitudId, Observacion, UsuarioId) VALUES (@IdSolicitud, @Observacion, @UsuarioId)", model, "Observación creada correctamente.");

        public Transaction HistoricoObservacion<T>(long solicitudId, RequestDT request) =>
            Paginar<T>(request, @"SELECT o.SolicitudId, p.PrimerNombre || ' ' || p.PrimerApellido AS Empleado, to_char(o.FechaCreacion, 'DD/MM/YYYY HH24:MI:SS') AS FechaCreacion, o.Observacion
                FROM SolicitudObservacion o JOIN Usuario u ON u.Id = o.UsuarioId JOIN Persona p ON p.Id = u.PersonaId WHERE o.SolicitudId = @solicitudId ORDER BY o.Id DESC", new { solicitudId });

        /// <summary>
        /// Looks up the state name first, both to reject an unknown Estado and to name it in the
        /// success message; the model must carry Estado and Id.
        /// </summary>
        public Transaction CambiarEstado(object model) =>
            Ejecutar(c =>
            {
                var nombre = c.QueryFirstOrDefault<string>("SELECT Nombre FROM SolicitudEstado WHERE Id = @Estado", model);
                if (nombre == null)
                    return new Transaction { Message = "Debe seleccionar un estado válido." };
                // Zero rows updated means no request with that Id under this Tipo.
                return c.Execute("UPDATE Solicitud SET EstadoId = @Estado WHERE Id = @Id AND Tipo = '" + _tipo + "'", model) == 0
                    ? new Transaction { Message = "La solicitud no existe." }
                    : new Transaction { State = TransactionState.Ok, Message = "La solicitud quedó en estado " + nombre + "." };
            });
    }
}
