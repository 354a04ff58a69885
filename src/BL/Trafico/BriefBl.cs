/*
 * Stores and reads briefs attached to work orders: the filled-in questionnaire answers, the
 * attached files, successive versions and an optional task created with them. Crear and
 * CrearVersion each open one database transaction. Inside it they write the BriefOt row, then
 * GuardarDetalle's answers and files, then call CrearTarea when a task is requested. A refused
 * task returns before Commit, so nothing is kept. Versions are chained through BriefOrigenId, and
 * only a row flagged Vigente is listed by ListarBrief or can be superseded.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Trafico.Models;
using SelraVia.Helpers;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BL.Trafico
{
    /// <summary>
    /// Briefs de una orden de trabajo: el cuestionario (GesBrief) de una unidad de la empresa diligenciado, sus archivos,
    /// sus versiones (la anterior deja de estar vigente) y la tarea que se crea con él.
    /// </summary>
    public class BriefBl : BaseBl
    {
        private const string Fecha = "to_date(@{0}, 'DD/MM/YYYY')";

        public BriefBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Briefs activos de las unidades de negocio de la empresa.</summary>
        public Transaction ListarGesBriefEmpresa<T>(long idEmpresa) =>
            ConsultarLista<T>(@"SELECT CAST(b.Id AS text) AS Value, b.Nombre || ' (' || un.Nombre || ')' AS Text FROM GesBrief b
                JOIN UnidadNegocio un ON un.Id = b.UnidadNegocioId WHERE un.EmpresaId = @idEmpresa AND b.Estado AND un.Estado ORDER BY 2", new { idEmpresa });

        /// <summary>Preguntas del brief (GesBrief) en su orden.</summary>
        public Transaction Preguntas<T>(long id) =>
            ConsultarLista<T>(@"SELECT p.Id, p.Pregunta, p.TipoPreguntaBriefId AS TipoPreguntaId, t.Nombre AS TipoPregunta, p.Descripcion, p.Opciones, p.GesBriefId AS IdBrief
                FROM GesBriefPregunta p JOIN TipoPreguntaBrief t ON t.Id = p.TipoPreguntaBriefId WHERE p.GesBriefId = @id ORDER BY p.Id", new { id });

        /// <summary>Briefs vigentes (última versión) de la orden, con la ruta de su primer archivo.</summary>
        public Transaction ListarBrief<T>(RequestDT request, long otId) =>
            Paginar<T>(request, @"SELECT b.Id AS BriefId, b.OrdenTrabajoId AS OtId, ot.EmpresaId, b.Producto, b.DesarrolladoPor,
                    to_char(b.FechaElaboracion, 'DD/MM/YYYY') AS FechaCreacion, to_char(b.FechaEntrega, 'DD/MM/YYYY') AS FechaEntrega,
                    (SELECT a.Path FROM BriefOtArchivo a WHERE a.BriefOtId = b.Id ORDER BY a.Id LIMIT 1) AS RutaArchivo
                FROM BriefOt b JOIN OrdenTrabajo ot ON ot.Id = b.OrdenTrabajoId
                WHERE b.OrdenTrabajoId = @otId AND b.Vigente", new { otId });

        /// <summary>Un brief con sus datos; todasLasPreguntas pone en ListaPreguntasRespuesta cada pregunta de su cuestionario con la respuesta dada.</summary>
        public Transaction Ver<T, P>(long idBrief, bool todasLasPreguntas) =>
            Ejecutar(c =>
            {
                // The brief header is read first; its GesBriefId decides which questions the
                // second query returns.
                var modelo = c.QueryFirstOrDefault<T>(@"SELECT b.Id AS BriefId, b.GesBriefId, b.OrdenTrabajoId AS OtId, ot.EmpresaId, ot.Codigo, g.Nombre, b.Producto, b.DesarrolladoPor,
                        to_char(b.FechaElaboracion, 'DD/MM/YYYY') AS FechaCreacion, to_char(b.FechaEntrega, 'DD/MM/YYYY') AS FechaEntrega
                    FROM BriefOt b JOIN OrdenTrabajo ot ON ot.Id = b.OrdenTrabajoId JOIN GesBrief g ON g.Id = b.GesBriefId WHERE b.Id = @idBrief", new { idBrief });
                // A missing brief yields a Transaction with only a message and no Ok state, and
                // the question query is skipped.
                if (modelo == null)
                    return new Transaction { Message = "El brief no existe." };
                // The LEFT JOIN lists every question of the brief's questionnaire. With
                // todasLasPreguntas false, the r.Id IS NOT NULL test keeps only answered
                // questions, so an unanswered question appears, with a null Respuesta, only in the
                // full list.
                var preguntas = c.Query<P>(@"SELECT b.Id AS BriefId, p.Id AS IdPregunta, p.Pregunta, r.Respuesta, p.TipoPreguntaBriefId AS TipoPreguntaId, t.Nombre AS TipoPregunta, p.Opciones
                    FROM BriefOt b JOIN GesBriefPregunta p ON p.GesBriefId = b.GesBriefId JOIN TipoPreguntaBrief t ON t.Id = p.TipoPreguntaBriefId
                    LEFT JOIN BriefOtRespuesta r ON r.BriefOtId = b.Id AND r.GesBriefPreguntaId = p.Id
                    WHERE b.Id = @idBrief AND (@todasLasPreguntas OR r.Id IS NOT NULL) ORDER BY p.Id", new { idBrief, todasLasPreguntas }).ToList();
                // The answers are attached by reflection. A T without a ListaPreguntasRespuesta
                // property still gets its header data, and the list is silently dropped.
                modelo.GetType().GetProperty("ListaPreguntasRespuesta")?.SetValue(modelo, preguntas);
                return new Transaction { State = TransactionState.Ok, Result = modelo };
            });

        public Transaction Crear(CrearBriefOtViewModel m) =>
            Ejecutar(c =>
            {
                // The brief row, answers, files and task share this transaction. Leaving the using
                // block without Commit rolls all of them back when the transaction is disposed.
                using (var tx = c.BeginTransaction())
                {
                    var id = c.ExecuteScalar<long>(@"INSERT INTO BriefOt (OrdenTrabajoId, GesBriefId, Producto, DesarrolladoPor, FechaElaboracion, FechaEntrega, UsuarioId)
                        VALUES (@OtId, @UnidadNegocioId, @Producto, @DesarrolladoPor, " + string.Format(Fecha, "FechaElaboracion") + ", " + string.Format(Fecha, "FechaEntrega") + @", @UsuarioId)
                        RETURNING Id", new { m.OtId, m.UnidadNegocioId, m.Producto, m.DesarrolladoPor, m.FechaElaboracion, m.FechaEntrega, m.UsuarioId }, tx);
                    GuardarDetalle(c, tx, id, m.ListaRtaBrief, m.ListaArchivos);
                    // If CrearTarea refuses the task, the method returns before Commit, so the
                    // brief and the answers inserted above are discarded too.
                    if (m.existeTarea && !CrearTarea(c, tx, id, m.OtId, m.DeptoId, m.TareaId, m.Titulo, m.Descripcion, m.Fecha, m.Hora, m.PresupuestoId, m.UsuarioId,
                        m.ListaDirectores, m.ListaEjecutivos, m.ListaArchivosTarea))
                        return new Transaction { Message = "La orden de trabajo se encuentra cerrada" };
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Brief creado correctamente.", Result = id };
                }
            });

        /// <summary>Nueva versión del brief: sus respuestas, sus archivos (los de la anterior y los nuevos) y el motivo; la anterior deja de estar vigente.</summary>
        public Transaction CrearVersion(CrearVersionBriefViewModel m)
        {
            // Both the reason and the update date are checked before any connection is used.
            if (string.IsNullOrWhiteSpace(m.Observacion) || string.IsNullOrWhiteSpace(m.FechaActualizacion))
                return new Transaction { Message = "Debe diligenciar los campos obligatorios." };
            return Ejecutar(c =>
            {
                using (var tx = c.BeginTransaction())
                {
                    // One statement both retires the old version and copies it. The CTE clears
                    // Vigente on the given brief only if it is still current and returns its row.
                    // The INSERT then builds the next version from that row: for example, Version
                    // 2 becomes 3, with BriefOrigenId pointing at the old id. A null Producto,
                    // DesarrolladoPor or FechaEntrega keeps the old value, since to_date of null
                    // is null. FechaElaboracion is always carried over.
                    var id = c.QueryFirstOrDefault<long?>(@"WITH anterior AS (UPDATE BriefOt SET Vigente = false WHERE Id = @BriefId AND Vigente RETURNING *)
                        INSERT INTO BriefOt (OrdenTrabajoId, GesBriefId, BriefOrigenId, Version, Producto, DesarrolladoPor, FechaElaboracion, FechaEntrega, Observacion, FechaActualizacion, UsuarioId)
                        SELECT a.OrdenTrabajoId, a.GesBriefId, a.Id, a.Version + 1, COALESCE(@Producto, a.Producto), COALESCE(@DesarrolladoPor, a.DesarrolladoPor), a.FechaElaboracion,
                            COALESCE(" + string.Format(Fecha, "FechaEntrega") + ", a.FechaEntrega), @Observacion, " + string.Format(Fecha, "FechaActualizacion") + @", @UsuarioId
                        FROM anterior a RETURNING Id", new { m.BriefId, m.Producto, m.DesarrolladoPor, m.FechaEntrega, m.Observacion, m.FechaActualizacion, m.UsuarioId }, tx);
                    // No id comes back when the brief does not exist or was already superseded,
                    // because the CTE then updates nothing and the SELECT has no source row.
                    if (id == null)
                        return new Transaction { Message = "El brief no existe o ya tiene una versión más reciente." };
                    // The previous version's files are copied onto the new id, in their original
                    // order, before the newly uploaded files are added.
                    c.Execute("INSERT INTO BriefOtArchivo (BriefOtId, Nombre, Path) SELECT @id, Nombre, Path FROM BriefOtArchivo WHERE BriefOtId = @BriefId ORDER BY Id",
                        new { id, m.BriefId }, tx);
                    GuardarDetalle(c, tx, id.Value, m.ListaRtaBrief, m.ListaArchivos);
                    if (m.existeTarea && !CrearTarea(c, tx, id.Value, m.OtId, m.DeptoId, m.TareaId, m.Titulo, m.Descripcion, m.Fecha, m.Hora, m.PresupuestoId, m.UsuarioId,
                        m.ListaDirectores, m.ListaEjecutivos, m.ListaArchivosTarea))
                        return new Transaction { Message = "La orden de trabajo se encuentra cerrada" };
                    // The version number was computed in SQL, so it is read back inside the same
                    // transaction for the success message.
                    var version = c.ExecuteScalar<int>("SELECT Version FROM BriefOt WHERE Id = @id", new { id }, tx);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Versión " + version + " del brief creada correctamente.", Result = id };
                }
            });
        }

        /// <summary>Las respuestas dadas y los archivos del brief.</summary>
        private static void GuardarDetalle(IDbConnection c, IDbTransaction tx, long id, List<CrearBriefOtViewModel.ListaBrief> respuestas, List<FileP> archivos)
        {
            // Dapper runs the INSERT once per element of the sequence. Answers with question id 0
            // or blank text are skipped, and a null list inserts nothing.
            c.Execute("INSERT INTO BriefOtRespuesta (BriefOtId, GesBriefPreguntaId, Respuesta) VALUES (@id, @preguntaid, @respuesta)",
                (respuestas ?? new List<CrearBriefOtViewModel.ListaBrief>()).Where(r => r.preguntaid != 0 && !string.IsNullOrWhiteSpace(r.respuesta))
                .Select(r => new { id, r.preguntaid, r.respuesta }), tx);
            // Each file is stored under its OriginalName, or under its Name when OriginalName is
            // null.
            c.Execute("INSERT INTO BriefOtArchivo (BriefOtId, Nombre, Path) VALUES (@id, @Nombre, @Path)",
                (archivos ?? new List<FileP>()).Select(a => new { id, Nombre = a.OriginalName ?? a.Name, a.Path }), tx);
        }

        /// <summary>La tarea del brief en la orden (abierta), con sus directores, ejecutivos (asignados) y archivos; false si la orden está cerrada.</summary>
        private static bool CrearTarea(IDbConnection c, IDbTransaction tx, long briefId, long otId, long deptoId, long tipoId, string titulo, string descripcion,
            string fecha, string hora, long? presupuestoId, long? usuarioId, List<long> directores, List<long> ejecutivos, List<FileP> archivos)
        {
            // Both a new brief and a new version create their task through TareaBl.CrearNueva
            // within the caller's transaction. The presupuesto id is passed both inside the row
            // data and as a separate argument.
            var tareaId = TareaBl.CrearNueva(c, tx, new { OrdenTrabajoId = otId, TareaOrigenId = (long?)null, TipoCreacionId = 1, DepartamentoTraficoId = deptoId, TipoId = tipoId,
                Titulo = titulo, Descripcion = descripcion, FechaEntrega = fecha, HoraEntrega = hora, PresupuestoId = presupuestoId, UsuarioId = usuarioId },
                presupuestoId, directores, ejecutivos, archivos);
            // A result of 0 from CrearNueva is read as a refusal, which both callers report as a
            // closed work order.
            if (tareaId == 0)
                return false;
            c.Execute("UPDATE BriefOt SET TareaId = @tareaId WHERE Id = @briefId", new { tareaId, briefId }, tx);
            return true;
        }
    }
}
