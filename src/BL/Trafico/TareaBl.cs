/*
 * Manages the tasks of work orders in PostgreSQL through Dapper: paged lists built on one shared
 * column set, a detail view, and writes that run inside a database transaction. The shared columns
 * compute the Editar, Responder and Finalizar flags from @UsuarioId, which list and detail queries
 * take from the session; each listed task then gets its directors and assigned users through the
 * Usuarios query. Creating and answering both insert through Insertar, which numbers the task from
 * its order and refuses closed orders, and then store users, files and art pieces through
 * GuardarDetalle. Cancelling and finishing are conditional UPDATEs whose affected-row count picks
 * the message.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Trafico.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BL.Trafico
{
    /// <summary>
    /// Tareas de las órdenes de trabajo: creación (con directores, asignados y archivos), respuesta, cancelación,
    /// finalización, cambios de fecha de entrega, status del cliente y las listas de cada usuario.
    /// Estados: 1 Pendiente, 2 Contestada, 3 Cancelada, 4 Finalizada; asignación: 1 Director, 2 Asignado.
    /// </summary>
    public class TareaBl : BaseBl
    {
        /// <summary>
        /// Display name template for a person alias, e.g. string.Format(Nombre, "pe") gives
        /// concat_ws(' ', pe.PrimerNombre, pe.PrimerApellido); concat_ws skips a null part.
        /// </summary>
        private const string Nombre = "concat_ws(' ', {0}.PrimerNombre, {0}.PrimerApellido)";

        /// <summary>Columnas de una tarea t (con su orden ot y quien la envió pe) y lo que el usuario @UsuarioId puede hacer con ella.</summary>
        private static readonly string Columnas = @"SELECT t.Id, t.OrdenTrabajoId, ot.Codigo AS OrdenTrabajo, t.Numero, t.Titulo, t.Descripcion,
                d.Nombre AS DepartamentoTrafico, t.DepartamentoTraficoId, tt.Nombre AS Tipo, tt.Nombre AS TipoTarea, t.TipoId, t.PresupuestoId,
                to_char(t.FechaEntrega, 'DD/MM/YYYY') AS FechaEntrega, to_char(t.HoraEntrega, 'FMHH12:MI AM') AS HoraEntrega,
                CASE t.EstadoId WHEN 1 THEN 'Pendiente' WHEN 2 THEN 'Contestada' WHEN 3 THEN 'Cancelada' ELSE 'Finalizada' END AS Estado, t.EstadoId,
                " + string.Format(Nombre, "pe") + @" AS EnviadaPor, t.UsuarioCreacionId AS EnviadaPorId, to_char(t.FechaHoraCreacion, 'DD/MM/YYYY HH24:MI') AS FechaHoraCreacion,
                to_char(t.FechaHoraCancelacion, 'DD/MM/YYYY HH24:MI') AS FechaHoraCancelacion, t.ObservacionesCancelacion,
                to_char(t.FechaHoraFinalizacion, 'DD/MM/YYYY HH24:MI') AS FechaHoraFinalizacion, t.ObservacionesFinalizacion,
                (SELECT COUNT(*) FROM TareaArchivo a WHERE a.TareaId = t.Id)::int AS TotalArchivos,
                (t.EstadoId = 1 AND t.UsuarioCreacionId = @UsuarioId) AS Editar,
                (t.EstadoId = 1 AND EXISTS (SELECT 1 FROM TareaUsuario tu WHERE tu.TareaId = t.Id AND tu.UsuarioId = @UsuarioId)) AS Responder,
                (t.EstadoId IN (1, 2) AND t.UsuarioCreacionId = @UsuarioId) AS Finalizar
            FROM Tarea t JOIN OrdenTrabajo ot ON ot.Id = t.OrdenTrabajoId JOIN DepartamentoTrafico d ON d.Id = t.DepartamentoTraficoId
            JOIN TipoTareaTrafico tt ON tt.Id = t.TipoId JOIN Usuario uc ON uc.Id = t.UsuarioCreacionId JOIN Persona pe ON pe.Id = uc.PersonaId";

        private static readonly string Usuarios = "SELECT tu.UsuarioId, " + string.Format(Nombre, "p") + @" AS Nombre,
                CASE tu.TipoAsignacionId WHEN 1 THEN 'Director' ELSE 'Asignado' END AS TipoAsignacion, tu.TipoAsignacionId, tu.Lectura,
                to_char(tu.FechaHoraLectura, 'DD/MM/YYYY HH24:MI') AS FechaHoraLectura
            FROM TareaUsuario tu JOIN Usuario u ON u.Id = tu.UsuarioId JOIN Persona p ON p.Id = u.PersonaId WHERE tu.TareaId = @TareaId ORDER BY tu.TipoAsignacionId, 2";

        /// <summary>
        /// Parse templates for a named parameter: dates as DD/MM/YYYY text and hours as 12-hour
        /// text with AM or PM, the latter cast to time.
        /// </summary>
        private const string Fecha = "to_date(@{0}, 'DD/MM/YYYY')";
        private const string Hora = "CAST(to_timestamp(@{0}, 'HH12:MI AM') AS time)";

        public TareaBl(SesionModel sesion = null) : base(sesion) { }

        private long UsuarioId => _sesion?.Id ?? 0;

        /// <summary>Pone el valor en la propiedad del modelo si la tiene (los modelos de cada página tienen partes distintas).</summary>
        private static void Poner(object modelo, string propiedad, object valor) =>
            modelo.GetType().GetProperty(propiedad)?.SetValue(modelo, valor);

        /// <summary>Una página de tareas; a cada una se le ponen sus usuarios.</summary>
        private Transaction ListarConUsuarios<T, U>(RequestDT request, string donde, object parametros)
        {
            // Copies the caller's parameters and adds UsuarioId, which the permission columns and
            // the DelUsuario filter need.
            var p = new DynamicParameters(parametros);
            p.Add("UsuarioId", UsuarioId);
            // Columnas ends with its joins, so donde must begin with WHERE.
            var transaction = Paginar<T>(request, Columnas + " " + donde, p);
            if (transaction.State != TransactionState.Ok)
                return transaction;
            // A failed page is returned untouched; otherwise rows are read by reflection, so T
            // needs an Id castable to long, and Usuarios is set only when T has that property, one
            // query per row.
            return Ejecutar(c =>
            {
                foreach (var fila in (IEnumerable)transaction.Result)
                    Poner(fila, "Usuarios", c.Query<U>(Usuarios, new { TareaId = (long)fila.GetType().GetProperty("Id").GetValue(fila) }).ToList());
                return transaction;
            });
        }

        /// <summary>
        /// A null filter is skipped through the CAST(... AS bigint) IS NULL test, which gives
        /// PostgreSQL a type for the null; e.g. tareaEstadoId 2 keeps only the order's answered
        /// tasks.
        /// </summary>
        public Transaction Listar<T, U>(long ordenTrabajoId, RequestDT request, long? tareaTipoCreacionId, long? tareaEstadoId) =>
            ListarConUsuarios<T, U>(request, @"WHERE t.OrdenTrabajoId = @ordenTrabajoId AND (CAST(@tareaTipoCreacionId AS bigint) IS NULL OR t.TipoCreacionId = @tareaTipoCreacionId)
                AND (CAST(@tareaEstadoId AS bigint) IS NULL OR t.EstadoId = @tareaEstadoId)", new { ordenTrabajoId, tareaTipoCreacionId, tareaEstadoId });

        /// <summary>Tareas pendientes donde el usuario es director o asignado (del tipo pedido).</summary>
        public Transaction ListarPendientes<T, U>(RequestDT request, long? tipoAsignacionId) =>
            ListarConUsuarios<T, U>(request, "WHERE t.EstadoId = 1 AND " + DelUsuario, new { tipoAsignacionId });

        /// <summary>Tareas contestadas o finalizadas donde el usuario es director o asignado.</summary>
        public Transaction ListarContestadas<T, U>(RequestDT request, long? tipoAsignacionId) =>
            ListarConUsuarios<T, U>(request, "WHERE t.EstadoId IN (2, 4) AND " + DelUsuario, new { tipoAsignacionId });

        /// <summary>Tareas que el usuario envió (asignó a otros), con los usuarios del tipo pedido.</summary>
        public Transaction ListarAsignadas<T, U>(RequestDT request, long? tipoAsignacionId) =>
            ListarConUsuarios<T, U>(request, @"WHERE t.UsuarioCreacionId = @UsuarioId AND (CAST(@tipoAsignacionId AS bigint) IS NULL
                OR EXISTS (SELECT 1 FROM TareaUsuario tu WHERE tu.TareaId = t.Id AND tu.TipoAsignacionId = @tipoAsignacionId))", new { tipoAsignacionId });

        /// <summary>
        /// Shared filter: the session user is one of the task's users and, when tipoAsignacionId is
        /// given, of that type (1 director, 2 assigned). As a const it is fixed at compile time, so
        /// declaring it after its users is harmless.
        /// </summary>
        private const string DelUsuario = @"EXISTS (SELECT 1 FROM TareaUsuario tu WHERE tu.TareaId = t.Id AND tu.UsuarioId = @UsuarioId
                AND (CAST(@tipoAsignacionId AS bigint) IS NULL OR tu.TipoAsignacionId = @tipoAsignacionId))";

        /// <summary>Directores (responsables) activos del departamento de tráfico.</summary>
        public Transaction ListarDirectoresPorDepartamentoTrafico<T>(long departamentoTraficoId, RequestDT request) =>
            Paginar<T>(request, "SELECT u.Id AS UsuarioId, " + string.Format(Nombre, "p") + @" AS Nombre, 'Director' AS TipoAsignacion, 1 AS TipoAsignacionId
                FROM UsuarioResponsable r JOIN Usuario u ON u.Id = r.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                WHERE r.DepartamentoTraficoId = @departamentoTraficoId AND r.Estado AND u.Estado", new { departamentoTraficoId });

        /// <summary>Usuarios asignados al usuario de la sesión en el departamento de tráfico.</summary>
        public Transaction ListarAsignadosPorDepartamentoTrafico<T>(long departamentoTraficoId, RequestDT request) =>
            Paginar<T>(request, "SELECT u.Id AS UsuarioId, " + string.Format(Nombre, "p") + @" AS Nombre, 'Asignado' AS TipoAsignacion, 2 AS TipoAsignacionId
                FROM UsuarioAsignado a JOIN Usuario u ON u.Id = a.UsuarioAsignadoId JOIN Persona p ON p.Id = u.PersonaId
                WHERE a.DepartamentoTraficoId = @departamentoTraficoId AND a.UsuarioId = @UsuarioId AND a.Estado AND u.Estado",
                new { departamentoTraficoId, UsuarioId });

        /// <summary>
        /// Same user query with its ORDER BY removed, bound to the task Id as TareaId.
        /// </summary>
        public Transaction ListarUsuariosAsignadosTarea<T>(long id, RequestDT request) =>
            Paginar<T>(request, Usuarios.Replace(" ORDER BY tu.TipoAsignacionId, 2", ""), new { TareaId = id });

        /// <summary>Una tarea con sus usuarios, archivos y piezas de arte; marcarLectura marca que el usuario la leyó.</summary>
        public Transaction Consultar<T, U, A, P>(long id, bool marcarLectura) =>
            Ejecutar(c =>
            {
                // Binding the session UsuarioId computes the permission flags for this viewer; an
                // unknown Id returns before anything is written.
                var modelo = c.QueryFirstOrDefault<T>(Columnas + " WHERE t.Id = @id", new { id, UsuarioId });
                if (modelo == null)
                    return new Transaction { Message = "La tarea no existe." };
                // Runs before the users are loaded, so the returned Usuarios already show this
                // read; NOT Lectura keeps the first read time on later views.
                if (marcarLectura)
                    c.Execute("UPDATE TareaUsuario SET Lectura = true, FechaHoraLectura = now() WHERE TareaId = @id AND UsuarioId = @UsuarioId AND NOT Lectura", new { id, UsuarioId });
                // Files are read once and used both for the list and for ArchivosCount.
                var archivos = c.Query<A>("SELECT Nombre, Path FROM TareaArchivo WHERE TareaId = @id ORDER BY Id", new { id }).ToList();
                Poner(modelo, "Usuarios", c.Query<U>(Usuarios, new { TareaId = id }).ToList());
                Poner(modelo, "Archivos", archivos);
                Poner(modelo, "ArchivosCount", archivos.Count);
                // Art pieces come with their names and are ordered by insertion Id.
                Poner(modelo, "PiezasArte", c.Query<P>(@"SELECT pa.Nombre AS PiezaArte, tp.PiezaArteId, tp.Cantidad FROM TareaPiezaArte tp
                    JOIN PiezaArte pa ON pa.Id = tp.PiezaArteId WHERE tp.TareaId = @id ORDER BY tp.Id", new { id }).ToList());
                return new Transaction { State = TransactionState.Ok, Result = modelo };
            });

        /// <summary>
        /// Returns only the task's Id and its number.
        /// </summary>
        public Transaction ConsultarNumero<T>(long id) =>
            ConsultarUno<T>("SELECT Id AS TareaId, Numero FROM Tarea WHERE Id = @id", new { id });

        /// <summary>Datos del correo de una tarea nueva.</summary>
        public Transaction ConsutarDatos<T>(long id) =>
            ConsultarUno<T>(@"SELECT ot.Codigo AS OrdenTrabajoCodigo, t.Numero, t.Titulo, t.Descripcion, to_char(t.FechaEntrega, 'DD/MM/YYYY') AS FechaEntrega,
                to_char(t.HoraEntrega, 'FMHH12:MI AM') AS HoraEntrega, e.NombreComercial AS Empresa, c.NombreComercial AS Cliente, cp.Nombre AS Producto,
                " + string.Format(Nombre, "pe") + @" AS EnviadoPor, to_char(t.FechaHoraCreacion, 'DD/MM/YYYY HH24:MI') AS FechaHora
                FROM Tarea t JOIN OrdenTrabajo ot ON ot.Id = t.OrdenTrabajoId LEFT JOIN Empresa e ON e.Id = ot.EmpresaId LEFT JOIN Cliente c ON c.Id = ot.ClienteId
                LEFT JOIN ClienteProducto cp ON cp.Id = ot.ProductoId JOIN Usuario u ON u.Id = t.UsuarioCreacionId JOIN Persona pe ON pe.Id = u.PersonaId
                WHERE t.Id = @id", new { id });

        /// <summary>
        /// Same file query as the detail view, ordered by insertion Id.
        /// </summary>
        public Transaction LIstarArchivos<T>(long id) =>
            ConsultarLista<T>("SELECT Nombre, Path FROM TareaArchivo WHERE TareaId = @id ORDER BY Id", new { id });

        /// <summary>Los directores y asignados de una tarea (ambos se requieren: a cada uno se le envía el correo).</summary>
        private static string ValidarUsuarios(List<long> responsables, List<long> asignados) =>
            responsables == null || responsables.Count == 0 || asignados == null || asignados.Count == 0
                ? "Debes escoger al menos un director y un asignado." : null;

        /// <summary>
        /// Una tarea nueva (los datos de Insertar) con sus directores, asignados y archivos; la tarea que aprueba un presupuesto lo deja
        /// aprobado por el cliente (estado 5). 0 si la orden está cerrada.
        /// </summary>
        internal static long CrearNueva(IDbConnection c, IDbTransaction tx, object datos, long? presupuestoId, List<long> responsables, List<long> asignados,
            List<SelraVia.Helpers.FileP> archivos)
        {
            // A 0 means the order is missing or not open; nothing more is written, and the caller
            // decides whether to commit.
            var id = Insertar(c, tx, datos);
            if (id == 0)
                return 0;
            // Tasks made here carry users and files but no art pieces.
            GuardarDetalle(c, tx, id, responsables, asignados, archivos, null);
            // Moves the budget from state 3 to 5 and leaves a budget in any other state as it is;
            // it runs inside tx, so it is undone if the caller does not commit.
            if (presupuestoId != null)
                c.Execute("UPDATE Presupuesto SET EstadoPresupuestoId = 5 WHERE Id = @presupuestoId AND EstadoPresupuestoId = 3", new { presupuestoId }, tx);
            return id;
        }

        private static void GuardarDetalle(IDbConnection c, IDbTransaction tx, long tareaId, List<long> responsables, List<long> asignados,
            List<SelraVia.Helpers.FileP> archivos, IEnumerable<TareaPiezaArteViewModel> piezas)
        {
            // Dapper runs the INSERT once per element, directors with type 1 and assigned users
            // with type 2; a null list inserts nothing, and ON CONFLICT DO NOTHING skips any row
            // that would break a constraint, so users already on the task are not doubled.
            c.Execute("INSERT INTO TareaUsuario (TareaId, UsuarioId, TipoAsignacionId) VALUES (@tareaId, @u, @tipo) ON CONFLICT DO NOTHING",
                (responsables ?? new List<long>()).Select(u => new { tareaId, u, tipo = 1 })
                .Concat((asignados ?? new List<long>()).Select(u => new { tareaId, u, tipo = 2 })), tx);
            // Each file is stored under its OriginalName, or its Name when that is null.
            c.Execute("INSERT INTO TareaArchivo (TareaId, Nombre, Path) VALUES (@tareaId, @Nombre, @Path)",
                (archivos ?? new List<SelraVia.Helpers.FileP>()).Select(a => new { tareaId, Nombre = a.OriginalName ?? a.Name, a.Path }), tx);
            // Keeps only pieces with a positive Id and quantity, e.g. a piece with Cantidad 0 is
            // not stored.
            c.Execute("INSERT INTO TareaPiezaArte (TareaId, PiezaArteId, Cantidad) VALUES (@tareaId, @PiezaArteId, @Cantidad)",
                (piezas ?? new TareaPiezaArteViewModel[0]).Where(p => p.PiezaArteId > 0 && p.Cantidad > 0).Select(p => new { tareaId, p.PiezaArteId, p.Cantidad }), tx);
        }

        /// <summary>Inserta la tarea en una orden abierta; su número es el código de la orden y el consecutivo de sus tareas.</summary>
        private static long Insertar(IDbConnection c, IDbTransaction tx, object datos) =>
            c.QuerySingleOrDefault<long?>(@"INSERT INTO Tarea (OrdenTrabajoId, TareaOrigenId, Numero, TipoCreacionId, DepartamentoTraficoId, TipoId, Titulo, Descripcion,
                    FechaEntrega, HoraEntrega, PresupuestoId, UsuarioCreacionId)
                SELECT ot.Id, @TareaOrigenId, ot.Codigo || '-' || ((SELECT COUNT(*) FROM Tarea x WHERE x.OrdenTrabajoId = ot.Id) + 1), @TipoCreacionId,
                    @DepartamentoTraficoId, @TipoId, @Titulo, @Descripcion, " + string.Format(Fecha, "FechaEntrega") + ", " + string.Format(Hora, "HoraEntrega") + @",
                    @PresupuestoId, @UsuarioId
                FROM OrdenTrabajo ot WHERE ot.Id = @OrdenTrabajoId AND ot.EstadoId = 1 RETURNING Id", datos, tx) ?? 0;

        public Transaction Crear(TareaCrearViewModel model) =>
            Ejecutar(c =>
            {
                // Validated before a transaction is opened, so a missing director or assigned user
                // writes nothing.
                var error = ValidarUsuarios(model.ListaResponsables, model.ListaAsignados);
                if (error != null)
                    return new Transaction { Message = error };
                // Returning before Commit disposes the transaction uncommitted, which rolls back
                // every statement run in it.
                using (var tx = c.BeginTransaction())
                {
                    // TipoCreacionId 1 with no origin task, whereas Responder inserts type 2 with
                    // the original task's Id.
                    var id = CrearNueva(c, tx, new { model.OrdenTrabajoId, TareaOrigenId = (long?)null, TipoCreacionId = 1, model.DepartamentoTraficoId, model.TipoId,
                        model.Titulo, model.Descripcion, model.FechaEntrega, model.HoraEntrega, model.PresupuestoId, UsuarioId },
                        model.PresupuestoId, model.ListaResponsables, model.ListaAsignados, model.ListaArchivos);
                    // A closed order leaves nothing written, because Insertar inserted no row.
                    if (id == 0)
                        return new Transaction { Message = "La orden de trabajo se encuentra cerrada" };
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Result = id, Message = "Tarea creada correctamente." };
                }
            });

        /// <summary>Responde una tarea pendiente: la respuesta es una tarea nueva de la misma orden y la original queda contestada.</summary>
        public Transaction Responder(TareaResponderViewModel model) =>
            Ejecutar(c =>
            {
                var error = ValidarUsuarios(model.ListaResponsables, model.ListaAsignados);
                if (error != null)
                    return new Transaction { Message = error };
                using (var tx = c.BeginTransaction())
                {
                    // Marking the original answered first, guarded by EstadoId = 1, means only a
                    // pending task can be answered; a closed order found later returns before
                    // Commit and undoes this update.
                    if (c.Execute("UPDATE Tarea SET EstadoId = 2 WHERE Id = @Id AND EstadoId = 1", new { model.Id }, tx) == 0)
                        return new Transaction { Message = "La tarea no está pendiente." };
                    // Calls Insertar directly instead of CrearNueva, because an answer also stores
                    // art pieces.
                    var id = Insertar(c, tx, new { model.OrdenTrabajoId, TareaOrigenId = (long?)model.Id, TipoCreacionId = 2, model.DepartamentoTraficoId, model.TipoId,
                        model.Titulo, model.Descripcion, model.FechaEntrega, model.HoraEntrega, model.PresupuestoId, UsuarioId });
                    if (id == 0)
                        return new Transaction { Message = "La orden de trabajo se encuentra cerrada" };
                    // Copies the list so the model's own list is not changed; the single piece is
                    // added only when both its Id and quantity are set, e.g. two listed pieces
                    // plus those fields give three.
                    var piezas = (model.ListaPiezasArte ?? new List<TareaPiezaArteViewModel>()).ToList();
                    if (model.PiezaArteId != null && model.CantidadPiezaArte != null)
                        piezas.Add(new TareaPiezaArteViewModel { PiezaArteId = model.PiezaArteId.Value, Cantidad = model.CantidadPiezaArte.Value });
                    GuardarDetalle(c, tx, id, model.ListaResponsables, model.ListaAsignados, model.ListaArchivos, piezas);
                    // Same budget step as CrearNueva: only a budget in state 3 moves to 5.
                    if (model.PresupuestoId != null)
                        c.Execute("UPDATE Presupuesto SET EstadoPresupuestoId = 5 WHERE Id = @PresupuestoId AND EstadoPresupuestoId = 3", new { model.PresupuestoId }, tx);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Result = id, Message = "Tarea respondida correctamente." };
                }
            });

        /// <summary>
        /// Only a pending task can be cancelled; the time and the observations are stored with it.
        /// </summary>
        public Transaction Cancelar(TareaCancelarViewModel model) =>
            CambiarEstado(@"UPDATE Tarea SET EstadoId = 3, FechaHoraCancelacion = now(), ObservacionesCancelacion = @Observaciones
                WHERE Id = @Id AND EstadoId = 1", new { model.Id, model.Observaciones }, "Tarea cancelada correctamente.", "Solo se puede cancelar una tarea pendiente.");

        /// <summary>
        /// A pending or answered task can be finished; a cancelled or finished one is left as it
        /// is.
        /// </summary>
        public Transaction Finalizar(TareaFinalizarViewModel model) =>
            CambiarEstado(@"UPDATE Tarea SET EstadoId = 4, FechaHoraFinalizacion = now(), ObservacionesFinalizacion = @Observaciones
                WHERE Id = @Id AND EstadoId IN (1, 2)", new { model.Id, model.Observaciones }, "Tarea finalizada correctamente.", "La tarea ya está cancelada o finalizada.");

        /// <summary>
        /// Runs the UPDATE without an explicit transaction; zero rows means the task is missing or
        /// its state does not allow the change.
        /// </summary>
        private static Transaction CambiarEstado(string sql, object datos, string mensaje, string mensajeError) =>
            Ejecutar(c => c.Execute(sql, datos) == 0
                ? new Transaction { Message = mensajeError }
                : new Transaction { State = TransactionState.Ok, Message = mensaje });

        /// <summary>Cambia la fecha y hora de entrega (se guarda el cambio) y suma los directores/asignados escogidos; la orden debe estar abierta.</summary>
        public Transaction EditarFechaHoraEntrega(TareaEditarFechaHoraEntregaViewModel model) =>
            Ejecutar(c =>
            {
                // Both lists are required even though the users are only added to the task.
                var error = ValidarUsuarios(model.ListaResponsables, model.ListaAsignados);
                if (error != null)
                    return new Transaction { Message = error };
                using (var tx = c.BeginTransaction())
                {
                    var datos = new { model.Id, model.FechaEntregaNueva, model.HoraEntregaNueva, model.Observaciones, UsuarioId };
                    // The history row copies the old date and hour from the task before the UPDATE
                    // below, so these statements must keep their order; the join also requires an
                    // open order, and zero rows (missing task or closed order) returns before
                    // Commit.
                    if (c.Execute(@"INSERT INTO TareaCambioFechaHoraEntrega (TareaId, FechaAntigua, HoraAntigua, FechaNueva, HoraNueva, Observaciones, UsuarioId)
                        SELECT t.Id, t.FechaEntrega, t.HoraEntrega, " + string.Format(Fecha, "FechaEntregaNueva") + ", " + string.Format(Hora, "HoraEntregaNueva") + @", @Observaciones, @UsuarioId
                        FROM Tarea t JOIN OrdenTrabajo ot ON ot.Id = t.OrdenTrabajoId WHERE t.Id = @Id AND ot.EstadoId = 1", datos, tx) == 0)
                        return new Transaction { Message = "La orden de trabajo se encuentra cerrada" };
                    // Uses the same parse templates as the history row, so the task and its
                    // history hold identical new values.
                    c.Execute("UPDATE Tarea SET FechaEntrega = " + string.Format(Fecha, "FechaEntregaNueva") + ", HoraEntrega = " + string.Format(Hora, "HoraEntregaNueva") + " WHERE Id = @Id", datos, tx);
                    // Adds the chosen users to the task; ON CONFLICT skips anyone already on it,
                    // and no files or pieces are passed.
                    GuardarDetalle(c, tx, model.Id, model.ListaResponsables, model.ListaAsignados, null, null);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Fecha y hora de entrega cambiadas correctamente." };
                }
            });

        /// <summary>
        /// Each change with its old and new values, formatted like Columnas, and the name of the
        /// user who made it.
        /// </summary>
        public Transaction ListarCambiosFechaHoraEntrega<T>(long tareaId, RequestDT request) =>
            Paginar<T>(request, @"SELECT ca.Id, ca.TareaId, t.Numero, to_char(ca.FechaAntigua, 'DD/MM/YYYY') AS FechaAntigua, to_char(ca.HoraAntigua, 'FMHH12:MI AM') AS HoraAntigua,
                to_char(ca.FechaNueva, 'DD/MM/YYYY') AS FechaNueva, to_char(ca.HoraNueva, 'FMHH12:MI AM') AS HoraNueva, ca.Observaciones,
                " + string.Format(Nombre, "p") + @" AS NombreModificador, to_char(ca.FechaHora, 'DD/MM/YYYY HH24:MI') AS FechaHoraModificacion
                FROM TareaCambioFechaHoraEntrega ca JOIN Tarea t ON t.Id = ca.TareaId JOIN Usuario u ON u.Id = ca.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                WHERE ca.TareaId = @tareaId", new { tareaId });

        /// <summary>
        /// Client status entries of a task with the status name and the name of the user who
        /// created each one.
        /// </summary>
        public Transaction ListaStatusCliente<T>(long tareaId, RequestDT request) =>
            Paginar<T>(request, @"SELECT s.Id, sc.Nombre AS StatusCliente, s.Observaciones, to_char(s.FechaEntrega, 'DD/MM/YYYY') AS FechaEntrega,
                " + string.Format(Nombre, "p") + @" AS NombreCreador, to_char(s.FechaHora, 'DD/MM/YYYY HH24:MI') AS FechaHoraCreacion
                FROM TareaStatus s JOIN TareaStatusCliente sc ON sc.Id = s.StatusClienteId JOIN Usuario u ON u.Id = s.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                WHERE s.TareaId = @tareaId", new { tareaId });

        /// <summary>
        /// The date is parsed with the same DD/MM/YYYY template, and the author is the session user
        /// rather than a value from the model.
        /// </summary>
        public Transaction CrearStatusCliente(CrearTareaStatusClienteViewModel model) =>
            Guardar(@"INSERT INTO TareaStatus (TareaId, StatusClienteId, FechaEntrega, Observaciones, UsuarioId)
                VALUES (@TareaId, @StatusClienteId, " + string.Format(Fecha, "FechaEntrega") + ", @Observaciones, @UsuarioId)",
                new { model.TareaId, model.StatusClienteId, model.FechaEntrega, model.Observaciones, UsuarioId }, "Status del cliente registrado correctamente.");
    }
}
