using Dapper;
using PPE.Utils;
using System;
using System.Globalization;

namespace BL.HorasHombre
{
    /// <summary>
    /// Indicador corporativo: horas registradas de cada usuario de una empresa frente a las de su horario laboral.
    /// </summary>
    public class IndicadorCorporativoBl : BaseBl
    {
        /// <summary>Horas del horario laboral h entre las fechas {0} y {1}: días del rango que son días laborales x horas diarias.</summary>
        internal const string HorasHorario = @"(SELECT COUNT(*) FROM generate_series(CAST({0} AS date), CAST({1} AS date), interval '1 day') d
                    WHERE CAST(EXTRACT(ISODOW FROM d) AS text) = ANY (string_to_array(trim(both '[]' from h.Dias), ','))) * h.TotalHoras";

        /// <summary>Horas registradas y horas del horario laboral del rango.</summary>
        private static readonly string Horas = @"SELECT COALESCE((SELECT SUM(EXTRACT(EPOCH FROM a.HoraFin - a.HoraInicio)) / 3600 FROM Actividad a
                    WHERE a.UsuarioId = @usuarioId AND a.EmpresaId = @empresaId AND a.Fecha BETWEEN @desde AND @hasta), 0) AS Registradas,
                " + string.Format(HorasHorario, "@desde", "@hasta") + @" AS Presupuestadas
            FROM HorarioLaboral h WHERE h.Id = 1";

        public IndicadorCorporativoBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListaEmpresas<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, NombreComercial AS Text FROM Empresa WHERE Estado ORDER BY NombreComercial");

        /// <summary>Usuarios asignados a la empresa (0: todos).</summary>
        public Transaction Usuario<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, @"SELECT DISTINCT u.Id AS UsuarioId, p.PrimerNombre, p.SegundoNombre, p.PrimerApellido, p.SegundoApellido
                FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId LEFT JOIN UsuarioEmpresa ue ON ue.UsuarioId = u.Id AND ue.Estado
                WHERE u.Estado AND (@empresaId = 0 OR ue.EmpresaId = @empresaId)", new { empresaId });

        public Transaction Horas_Usuario<T>(long empresaId, long usuarioId, string fechaInicio, string fechaFin) =>
            Consultar<T>(empresaId, usuarioId, fechaInicio, fechaFin,
                "SELECT to_char(h.Registradas, 'FM999990.00') AS HorasTrabajadas, CAST(h.Presupuestadas AS int) AS HorasPresupuestadas FROM (" + Horas + ") h");

        public Transaction ReporteCliente<T>(long empresaId, long usuarioId, string fechaInicio, string fechaFin) =>
            Consultar<T>(empresaId, usuarioId, fechaInicio, fechaFin,
                "SELECT CAST(round(h.Registradas) AS int) AS HorasRegistradas, CAST(h.Presupuestadas AS int) AS HorasPresupuestadas, 'Horas' AS label FROM (" + Horas + ") h");

        private static Transaction Consultar<T>(long empresaId, long usuarioId, string fechaInicio, string fechaFin, string sql)
        {
            if (!Fecha(fechaInicio, out var desde) || !Fecha(fechaFin, out var hasta))
                return new Transaction { Message = "Las fechas no son válidas." };
            return ConsultarUno<T>(sql, new { empresaId, usuarioId, desde, hasta });
        }

        /// <summary>Fechas como las envía el formulario (yyyy-MM-dd) o como las muestra (dd/MM/yyyy).</summary>
        internal static bool Fecha(string texto, out DateTime fecha) =>
            DateTime.TryParseExact(texto, new[] { "yyyy-MM-dd", "dd/MM/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha);
    }
}
