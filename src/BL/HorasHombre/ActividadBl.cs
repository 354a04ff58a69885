/*
 * Keeps each user's time-tracking activities in PostgreSQL. It feeds the calendar and the entry
 * form's option lists, and reads, creates, edits and deletes single activities. Writes are gated
 * by FechaAbierta, which rejects future dates and any date on or before a closing date that
 * CerrarRegistro stored for one of the user's companies. Crear and Editar share the private
 * Guardar: it parses date and times, then checks the gate and overlaps inside one database
 * transaction before running the caller's INSERT or UPDATE. ValidarHorasHombre separately reads
 * the HorarioLaboral row to tell whether the previous working day is short of hours.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.HorasHombre.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace BL.HorasHombre
{
    /// <summary>
    /// Actividades (horas hombre) de cada usuario: calendario, registro, cambios y cierre del registro.
    /// </summary>
    public class ActividadBl : BaseBl
    {
        /// <summary>Una fecha se puede registrar si no es futura ni está cerrada en alguna empresa del usuario.</summary>
        private const string FechaAbierta = @"CAST(@fecha AS date) <= current_date AND NOT EXISTS (SELECT 1 FROM ActividadCierre ac
                JOIN UsuarioEmpresa ue ON ue.EmpresaId = ac.EmpresaId AND ue.UsuarioId = @usuarioId WHERE ac.Fecha >= CAST(@fecha AS date))";

        /// <summary>
        /// Detail projection for one activity. Work order and hours each appear under two aliases,
        /// so models reading either name get the value. Client and work order are left-joined
        /// because an activity may have neither.
        /// </summary>
        private const string Consulta = @"SELECT a.Id, ca.Nombre AS CategoriaActividad, e.NombreComercial AS Empresa, a.EmpresaId, c.NombreComercial AS Cliente, a.ClienteId,
                ot.Codigo AS OrdenTrabajo, ot.Codigo AS Ot, a.OrdenTrabajoId AS OtId, CAST(EXTRACT(YEAR FROM ot.FechaHoraCreacion) AS bigint) AS AnioOt, ot.EstadoId AS EstadoOtId,
                CAST(a.PresupuestoId AS text) AS Presupuesto, a.PresupuestoId, to_char(a.Fecha, 'DD/MM/YYYY') AS Fecha,
                to_char(a.HoraInicio, 'HH12:MI AM') AS HoraInicial, to_char(a.HoraFin, 'HH12:MI AM') AS HoraFinal,
                to_char(a.HoraInicio, 'HH12:MI AM') AS HoraInicio, to_char(a.HoraFin, 'HH12:MI AM') AS HoraFin,
                ta.Nombre AS TipoActividad, a.TipoActividadId, a.TipoRegistroId, a.Observaciones
            FROM Actividad a JOIN TipoActividad ta ON ta.Id = a.TipoActividadId JOIN CategoriaActividad ca ON ca.Id = ta.CategoriaId
            JOIN Empresa e ON e.Id = a.EmpresaId LEFT JOIN Cliente c ON c.Id = a.ClienteId LEFT JOIN OrdenTrabajo ot ON ot.Id = a.OrdenTrabajoId";

        public ActividadBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Actividades del usuario en el rango del calendario.</summary>
        public Transaction Listar<T>(RequestFC request, long usuarioId) =>
            ConsultarLista<T>(@"SELECT a.Id AS id, ta.Nombre || COALESCE(' - ' || c.NombreComercial, '') AS title,
                    to_char(a.Fecha + a.HoraInicio, 'YYYY-MM-DD""T""HH24:MI') AS start, to_char(a.Fecha + a.HoraFin, 'YYYY-MM-DD""T""HH24:MI') AS ""end""
                FROM Actividad a JOIN TipoActividad ta ON ta.Id = a.TipoActividadId LEFT JOIN Cliente c ON c.Id = a.ClienteId
                WHERE a.UsuarioId = @usuarioId AND a.Fecha >= CAST(@start AS date) AND a.Fecha <= CAST(@end AS date) ORDER BY a.Fecha, a.HoraInicio",
                new { usuarioId, start = request?.start ?? "1900-01-01", end = request?.end ?? "2999-12-31" });

        /// <summary>¿La fecha (dd/MM/yyyy) admite registrar o cambiar actividades?</summary>
        public Transaction ValidarFecha(string fecha, long usuarioId)
        {
            // A malformed date is refused before any database work.
            if (!DateTime.TryParseExact(fecha, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dia))
                return new Transaction { Message = "La fecha no es válida." };
            return Ejecutar(c =>
            {
                // The gate runs in the database, so current_date is the database server's date.
                var abierta = c.ExecuteScalar<bool>("SELECT " + FechaAbierta, new { fecha = dia, usuarioId });
                // A closed date still returns State Ok; callers read Result, which is true when
                // the date is open, and show Message when it is false.
                return new Transaction { State = TransactionState.Ok, Result = abierta, Message = abierta ? "" : "La fecha no está habilitada para registrar actividades." };
            });
        }

        /// <summary>
        /// The current year is unioned in so the selector always offers it, even before the user's
        /// first activity. UNION merges duplicates and the years sort newest first.
        /// </summary>
        public Transaction ConsultarAnioRegistros<T>(long usuarioId) =>
            ConsultarLista<T>(@"SELECT CAST(a AS text) AS Value, CAST(a AS text) AS Text FROM (SELECT DISTINCT CAST(EXTRACT(YEAR FROM Fecha) AS int) AS a FROM Actividad
                WHERE UsuarioId = @usuarioId UNION SELECT CAST(EXTRACT(YEAR FROM current_date) AS int)) t ORDER BY a DESC", new { usuarioId });

        /// <summary>
        /// Years come from work-order creation dates across every company.
        /// </summary>
        public Transaction ListaAnioOt<T>() =>
            ConsultarLista<T>(@"SELECT CAST(a AS text) AS Value, CAST(a AS text) AS Text FROM (SELECT DISTINCT CAST(EXTRACT(YEAR FROM FechaHoraCreacion) AS int) AS a FROM OrdenTrabajo) t ORDER BY a DESC");

        /// <summary>Tipos de actividad que los departamentos de tráfico del usuario tienen para horas hombre (ningún dato los separa por tipo de registro).</summary>
        public Transaction ListarTiposActividades<T>(long tipoRegistro, long usuarioId) =>
            ConsultarLista<T>(@"SELECT DISTINCT CAST(ta.Id AS text) AS Value, ta.Nombre AS Text FROM TipoActividadHoraHombre th
                JOIN TipoActividad ta ON ta.Id = th.TipoActividadId JOIN UsuarioDepartamento ud ON ud.DepartamentoTraficoId = th.DepartamentoTraficoId
                WHERE ud.UsuarioId = @usuarioId AND ud.Estado AND th.Estado AND ta.Estado ORDER BY 2", new { usuarioId });

        /// <summary>
        /// Returns at most 20 clients, both active and actively linked to the company, whose name
        /// contains the filter; a null filter matches every name.
        /// </summary>
        public Transaction ListarClientesPorEmpresa<T>(ListarClientesPorEmpresas model) =>
            ConsultarLista<T>(@"SELECT c.Id, c.NombreComercial AS Label, c.NombreComercial AS Value FROM EmpresaCliente ec JOIN Cliente c ON c.Id = ec.ClienteId
                WHERE ec.EmpresaId = @EmpresaId AND ec.Estado AND c.Estado AND c.NombreComercial ILIKE '%' || COALESCE(@Filtro, '') || '%' ORDER BY c.NombreComercial LIMIT 20", model);

        /// <summary>
        /// An anio or estado of 0 turns that filter off. EstadoId 1 shows as Abierta, 2 as Cerrada
        /// and any other value as Trasladada.
        /// </summary>
        public Transaction ListarOtsPorCliente<T>(RequestDT request, long usuarioId, long empresaId, long clienteId, int anio, int estado) =>
            Paginar<T>(request, @"SELECT Id, Referencia, Codigo, CASE EstadoId WHEN 1 THEN 'Abierta' WHEN 2 THEN 'Cerrada' ELSE 'Trasladada' END AS Estado
                FROM OrdenTrabajo WHERE EmpresaId = @empresaId AND ClienteId = @clienteId
                    AND (@anio = 0 OR EXTRACT(YEAR FROM FechaHoraCreacion) = @anio) AND (@estado = 0 OR EstadoId = @estado)",
                new { empresaId, clienteId, anio, estado });

        /// <summary>
        /// DISTINCT ON with Id DESC keeps only the newest version of each budget, so budget 15
        /// shows as "15 - " followed by its latest reference.
        /// </summary>
        public Transaction ListarPresupuestoPorOt<T>(ListarPresupuestoPorOtViewModel model) =>
            ConsultarLista<T>(@"SELECT CAST(p.Id AS text) AS Value, p.Id || ' - ' || v.Referencia AS Text FROM Presupuesto p
                JOIN (SELECT DISTINCT ON (PresupuestoId) * FROM PresupuestoVersion ORDER BY PresupuestoId, Id DESC) v ON v.PresupuestoId = p.Id
                WHERE p.OrdenTrabajoId = @OtId AND p.EmpresaId = @EmpresaId AND p.ClienteId = @ClienteId ORDER BY p.Id", model);

        public Transaction Consultar<T>(long id, bool editar) => ConsultarUno<T>(Consulta + " WHERE a.Id = @id", new { id });

        /// <summary>
        /// Crear passes a null id, so the overlap check in Guardar compares against every activity
        /// the user has that day.
        /// </summary>
        public Transaction Crear(CrearActividadViewModel model, long usuarioId) =>
            Guardar(model.Fecha, model.HoraInicio, model.HoraFin, usuarioId, null, (c, t, dia, inicio, fin) =>
                c.Execute(@"INSERT INTO Actividad (UsuarioId, EmpresaId, TipoRegistroId, TipoActividadId, Fecha, HoraInicio, HoraFin, Observaciones, ClienteId, OrdenTrabajoId, PresupuestoId)
                    VALUES (@usuarioId, @EmpresaId, @TipoRegistroId, @TipoActividadId, @dia, @inicio, @fin, @Observaciones, @ClienteId, @OtId, @PresupuestoId)",
                    new { usuarioId, model.EmpresaId, model.TipoRegistroId, model.TipoActividadId, dia, inicio, fin, model.Observaciones, model.ClienteId, model.OtId, model.PresupuestoId }, t),
                "Actividad registrada correctamente.");

        /// <summary>
        /// The UPDATE matches only the user's own row and repeats the closing check against the
        /// stored date, so both the old and the new date must be open. A miss affects 0 rows, and
        /// Guardar then answers that the record does not exist.
        /// </summary>
        public Transaction Editar(EditarActividadViewModel model, long usuarioId) =>
            Guardar(model.Fecha, model.HoraInicio, model.HoraFin, usuarioId, model.Id, (c, t, dia, inicio, fin) =>
                c.Execute(@"UPDATE Actividad SET EmpresaId = @EmpresaId, TipoRegistroId = @TipoRegistroId, TipoActividadId = @TipoActividadId, Fecha = @dia, HoraInicio = @inicio,
                        HoraFin = @fin, Observaciones = @Observaciones, ClienteId = @ClienteId, OrdenTrabajoId = @OtId, PresupuestoId = @PresupuestoId
                    WHERE Id = @Id AND UsuarioId = @usuarioId AND NOT EXISTS (SELECT 1 FROM ActividadCierre ac
                        JOIN UsuarioEmpresa ue ON ue.EmpresaId = ac.EmpresaId AND ue.UsuarioId = @usuarioId WHERE ac.Fecha >= Actividad.Fecha)",
                    new { usuarioId, model.Id, model.EmpresaId, model.TipoRegistroId, model.TipoActividadId, dia, inicio, fin, model.Observaciones, model.ClienteId, model.OtId, model.PresupuestoId }, t),
                "Actividad editada correctamente.");

        public Transaction Eliminar(long id, long usuarioId) =>
            Ejecutar(c =>
            {
                // The user filter makes another user's activity look missing.
                var fecha = c.ExecuteScalar<DateTime?>("SELECT Fecha FROM Actividad WHERE Id = @id AND UsuarioId = @usuarioId", new { id, usuarioId });
                if (fecha == null)
                    return new Transaction { Message = "El registro no existe." };
                // The stored date goes through the same gate used for writes.
                if (!c.ExecuteScalar<bool>("SELECT " + FechaAbierta, new { fecha, usuarioId }))
                    return new Transaction { Message = "La fecha no está habilitada para registrar actividades." };
                // The read, the check and this delete run on one connection without a transaction.
                c.Execute("DELETE FROM Actividad WHERE Id = @id", new { id });
                return new Transaction { State = TransactionState.Ok, Message = "Actividad eliminada correctamente." };
            });

        /// <summary>Cierra el registro de actividades de la empresa hasta la fecha (dd/MM/yyyy).</summary>
        public Transaction CerrarRegistro(string fecha, long empresaId)
        {
            if (!DateTime.TryParseExact(fecha, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dia))
                return new Transaction { Message = "La fecha no es válida." };
            return Ejecutar(c =>
            {
                // Each company keeps one closing row: a later call overwrites its date, which can
                // move it earlier as well as later.
                c.Execute("INSERT INTO ActividadCierre (EmpresaId, Fecha) VALUES (@empresaId, @dia) ON CONFLICT (EmpresaId) DO UPDATE SET Fecha = @dia", new { empresaId, dia });
                // Result echoes the input text rather than the parsed date.
                return new Transaction { State = TransactionState.Ok, Message = "Registro de actividades cerrado hasta el " + fecha + ".", Result = fecha };
            });
        }

        /// <summary>
        /// Con el bloqueo de horas hombre activo (HorarioLaboral), un usuario que registra actividades debe tener completas
        /// las horas diarias del último día laboral antes de la fecha; si no, queda pendiente (true).
        /// </summary>
        public static bool ValidarHorasHombre(long usuarioId, List<string> permisos, DateTime fecha)
        {
            // A user without the create permission is never held back.
            if (permisos == null || !permisos.Contains("HOH-ACTIVIDAD_CREAR"))
                return false;
            using (var c = Conexion())
            {
                // QueryFirst needs the HorarioLaboral row with Id 1 and throws when it is absent.
                var horario = c.QueryFirst<(string Dias, int TotalDias, float TotalHoras, bool Bloqueo)>("SELECT Dias, TotalDias, TotalHoras, BloqueoHorasHombre FROM HorarioLaboral WHERE Id = 1");
                if (!horario.Bloqueo)
                    return false;
                // Dias is text such as [1,2,3,4,5]; the brackets are stripped and each number
                // parsed. 1 to 7 stand for Monday to Sunday, because Sunday (DayOfWeek 0) is
                // mapped to 7 below.
                var dias = horario.Dias.Trim('[', ']').Split(',').Select(d => int.Parse(d.Trim())).ToList();
                // Starts from the day before fecha and steps back at most seven times to the last
                // working day. For a Monday with Dias 1 to 5, Sunday (7) and Saturday (6) are
                // skipped and Friday (5) is checked.
                var dia = fecha.Date.AddDays(-1);
                for (var i = 0; i < 7 && !dias.Contains((int)dia.DayOfWeek == 0 ? 7 : (int)dia.DayOfWeek); i++)
                    dia = dia.AddDays(-1);
                // The durations of that day's activities are summed in seconds and turned into
                // hours; a day with no activities gives 0.
                var horas = c.ExecuteScalar<double>("SELECT COALESCE(SUM(EXTRACT(EPOCH FROM HoraFin - HoraInicio)) / 3600, 0) FROM Actividad WHERE UsuarioId = @usuarioId AND Fecha = @dia",
                    new { usuarioId, dia });
                // True means pending: for example, 6.5 logged hours against TotalHoras 8 returns
                // true.
                return horas < horario.TotalHoras;
            }
        }

        /// <summary>Valida fecha y horas (h:mm tt) y guarda; las horas no pueden cruzarse con otra actividad del usuario ese día.</summary>
        private static Transaction Guardar(string fecha, string horaInicio, string horaFin, long usuarioId, long? id,
            Func<IDbConnection, IDbTransaction, DateTime, TimeSpan, TimeSpan, int> guardar, string mensaje)
        {
            // The date must be dd/MM/yyyy and each time 12-hour with AM/PM, such as 9:30 AM; any
            // parse failure gives one combined message.
            if (!DateTime.TryParseExact(fecha, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dia)
                || !DateTime.TryParseExact(horaInicio, "h:mm tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out var desde)
                || !DateTime.TryParseExact(horaFin, "h:mm tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out var hasta))
                return new Transaction { Message = "La fecha y las horas de la actividad son obligatorias." };
            // Only the time of day is kept from each parsed time.
            var (inicio, fin) = (desde.TimeOfDay, hasta.TimeOfDay);
            // Equal times or an end before the start are refused, so an activity cannot run past
            // midnight.
            if (fin <= inicio)
                return new Transaction { Message = "La hora final debe ser mayor que la hora inicial." };
            return Ejecutar(c =>
            {
                // The checks and the write share one transaction; every early return disposes it
                // without Commit, so nothing is kept.
                using (var t = c.BeginTransaction())
                {
                    // This checks the new date; for an edit, the UPDATE itself checks the stored
                    // date.
                    if (!c.ExecuteScalar<bool>("SELECT " + FechaAbierta, new { fecha = dia, usuarioId }, t))
                        return new Transaction { Message = "La fecha no está habilitada para registrar actividades." };
                    // Two intervals overlap when each starts before the other ends, so touching
                    // ones pass: an existing 8:00–9:00 and a new 9:00–10:00 do not clash. IS
                    // DISTINCT FROM keeps an edited activity from clashing with itself, and a null
                    // id compares against all.
                    if (c.ExecuteScalar<bool>(@"SELECT EXISTS (SELECT 1 FROM Actividad WHERE UsuarioId = @usuarioId AND Fecha = @dia AND Id IS DISTINCT FROM @id
                            AND HoraInicio < @fin AND HoraFin > @inicio)", new { usuarioId, dia, id, inicio, fin }, t))
                        return new Transaction { Message = "Ya tiene una actividad registrada en ese horario." };
                    // Zero affected rows means the edit found no open row of this user with that
                    // id.
                    if (guardar(c, t, dia, inicio, fin) == 0)
                        return new Transaction { Message = "El registro no existe." };
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = mensaje };
                }
            });
        }
    }
}
