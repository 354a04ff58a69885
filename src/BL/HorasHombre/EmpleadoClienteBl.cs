/*
 * Builds monthly hour reports per user and client: pie data and a three-part table. Every report
 * wraps the Horas query, which turns each activity of the month into its length in hours. Each
 * public method adds its own WHERE filter: a user list, a client list, or an area through DelArea,
 * some also limited to one company. Torta sums hours per client, and Tabla runs three grouped
 * queries on the same filtered rows. The option lists for companies, areas and users feed those
 * filters.
 */
using Dapper;
using PPE.Utils;
using System.Collections.Generic;
using System.Linq;

namespace BL.HorasHombre
{
    /// <summary>
    /// Horas de los empleados por cliente en un mes (fecha MM/yyyy): tortas y tablas por área, por usuarios y por clientes.
    /// Las horas sin cliente son de la agencia.
    /// </summary>
    public class EmpleadoClienteBl : BaseBl
    {
        /// <summary>Horas de cada actividad del mes, con su usuario y cliente.</summary>
        private const string Horas = @"SELECT a.UsuarioId, a.EmpresaId, COALESCE(a.ClienteId, 0) AS ClienteId, COALESCE(c.NombreComercial, 'Agencia') AS Cliente,
                EXTRACT(EPOCH FROM a.HoraFin - a.HoraInicio) / 3600 AS Horas
            FROM Actividad a LEFT JOIN Cliente c ON c.Id = a.ClienteId WHERE to_char(a.Fecha, 'MM/YYYY') = @fecha";

        /// <summary>Los usuarios cuyo empleado (la misma persona) trabaja en el área.</summary>
        private const string DelArea = "UsuarioId IN (SELECT u.Id FROM Usuario u JOIN Empleado em ON em.PersonaId = u.PersonaId WHERE em.AreaId = {0})";

        public EmpleadoClienteBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Lists only the companies where the user's UsuarioEmpresa link is active. The id is cast
        /// to text for Value, and rows sort by name (column 2).
        /// </summary>
        public Transaction ListaEmpresas<T>(long usuarioId) =>
            ConsultarLista<T>(@"SELECT CAST(e.Id AS text) AS Value, e.NombreComercial AS Text FROM UsuarioEmpresa ue JOIN Empresa e ON e.Id = ue.EmpresaId
                WHERE ue.UsuarioId = @usuarioId AND ue.Estado ORDER BY 2", new { usuarioId });

        /// <summary>
        /// Areas reach the company through their business unit (UnidadNegocio.EmpresaId). Only
        /// active areas are listed.
        /// </summary>
        public Transaction ListarAreaPorEmpresa<T>(long id) =>
            ConsultarLista<T>(@"SELECT CAST(a.Id AS text) AS Value, a.Nombre AS Text FROM Area a JOIN UnidadNegocio un ON un.Id = a.UnidadNegocioId
                WHERE un.EmpresaId = @id AND a.Estado ORDER BY 2", new { id });

        /// <summary>
        /// Matches a case-insensitive substring of first name plus first surname. A null filtro
        /// becomes an empty pattern that matches every name. Returns at most 20 active users whose
        /// link to the company is active.
        /// </summary>
        public Transaction FiltrarUsuarios<T>(string filtro, long empresaId) =>
            ConsultarLista<T>(@"SELECT u.Id, p.PrimerNombre || ' ' || p.PrimerApellido AS Label, p.PrimerNombre || ' ' || p.PrimerApellido AS Value
                FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId JOIN UsuarioEmpresa ue ON ue.UsuarioId = u.Id AND ue.EmpresaId = @empresaId AND ue.Estado
                WHERE u.Estado AND p.PrimerNombre || ' ' || p.PrimerApellido ILIKE '%' || COALESCE(@filtro, '') || '%' ORDER BY 2 LIMIT 20", new { filtro, empresaId });

        /// <summary>
        /// DelArea's {0} is replaced by a parameter name, so the area id stays a bound parameter.
        /// This pie spans every company. Its y is the rounded sum per client, for example 2.5 + 1.4
        /// = 3.9 h becomes 4.
        /// </summary>
        public Transaction ReporteUsuariosPorArea<T>(string fecha, long areaId) => Torta<T>(string.Format(DelArea, "@areaId"), new { fecha, areaId });

        /// <summary>
        /// Ids turns a null list into an empty array, and ANY over an empty array matches no row,
        /// so the pie comes back empty.
        /// </summary>
        public Transaction ReporteUsuriosPie<T>(string fecha, List<long> datos) => Torta<T>("UsuarioId = ANY (@datos)", new { fecha, datos = Ids(datos) });

        public Transaction ReporteUsuriosPie_Area_Cliente<T>(string fecha, long datos, long empresaId) =>
            Torta<T>(string.Format(DelArea, "@datos") + " AND EmpresaId = @empresaId", new { fecha, datos, empresaId });

        /// <summary>
        /// ClienteId is the COALESCEd value from Horas, so a 0 in datos selects the hours without a
        /// client, labelled Agencia.
        /// </summary>
        public Transaction ReporteUsuriosPieClientes<T>(string fecha, List<long> datos, long empresaId) =>
            Torta<T>("ClienteId = ANY (@datos) AND EmpresaId = @empresaId", new { fecha, datos = Ids(datos), empresaId });

        public Transaction ReporteRablasEmpresaPorArea<TUsuario, TCliente, TTotal>(string fecha, long areaId, RequestDT request) =>
            Tabla<TUsuario, TCliente, TTotal>(string.Format(DelArea, "@areaId"), new { fecha, areaId });

        public Transaction ReporteTablaUsuario<TUsuario, TCliente, TTotal>(string fecha, List<long> datos, RequestDT request) =>
            Tabla<TUsuario, TCliente, TTotal>("UsuarioId = ANY (@datos)", new { fecha, datos = Ids(datos) });

        public Transaction ReporteTablaPorArea<TUsuario, TCliente, TTotal>(string fecha, long empresaId, long areaId, RequestDT request) =>
            Tabla<TUsuario, TCliente, TTotal>(string.Format(DelArea, "@areaId") + " AND EmpresaId = @empresaId", new { fecha, empresaId, areaId });

        public Transaction ReporteTablaCliente<TUsuario, TCliente, TTotal>(string fecha, long empresaId, List<long> datos, RequestDT request) =>
            Tabla<TUsuario, TCliente, TTotal>("ClienteId = ANY (@datos) AND EmpresaId = @empresaId", new { fecha, empresaId, datos = Ids(datos) });

        private static long[] Ids(List<long> datos) => (datos ?? new List<long>()).ToArray();

        /// <summary>Horas por cliente (indexLabel) de las actividades filtradas.</summary>
        private static Transaction Torta<T>(string filtro, object parametros) =>
            ConsultarLista<T>("SELECT CAST(round(SUM(Horas)) AS int) AS y, Cliente AS indexLabel FROM (" + Horas + ") h WHERE " + filtro +
                " GROUP BY ClienteId, Cliente ORDER BY 2", parametros);

        /// <summary>
        /// Tabla de horas: por usuario su total (Valor), por usuario y cliente sus horas, y por cliente su total, su porcentaje y el total general.
        /// </summary>
        private static Transaction Tabla<TUsuario, TCliente, TTotal>(string filtro, object parametros) =>
            Ejecutar(c =>
            {
                // Each activity's hours are its epoch seconds divided by 3600: 08:00 to 10:30 is
                // 9000 s, or 2.5 h. This FROM/WHERE tail and the same parameters are shared by all
                // three queries.
                var desde = " FROM (" + Horas + ") h WHERE " + filtro;
                var clientes = c.Query<TCliente>("SELECT Cliente AS Empresa, ClienteId AS EmpresaId, UsuarioId, SUM(Horas) AS Horas" + desde +
                    " GROUP BY ClienteId, Cliente, UsuarioId ORDER BY 1, 3", parametros).ToList();
                // SUM(SUM(Horas)) OVER () is the grand total across the client groups. With client
                // A at 6 h and B at 2 h, the total is 8 and the percentages are 75 and 25. NULLIF
                // turns a zero total into NULL, so Porcentaje is NULL instead of a division error.
                var totales = c.Query<TTotal>("SELECT Cliente AS Empresa, ClienteId AS EmpresaId, SUM(Horas) AS Horas, SUM(Horas) AS Valor, " +
                    "SUM(Horas) * 100 / NULLIF(SUM(SUM(Horas)) OVER (), 0) AS Porcentaje, SUM(SUM(Horas)) OVER () AS total" + desde + " GROUP BY ClienteId, Cliente ORDER BY 1", parametros).ToList();
                // RecordsTotal counts the per-client total rows, not the users.
                return new Transaction
                {
                    State = TransactionState.Ok,
                    RecordsTotal = totales.Count,
                    Result = new
                    {
                        usuarios = c.Query<TUsuario>("SELECT UsuarioId, SUM(Horas) AS Valor" + desde + " GROUP BY UsuarioId ORDER BY 1", parametros).ToList(),
                        clientes,
                        totales
                    }
                };
            });
    }
}
