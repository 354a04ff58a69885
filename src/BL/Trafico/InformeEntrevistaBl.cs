/*
 * Reads and writes the interview (meeting) reports of a work order with Dapper: lookup lists for
 * the form, creation of a first version, creation of later versions, and loading one report with
 * its child rows. Crear and CrearVersion both copy the uploaded file first. They then open a
 * database transaction and pass Guardar one anonymous parameter object plus five row sequences;
 * Guardar inserts the report row, then its topics, attendees, clients and commitments under the
 * new id. CrearVersion also marks the replaced report as not current in the same transaction, so
 * the listing, which filters on Vigente, stops showing it. Ver fills a generic model by assigning
 * its list properties through dynamic.
 */
using Dapper;
using PPE.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BL.Trafico
{
    /// <summary>
    /// Informes de entrevista (reunión) de una orden de trabajo: temas, asistentes, compromisos, versiones y correos.
    /// </summary>
    public class InformeEntrevistaBl : BaseBl
    {
        /// <summary>
        /// A null session is handed to BaseBl as is; UsuarioId then falls back to Sesion.GetId().
        /// </summary>
        public InformeEntrevistaBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Id of the acting user, taken from the constructor's session first, then from
        /// Sesion.GetId(), and 0 when neither yields one. Crear stores it as the report author,
        /// while CrearVersion uses it only when the model carries no UsuariosId.
        /// </summary>
        private long UsuarioId => _sesion?.Id ?? Sesion.GetId() ?? 0;

        /// <summary>
        /// Shared select for user pick lists: Value is the user id as text and Text is the first
        /// name and first surname joined by one space. The string ends without a clause because
        /// callers append their own WHERE and ORDER BY.
        /// </summary>
        private const string NombreUsuario = "SELECT CAST(u.Id AS text) AS Value, p.PrimerNombre || ' ' || p.PrimerApellido AS Text FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId";

        /// <summary>
        /// Meeting types as Value/Text pairs with the id cast to text, ordered by id rather than by
        /// name.
        /// </summary>
        public Transaction ListarTiposReunion<T>() => ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM InformeTipoReunion ORDER BY Id");

        /// <summary>
        /// Report types; in Crear the chosen one arrives as m.InformeId and is stored in
        /// TipoInformeId.
        /// </summary>
        public Transaction ListarEntrevista<T>() => ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM InformeTipo ORDER BY Id");

        /// <summary>Asistentes por defecto de la unidad de negocio.</summary>
        public Transaction ListarUsuarioPorDefecto<T>(long unidadNegocioId) =>
            ConsultarLista<T>(@"SELECT u.Id, p.PrimerNombre || ' ' || p.PrimerApellido AS Nombre FROM UsuarioInformeReunion ur
                JOIN Usuario u ON u.Id = ur.UsuarioId JOIN Persona p ON p.Id = u.PersonaId WHERE ur.UnidadNegocioId = @unidadNegocioId AND ur.Estado ORDER BY 2", new { unidadNegocioId });

        /// <summary>Correos que van con copia por defecto en la unidad de negocio.</summary>
        public Transaction ListarCorreosPorDefecto<T>(long unidadNegocioId) =>
            ConsultarLista<T>(@"SELECT p.Correo FROM UsuarioInformeReunion ur JOIN Usuario u ON u.Id = ur.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                WHERE ur.UnidadNegocioId = @unidadNegocioId AND ur.Estado AND p.Correo IS NOT NULL", new { unidadNegocioId });

        /// <summary>
        /// Reads the note text kept in the row with Id 1; null is passed as parameters because the
        /// query takes none.
        /// </summary>
        public Transaction ConsultarNota() => ConsultarUno<string>("SELECT Texto FROM InformeEntrevistaNota WHERE Id = 1", null);

        /// <summary>
        /// Only active users, sorted by the second column, the full name.
        /// </summary>
        public Transaction ListaUsuarios<T>() => ConsultarLista<T>(NombreUsuario + " WHERE u.Estado ORDER BY 2");

        /// <summary>Usuarios activos cuyo nombre contiene el filtro (autocompletar).</summary>
        public Transaction FiltrarUsuarios<T>(string filtro) =>
            ConsultarLista<T>("SELECT u.Id, p.PrimerNombre || ' ' || p.PrimerApellido AS Label, p.PrimerNombre || ' ' || p.PrimerApellido AS Value FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId " +
                "WHERE u.Estado AND p.PrimerNombre || ' ' || p.PrimerApellido ILIKE @filtro ORDER BY 2 LIMIT 20", new { filtro = "%" + filtro + "%" });

        /// <summary>Guarda el informe con sus temas, asistentes, clientes y compromisos (las filas vacías no se guardan).</summary>
        private static long Guardar(IDbConnection c, IDbTransaction t, object informe, IEnumerable<string> temas, IEnumerable<(long Id, bool Copia)> asistentes,
            IEnumerable<(string Nombre, string Correo, bool Copia)> clientes, IEnumerable<(long UsuarioId, string Fecha, string Descripcion)> agencia,
            IEnumerable<(string Nombre, string Fecha, string Descripcion)> cliente)
        {
            // Inserts the header and gets its new id through RETURNING, so the informe object must
            // carry every @ name used here. Fecha is parsed day first with DD/MM/YYYY. When
            // ArchivoPath is null, COALESCE takes the path of the Origen report, so a new version
            // without an upload keeps the earlier file. For a first version Origen is null, the
            // subquery finds no row and the path stays null.
            var id = c.ExecuteScalar<long>(@"INSERT INTO InformeEntrevista (OrdenTrabajoId, InformeOrigenId, Version, TipoReunionId, TipoInformeId, Titulo, FechaReunion, HoraInicio, HoraFin,
                    DepartamentoId, CiudadId, Lugar, InformacionGeneral, Nota, Motivo, ArchivoPath, UsuarioId)
                VALUES (@OtId, @Origen, @Version, @TipoReunionId, @TipoInformeId, @Titulo, to_date(@Fecha, 'DD/MM/YYYY'), @HoraInicio, @HoraFin,
                    @DepartamentoId, @CiudadId, @Lugar, @InformacionGeneral, @Nota, @Motivo, COALESCE(@ArchivoPath, (SELECT ArchivoPath FROM InformeEntrevista WHERE Id = @Origen)), @UsuarioId) RETURNING Id", informe, t);
            // Blank topics are skipped, so empty form rows never reach the table. Every child
            // insert runs on transaction t and only lasts if the caller commits.
            foreach (var tema in temas.Where(x => !string.IsNullOrWhiteSpace(x)))
                c.Execute("INSERT INTO InformeEntrevistaTema (InformeEntrevistaId, Tema) VALUES (@id, @tema)", new { id, tema }, t);
            // Attendee rows with id 0 count as empty. Copia marks a copied user rather than a
            // direct attendee, and a user present in both lists gets two rows.
            foreach (var a in asistentes.Where(x => x.Id != 0))
                c.Execute("INSERT INTO InformeEntrevistaAsistente (InformeEntrevistaId, UsuarioId, Copia) VALUES (@id, @Id, @Copia)", new { id, a.Id, a.Copia }, t);
            // A client is kept only when it has a name; a client with a name but no email is still
            // saved.
            foreach (var a in clientes.Where(x => !string.IsNullOrWhiteSpace(x.Nombre)))
                c.Execute("INSERT INTO InformeEntrevistaCliente (InformeEntrevistaId, Nombre, Correo, Copia) VALUES (@id, @Nombre, @Correo, @Copia)", new { id, a.Nombre, a.Correo, a.Copia }, t);
            // Agency commitments need both a user and a description. NULLIF turns an empty date
            // string into NULL before to_date, so a blank date is stored as NULL instead of
            // failing to parse.
            foreach (var a in agencia.Where(x => x.UsuarioId != 0 && !string.IsNullOrWhiteSpace(x.Descripcion)))
                c.Execute(@"INSERT INTO InformeEntrevistaCompromisoAgencia (InformeEntrevistaId, UsuarioId, Fecha, Descripcion)
                    VALUES (@id, @UsuarioId, to_date(NULLIF(@Fecha, ''), 'DD/MM/YYYY'), @Descripcion)", new { id, a.UsuarioId, a.Fecha, a.Descripcion }, t);
            // Client commitments only need a description; the name may be blank.
            foreach (var a in cliente.Where(x => !string.IsNullOrWhiteSpace(x.Descripcion)))
                c.Execute(@"INSERT INTO InformeEntrevistaCompromisoCliente (InformeEntrevistaId, Nombre, Fecha, Descripcion)
                    VALUES (@id, @Nombre, to_date(NULLIF(@Fecha, ''), 'DD/MM/YYYY'), @Descripcion)", new { id, a.Nombre, a.Fecha, a.Descripcion }, t);
            // The header id goes back to the caller, which puts it in Transaction.Result.
            return id;
        }

        /// <summary>
        /// Turns a null model list into an empty sequence so the Select and Concat chains in Crear
        /// and CrearVersion never meet null.
        /// </summary>
        private static IEnumerable<T> Lista<T>(IEnumerable<T> lista) => lista ?? Enumerable.Empty<T>();

        /// <summary>Copia el archivo subido (UploadFile, en la carpeta temporal) a la de los informes; Result es el archivo copiado (null sin archivo).</summary>
        private static Transaction CopiarArchivo(SelraVia.Helpers.FileP archivo) => archivo?.Name == null ? new Transaction { State = TransactionState.Ok }
            : SelraVia.Helpers.UploadP.CopyTemporaryFile(archivo.Name, archivo.Path, "Trafico/InformeEntrevista");

        /// <summary>
        /// Creates version 1 of a report and returns the new id in Result, or 0L when no id was
        /// set.
        /// </summary>
        public Transaction Crear(SelraVia.Areas.Trafico.Models.CrearInformeEntrevistaViewModel m)
        {
            var transaction = Ejecutar(c =>
            {
                // When no file was uploaded, Result is null and ArchivoPath is stored as null. An
                // Error state stops the method before any transaction is opened.
                var archivo = CopiarArchivo(m.File);
                if (archivo.State == TransactionState.Error) return archivo;
                // The header and all child rows are committed together. If an insert throws, the
                // transaction is disposed without Commit and none of the rows stay.
                using (var t = c.BeginTransaction())
                {
                    // A new report has no Origen and Version 1. The model's Descripcion feeds
                    // InformacionGeneral, and Motivo stays null because only new versions carry a
                    // reason. Non-copied attendees come first, then copied ones, each as an (Id,
                    // Copia) tuple.
                    var id = Guardar(c, t, new
                    {
                        m.OtId, Origen = (long?)null, Version = 1, m.TipoReunionId, TipoInformeId = m.InformeId, m.Titulo, m.Fecha, m.HoraInicio, m.HoraFin,
                        m.DepartamentoId, m.CiudadId, m.Lugar, InformacionGeneral = m.Descripcion, m.Nota, Motivo = (string)null, ArchivoPath = (string)archivo.Result?.Path, UsuarioId
                    }, Lista(m.ListaTemas),
                        Lista(m.ListaAsistentesAgencia).Select(a => (a.Id, false)).Concat(Lista(m.ListaAsistentesAgenciaCopia).Select(a => (a.Id, true))),
                        Lista(m.ListaClientes).Select(a => (a.Nombre, a.Email, a.Copia)),
                        Lista(m.ListaCompromisosAgencia).Select(a => (a.UsuarioId, a.Fecha, a.Descripcion)),
                        Lista(m.ListaCompromisosCliente).Select(a => (a.Nombre, a.Fecha, a.Descripcion)));
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Informe creado y enviado correctamente.", Result = id };
                }
            });
            // When the returned Transaction set no Result, such as on a copy error, Result becomes
            // 0L so callers can read it as a long id.
            if (transaction.Result == null) transaction.Result = 0L;
            return transaction;
        }

        /// <summary>Nueva versión del informe: guarda el informe editado con su motivo y deja la anterior no vigente.</summary>
        public Transaction CrearVersion(SelraVia.Areas.Trafico.Models.CrearVersionInformeEntrevistaViewModel m)
        {
            var transaction = Ejecutar(c =>
            {
                var archivo = CopiarArchivo(m.File);
                if (archivo.State == TransactionState.Error) return archivo;
                using (var t = c.BeginTransaction())
                {
                    // Marks the given report as not current and reads its version in one
                    // statement. The AND Vigente condition lets this act only on the current
                    // version. If the id belongs to an older version, or another user has already
                    // versioned it, no row matches, version is null and nothing is inserted.
                    // Example: replacing version 2 returns 2, and the new row gets Version 3.
                    var version = c.QueryFirstOrDefault<int?>("UPDATE InformeEntrevista SET Vigente = false WHERE Id = @InformeId AND Vigente RETURNING Version", m, t);
                    // Returning here without Commit leaves the transaction to roll back when it is
                    // disposed.
                    if (version == null)
                        return new Transaction { Message = "El informe no existe o ya tiene una versión más reciente." };
                    // Origen points at the replaced report, so Guardar can fall back to its file
                    // path. This model's names (FechaReunion, DeptoId, LugarReunion and the
                    // lowercase list fields) are mapped here onto Guardar's parameter names. The
                    // author is m.UsuariosId when given, otherwise the session user.
                    var id = Guardar(c, t, new
                    {
                        m.OtId, Origen = m.InformeId, Version = version + 1, m.TipoReunionId, m.TipoInformeId, m.Titulo, Fecha = m.FechaReunion, m.HoraInicio, m.HoraFin,
                        DepartamentoId = m.DeptoId, m.CiudadId, Lugar = m.LugarReunion, m.InformacionGeneral, m.Nota, m.Motivo, ArchivoPath = (string)archivo.Result?.Path, UsuarioId = m.UsuariosId ?? UsuarioId
                    }, Lista(m.ListaTemas),
                        Lista(m.ListaAsistentesAgencia).Select(a => (a.id, false)).Concat(Lista(m.ListaAsistentesAgenciaCopia).Select(a => (a.id, true))),
                        Lista(m.ListaClientesVersion).Select(a => (a.nombre, a.email, a.copia)),
                        Lista(m.ListaCompromisosAgenciaVersion).Select(a => (a.Usuarioid, a.fecha, a.descripcion)),
                        Lista(m.ListaCompromisosClienteVersion).Select(a => (a.nombre, a.fecha, a.descripcion)));
                    t.Commit();
                    // version is int?, so the message shows the new number, e.g. 3 after replacing
                    // version 2.
                    return new Transaction { State = TransactionState.Ok, Message = "Versión " + (version + 1) + " del informe creada y enviada correctamente.", Result = id };
                }
            });
            if (transaction.Result == null) transaction.Result = 0L;
            return transaction;
        }

        /// <summary>
        /// Agency commitments of one report with the user's full name, dates as DD/MM/YYYY text, in
        /// insertion order.
        /// </summary>
        public Transaction ListarCompromisosAgencia<T>(long id) =>
            ConsultarLista<T>(@"SELECT p.PrimerNombre || ' ' || p.PrimerApellido AS Nombre, to_char(c.Fecha, 'DD/MM/YYYY') AS Fecha, c.Descripcion
                FROM InformeEntrevistaCompromisoAgencia c JOIN Usuario u ON u.Id = c.UsuarioId JOIN Persona p ON p.Id = u.PersonaId WHERE c.InformeEntrevistaId = @id ORDER BY c.Id", new { id });

        /// <summary>
        /// Client commitments in insertion order; a NULL Fecha stays NULL after to_char.
        /// </summary>
        public Transaction ListarCompromisosCliente<T>(long id) =>
            ConsultarLista<T>("SELECT Nombre, to_char(Fecha, 'DD/MM/YYYY') AS Fecha, Descripcion FROM InformeEntrevistaCompromisoCliente WHERE InformeEntrevistaId = @id ORDER BY Id", new { id });

        /// <summary>
        /// Commercial name of the client that owns the work order.
        /// </summary>
        public Transaction NombreCliente(long ordenTrabajoId) =>
            ConsultarUno<string>("SELECT c.NombreComercial FROM OrdenTrabajo o JOIN Cliente c ON c.Id = o.ClienteId WHERE o.Id = @ordenTrabajoId", new { ordenTrabajoId });

        /// <summary>Correos de los asistentes de la agencia (con copia o no).</summary>
        public Transaction ListaCorreos<T>(long id) =>
            ConsultarLista<T>(@"SELECT p.Correo, a.Copia FROM InformeEntrevistaAsistente a JOIN Usuario u ON u.Id = a.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                WHERE a.InformeEntrevistaId = @id AND p.Correo IS NOT NULL", new { id });

        /// <summary>Informes vigentes de la orden de trabajo.</summary>
        public Transaction ListarInformesEntrevista<T>(RequestDT request, long otId) =>
            Paginar<T>(request, @"SELECT i.Id, i.OrdenTrabajoId AS OtId, o.Codigo AS CodigoOt, i.Titulo AS Nombre, i.HoraInicio, i.HoraFin, ti.Nombre AS TipoInforme,
                    tr.Nombre AS TipoReunion, i.Motivo, to_char(i.FechaReunion, 'DD/MM/YYYY') AS FechaReunion, to_char(i.FechaCreacion, 'DD/MM/YYYY HH24:MI') AS FechaCreacion,
                    i.Lugar AS LugarReunion, p.PrimerNombre || ' ' || p.PrimerApellido AS ElaboradoPor, 'Versión ' || i.Version AS Estado
                FROM InformeEntrevista i JOIN OrdenTrabajo o ON o.Id = i.OrdenTrabajoId JOIN InformeTipo ti ON ti.Id = i.TipoInformeId
                JOIN InformeTipoReunion tr ON tr.Id = i.TipoReunionId JOIN Usuario u ON u.Id = i.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                WHERE i.OrdenTrabajoId = @otId AND i.Vigente", new { otId });

        /// <summary>
        /// El informe con sus temas (TT), asistentes de la agencia (TA), clientes (TC) y compromisos (TCA) en las listas del modelo T.
        /// </summary>
        public Transaction Ver<T, TT, TA, TC, TCA>(long idInforme) =>
            Ejecutar(c =>
            {
                // Loads the header with the names of its meeting type, report type, department and
                // city through inner joins. A report lacking any of those rows therefore reads as
                // not existing. The aliases must match T's property names for Dapper to map them.
                var informe = c.QueryFirstOrDefault<T>(@"SELECT i.Id AS InformeId, i.OrdenTrabajoId AS OtId, i.Titulo, i.TipoReunionId, tr.Nombre AS TipoReunionNombre,
                        i.TipoInformeId, ti.Nombre AS TipoInformeNombre, to_char(i.FechaReunion, 'DD/MM/YYYY') AS FechaReunion, i.HoraInicio, i.HoraFin,
                        i.DepartamentoId AS DeptoId, d.Nombre AS DeptoNombre, i.CiudadId, ci.Nombre AS CiudadNombre, i.Lugar AS LugarReunion, i.InformacionGeneral,
                        to_char(i.FechaCreacion, 'DD/MM/YYYY HH24:MI') AS FechaHoraCreacion, i.Motivo, i.Nota, i.ArchivoPath
                    FROM InformeEntrevista i JOIN InformeTipoReunion tr ON tr.Id = i.TipoReunionId JOIN InformeTipo ti ON ti.Id = i.TipoInformeId
                    JOIN Departamento d ON d.Id = i.DepartamentoId JOIN Ciudad ci ON ci.Id = i.CiudadId WHERE i.Id = @idInforme", new { idInforme });
                if (informe == null)
                    return new Transaction { Message = "El informe no existe." };
                // T is only known at run time, so the lists are set through dynamic. T needs
                // ListaTemas, ListaAsistentes, ListaClientes, ListaCompromisosAgencia and
                // ListaCompromisosCliente, or the assignment throws at run time.
                dynamic modelo = informe;
                // Each child query orders by Id, which gives back the order in which Guardar
                // inserted the rows.
                modelo.ListaTemas = c.Query<TT>("SELECT Tema FROM InformeEntrevistaTema WHERE InformeEntrevistaId = @idInforme ORDER BY Id", new { idInforme }).ToList();
                modelo.ListaAsistentes = c.Query<TA>(@"SELECT u.Id, p.PrimerNombre || ' ' || p.PrimerApellido AS Nombre, a.Copia FROM InformeEntrevistaAsistente a
                    JOIN Usuario u ON u.Id = a.UsuarioId JOIN Persona p ON p.Id = u.PersonaId WHERE a.InformeEntrevistaId = @idInforme ORDER BY a.Id", new { idInforme }).ToList();
                modelo.ListaClientes = c.Query<TC>("SELECT Correo, Nombre, Copia FROM InformeEntrevistaCliente WHERE InformeEntrevistaId = @idInforme ORDER BY Id", new { idInforme }).ToList();
                // Agency commitments expose the user id as Id.
                modelo.ListaCompromisosAgencia = c.Query<TCA>(@"SELECT c.UsuarioId AS Id, p.PrimerNombre || ' ' || p.PrimerApellido AS Nombre, to_char(c.Fecha, 'DD/MM/YYYY') AS Fecha, c.Descripcion
                    FROM InformeEntrevistaCompromisoAgencia c JOIN Usuario u ON u.Id = c.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                    WHERE c.InformeEntrevistaId = @idInforme ORDER BY c.Id", new { idInforme }).ToList();
                // Client commitments reuse TCA but expose their own row id as Id, so Id means
                // something different in the two lists.
                modelo.ListaCompromisosCliente = c.Query<TCA>(@"SELECT Id, Nombre, to_char(Fecha, 'DD/MM/YYYY') AS Fecha, Descripcion FROM InformeEntrevistaCompromisoCliente
                    WHERE InformeEntrevistaId = @idInforme ORDER BY Id", new { idInforme }).ToList();
                return new Transaction { State = TransactionState.Ok, Result = informe };
            });
    }
}
