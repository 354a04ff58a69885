using PPE.Utils;
using System;
using System.Globalization;

namespace BL.Reportes
{
    /// <summary>
    /// Datos de los reportes (columnas entre comillas: las filas van tal cual al JSON): cada método responde las filas que la página del reporte agrupa y muestra.
    /// Las fechas llegan como yyyy-MM-dd (o dd/MM/yyyy); sin fecha, el rango queda abierto.
    /// </summary>
    public class ApiTraficoBL : BaseBl
    {
        public ApiTraficoBL(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Resumen de un área en el rango: 1 gestión, 2 tráfico, 3 producción, 4 horas hombre (Nombre y Valor por fila).</summary>
        public Transaction ReporteGeneral<T>(int id, string fechaInicio, string fechaFin)
        {
            var consultas = new[]
            {
                @"SELECT 'Empresas' AS ""Nombre"", COUNT(*) AS ""Valor"" FROM Empresa WHERE Estado UNION ALL SELECT 'Clientes', COUNT(*) FROM Cliente WHERE Estado
                  UNION ALL SELECT 'Proveedores', COUNT(*) FROM Proveedor WHERE Estado UNION ALL SELECT 'Usuarios', COUNT(*) FROM Usuario WHERE Estado",
                @"SELECT CASE EstadoId WHEN 1 THEN 'Órdenes de trabajo abiertas' WHEN 2 THEN 'Órdenes de trabajo cerradas' ELSE 'Órdenes de trabajo trasladadas' END AS ""Nombre"",
                  COUNT(*) AS ""Valor"" FROM OrdenTrabajo WHERE CAST(FechaHoraCreacion AS date) BETWEEN @desde AND @hasta GROUP BY EstadoId",
                @"SELECT e.Nombre AS ""Nombre"", COUNT(*) AS ""Valor"" FROM Presupuesto p JOIN EstadoPresupuesto e ON e.Id = p.EstadoPresupuestoId
                  WHERE CAST(p.FechaHoraCreacion AS date) BETWEEN @desde AND @hasta GROUP BY e.Id, e.Nombre",
                @"SELECT 'Horas registradas' AS ""Nombre"", COALESCE(SUM(EXTRACT(EPOCH FROM HoraFin - HoraInicio)) / 3600, 0) AS ""Valor"" FROM Actividad WHERE Fecha BETWEEN @desde AND @hasta"
            };
            if (id < 1 || id > consultas.Length)
                return new Transaction { Message = "El reporte no existe." };
            return ConsultarLista<T>(consultas[id - 1] + " ORDER BY 1", Rango(fechaInicio, fechaFin));
        }

        /// <summary>Cada actividad del rango con su persona, empresa, cliente, orden de trabajo, presupuesto, tipo y horas.</summary>
        public Transaction ReporteHorasHombreFinal<T>(string fechaInicio, string fechaFin) =>
            ConsultarLista<T>(@"SELECT to_char(a.Fecha, 'YYYY-MM-DD') AS ""Fecha"", to_char(a.Fecha, 'YYYY-MM') AS ""Mes"", p.PrimerNombre || ' ' || p.PrimerApellido AS ""Persona"",
                    e.NombreComercial AS ""Empresa"", COALESCE(c.NombreComercial, 'Agencia') AS ""Cliente"", ot.Codigo AS ""OrdenTrabajo"", CAST(a.PresupuestoId AS text) AS ""Presupuesto"",
                    ca.Nombre AS ""Categoria"", ta.Nombre AS ""TipoActividad"", round(CAST(EXTRACT(EPOCH FROM a.HoraFin - a.HoraInicio) / 3600 AS numeric), 2) AS ""Horas""
                FROM Actividad a JOIN Usuario u ON u.Id = a.UsuarioId JOIN Persona p ON p.Id = u.PersonaId JOIN Empresa e ON e.Id = a.EmpresaId
                JOIN TipoActividad ta ON ta.Id = a.TipoActividadId JOIN CategoriaActividad ca ON ca.Id = ta.CategoriaId
                LEFT JOIN Cliente c ON c.Id = a.ClienteId LEFT JOIN OrdenTrabajo ot ON ot.Id = a.OrdenTrabajoId
                WHERE a.Fecha BETWEEN @desde AND @hasta ORDER BY a.Fecha, a.HoraInicio", Rango(fechaInicio, fechaFin));

        private static object Rango(string fechaInicio, string fechaFin) =>
            new { desde = Fecha(fechaInicio) ?? new DateTime(1900, 1, 1), hasta = Fecha(fechaFin) ?? new DateTime(2999, 12, 31) };

        private static DateTime? Fecha(string texto) =>
            DateTime.TryParseExact(texto, new[] { "yyyy-MM-dd", "dd/MM/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var fecha) ? fecha : (DateTime?)null;
    }
}
