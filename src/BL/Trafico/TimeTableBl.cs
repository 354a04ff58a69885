/*
 * Builds the calendar feed for one user. One query returns each task that is not in state 3, with
 * its fields shaped as calendar events, plus its task type and client. A task is included when the
 * user created it or is linked to it through TareaUsuario.
 */
using PPE.Utils;

namespace BL.Trafico
{
    /// <summary>
    /// Calendario de tráfico: las tareas (no canceladas) del usuario, como director, asignado o quien las envió, por su fecha de entrega.
    /// </summary>
    public class TimeTableBl : BaseBl
    {
        public TimeTableBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Start and end are the same instant (delivery date plus delivery time), so every event is
        /// a point in time. The filter compares only FechaEntrega with both bounds included, so a
        /// task due late on the end day is still listed. A null usuarioId matches no rows, because
        /// both user comparisons against NULL are unknown.
        /// </summary>
        public Transaction Listar<T>(long? usuarioId, RequestFC request) =>
            ConsultarLista<T>(@"SELECT @usuarioId AS UsuarioId, t.Id AS id, t.Numero || ' ' || t.Titulo AS title,
                    to_char(t.FechaEntrega + t.HoraEntrega, 'YYYY-MM-DD""T""HH24:MI:SS') AS start, to_char(t.FechaEntrega + t.HoraEntrega, 'YYYY-MM-DD""T""HH24:MI:SS') AS ""end"",
                    to_char(t.HoraEntrega, 'FMHH12:MI AM') AS hora_final, to_char(t.FechaHoraCreacion, 'DD/MM/YYYY') AS ini, 'Tarea' AS Tipo, tt.Nombre AS TipoTarea,
                    c.NombreComercial AS Cliente, to_char(t.FechaHoraCreacion, 'DD/MM/YYYY') AS Finicial, to_char(t.FechaEntrega, 'DD/MM/YYYY') AS Ffinal
                FROM Tarea t JOIN TipoTareaTrafico tt ON tt.Id = t.TipoId JOIN OrdenTrabajo ot ON ot.Id = t.OrdenTrabajoId JOIN Cliente c ON c.Id = ot.ClienteId
                WHERE t.EstadoId <> 3 AND t.FechaEntrega BETWEEN CAST(@start AS date) AND CAST(@end AS date)
                    AND (t.UsuarioCreacionId = @usuarioId OR EXISTS (SELECT 1 FROM TareaUsuario tu WHERE tu.TareaId = t.Id AND tu.UsuarioId = @usuarioId))
                ORDER BY t.FechaEntrega, t.HoraEntrega", new { usuarioId, request.start, request.end });
    }
}
