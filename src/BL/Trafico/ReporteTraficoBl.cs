/*
 * Builds the SQL for a drill-down report that counts work orders by company, business unit,
 * status, client, executive and product. Every query shares the Ordenes FROM/WHERE text, which
 * applies a creation-date range and optional id-array filters. Public methods only fill a Filtro
 * with the selections of the current and earlier levels and pick the level from Niveles. Pie
 * returns rows for a chart, Tabla paged counts, Opciones paged choices for the next level and Ids
 * plain lists of keys. A null or empty date or a null array turns its filter off.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Trafico.Models;
using System.Collections.Generic;
using System.Linq;

namespace BL.Trafico
{
    /// <summary>
    /// Reporte de tráfico: cuántas órdenes de trabajo se crearon en el rango de fechas, por empresa, unidad de negocio,
    /// estado, cliente, ejecutivo y producto (cada nivel filtrado por los anteriores).
    /// </summary>
    public class ReporteTraficoBl : BaseBl
    {
        /// <summary>Una fecha del filtro: dd/MM/yyyy o yyyy-MM-dd; vacía no filtra.</summary>
        internal static string Fecha(string parametro) =>
            "(CASE WHEN @" + parametro + " LIKE '%/%' THEN to_date(@" + parametro + ", 'DD/MM/YYYY') ELSE CAST(NULLIF(@" + parametro + ", '') AS date) END)";

        /// <summary>Las órdenes creadas entre @FechaInicial y @FechaFinal (columna de fecha dada), filtradas por las listas que no son nulas.</summary>
        internal static string EnRango(string columna) =>
            "(NULLIF(CAST(@FechaInicial AS text), '') IS NULL OR " + columna + " >= " + Fecha("FechaInicial") + ") AND (NULLIF(CAST(@FechaFinal AS text), '') IS NULL OR " + columna + " < " + Fecha("FechaFinal") + " + 1)";

        /// <summary>
        /// Inner joins mean an order missing its company, unit, client, product or executive person
        /// is not counted. The end test is less than the end date plus one day, so the whole final
        /// day is included: an end date of day 10 keeps orders created late on day 10 and drops day
        /// 11. Each array filter is skipped when its parameter is null, through the CAST to
        /// bigint[] IS NULL test.
        /// </summary>
        private static readonly string Ordenes = @" FROM OrdenTrabajo ot JOIN Empresa e ON e.Id = ot.EmpresaId JOIN UnidadNegocio un ON un.Id = ot.UnidadNegocioId
                JOIN Cliente c ON c.Id = ot.ClienteId JOIN ClienteProducto cp ON cp.Id = ot.ProductoId
                JOIN Usuario ue ON ue.Id = ot.EjecutivoId JOIN Persona pe ON pe.Id = ue.PersonaId
            WHERE " + EnRango("ot.FechaHoraCreacion") + @"
                AND (CAST(@Empresas AS bigint[]) IS NULL OR ot.EmpresaId = ANY(@Empresas)) AND (CAST(@Unidades AS bigint[]) IS NULL OR ot.UnidadNegocioId = ANY(@Unidades))
                AND (CAST(@Estados AS bigint[]) IS NULL OR ot.EstadoId = ANY(@Estados)) AND (CAST(@Clientes AS bigint[]) IS NULL OR ot.ClienteId = ANY(@Clientes))
                AND (CAST(@Ejecutivos AS bigint[]) IS NULL OR ot.EjecutivoId = ANY(@Ejecutivos))";

        /// <summary>Niveles del reporte: llave y nombre de lo que se cuenta.</summary>
        private static readonly Dictionary<string, (string Llave, string Nombre)> Niveles = new Dictionary<string, (string, string)>
        {
            // Llave is the key column and Nombre the label SQL, both pasted into the query text.
            // The keys of this dictionary are therefore the only levels Pie, Tabla, Opciones and
            // Ids accept, and an unknown level throws KeyNotFoundException. Status labels are made
            // in SQL: 1 is Abierta, 2 is Cerrada and any other value is Trasladada.
            ["Empresa"] = ("ot.EmpresaId", "e.NombreComercial"),
            ["Unidad"] = ("ot.UnidadNegocioId", "un.Nombre"),
            ["Estado"] = ("ot.EstadoId", "CASE ot.EstadoId WHEN 1 THEN 'Abierta' WHEN 2 THEN 'Cerrada' ELSE 'Trasladada' END"),
            ["Cliente"] = ("ot.ClienteId", "c.NombreComercial"),
            ["Ejecutivo"] = ("ot.EjecutivoId", "concat_ws(' ', pe.PrimerNombre, pe.PrimerApellido)"),
            ["Producto"] = ("ot.ProductoId", "cp.Nombre"),
        };

        /// <summary>Filtro del reporte; una lista nula (o un valor 0) no filtra.</summary>
        private class Filtro
        {
            /// <summary>
            /// Kept as text and parsed in SQL by Fecha, which uses DD/MM/YYYY when the string holds
            /// a slash and otherwise casts it as an ISO date.
            /// </summary>
            public string FechaInicial, FechaFinal;
            /// <summary>
            /// Null means no filter on that column. Uno and Varios give null instead of an empty
            /// array, because ANY over an empty array would match no order.
            /// </summary>
            public long[] Empresas, Unidades, Estados, Clientes, Ejecutivos;
            /// <summary>
            /// Wraps one chosen id in an array. Null, 0 and negative values give null: 5 gives [5],
            /// 0 gives null.
            /// </summary>
            public static long[] Uno(long? valor) => valor > 0 ? new[] { valor.Value } : null;
            /// <summary>
            /// A null or empty collection gives null; otherwise the ids are copied into an array.
            /// </summary>
            public static long[] Varios(IEnumerable<long> valores) => valores == null || !valores.Any() ? null : valores.ToArray();
            /// <summary>
            /// The property names match the @ parameters in Ordenes, so every query gets all seven,
            /// even when they are null.
            /// </summary>
            public object Parametros() => new { FechaInicial, FechaFinal, Empresas, Unidades, Estados, Clientes, Ejecutivos };
        }

        public ReporteTraficoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The count is cast to text as y, the label comes back as indexLabel and the key as Id.
        /// Grouping by both label and key keeps apart two entries with the same name but different
        /// ids. Rows are ordered largest first, with ties broken by name.
        /// </summary>
        private static Transaction Pie<T>(string nivel, Filtro f) =>
            ConsultarLista<T>("SELECT CAST(COUNT(*) AS text) AS y, " + Niveles[nivel].Nombre + " AS indexLabel, " + Niveles[nivel].Llave + " AS Id" + Ordenes +
                " GROUP BY 2, 3 ORDER BY COUNT(*) DESC, 2", f.Parametros());

        /// <summary>
        /// Returns one row per label with its count, and the label column is called Empresa at
        /// every level. Grouping by label alone merges entries that share a name.
        /// </summary>
        private static Transaction Tabla<T>(string nivel, Filtro f, RequestDT request) =>
            Paginar<T>(request, "SELECT " + Niveles[nivel].Nombre + " AS Empresa, COUNT(*) AS Cant" + Ordenes + " GROUP BY 1", f.Parametros());

        /// <summary>
        /// Distinct key/label pairs of the orders that pass the filter, so the next level offers
        /// only entries with orders in range.
        /// </summary>
        private static Transaction Opciones<T>(string nivel, Filtro f, RequestDT request) =>
            Paginar<T>(request, "SELECT DISTINCT CAST(" + Niveles[nivel].Llave + " AS text) AS Value, " + Niveles[nivel].Nombre + " AS Text" + Ordenes, f.Parametros());

        private static List<T> Ids<T>(string nivel, string alias, Filtro f, long? usuarioId)
        {
            using (var c = Conexion())
                return c.Query<T>("SELECT DISTINCT " + Niveles[nivel].Llave + " AS " + alias + ", CAST(@usuarioId AS bigint) AS UsuarioId" + Ordenes,
                    new DynamicParameters(f.Parametros()).Con("usuarioId", usuarioId)).ToList();
        }

        /// <summary>Empresas activas del usuario.</summary>
        public Transaction ListaEmpresas<T>(long usuarioId) =>
            ConsultarLista<T>(@"SELECT CAST(e.Id AS text) AS Value, e.NombreComercial AS Text FROM UsuarioEmpresa ue JOIN Empresa e ON e.Id = ue.EmpresaId
                WHERE ue.UsuarioId = @usuarioId AND ue.Estado ORDER BY 2", new { usuarioId });

        /// <summary>
        /// First level, filtered only by the date range and the chosen companies.
        /// </summary>
        public Transaction ReporteEmpresas<T>(string fechaInicial, string fechaFinal, List<long> empresasId) =>
            Pie<T>("Empresa", new Filtro { FechaInicial = fechaInicial, FechaFinal = fechaFinal, Empresas = Filtro.Varios(empresasId) });

        public Transaction ReporteEmpresasTablas<T>(string fechaInicial, string fechaFinal, List<long> empresasId, RequestDT request) =>
            Tabla<T>("Empresa", new Filtro { FechaInicial = fechaInicial, FechaFinal = fechaFinal, Empresas = Filtro.Varios(empresasId) }, request);

        /// <summary>Unidades de negocio de la empresa que tiene el usuario (todas si no tiene unidades asignadas).</summary>
        public Transaction ReporteUnidadesNegocioFiltro<T>(long empresaId, RequestDT request, long? usuarioId) =>
            Paginar<T>(request, Unidades.Replace("{0}", "CAST(un.Id AS text) AS Value, un.Nombre AS Text"), new { empresaId, usuarioId });

        /// <summary>
        /// Same unit rule as ReporteUnidadesNegocioFiltro, returned as (UsuarioId, UnidadNegocio)
        /// rows in a list instead of a page.
        /// </summary>
        public List<T> UnidadesNegocioArrayId<T>(long empresaId, long? usuarioId)
        {
            using (var c = Conexion())
                return c.Query<T>(Unidades.Replace("{0}", "CAST(@usuarioId AS bigint) AS UsuarioId, un.Id AS UnidadNegocio"), new { empresaId, usuarioId }).ToList();
        }

        /// <summary>
        /// {0} is replaced with the select list. A unit is included when the user has an active
        /// assignment to it, or when the user has no active unit assignment at all. A user with
        /// units therefore sees only those, while one with none, or a null usuarioId, sees every
        /// unit of the company.
        /// </summary>
        private const string Unidades = @"SELECT {0} FROM UnidadNegocio un WHERE un.EmpresaId = @empresaId
                AND (EXISTS (SELECT 1 FROM UsuarioUnidad uu WHERE uu.UsuarioId = @usuarioId AND uu.UnidadNegocioId = un.Id AND uu.Estado)
                    OR NOT EXISTS (SELECT 1 FROM UsuarioUnidad uu WHERE uu.UsuarioId = @usuarioId AND uu.Estado))";

        /// <summary>
        /// The company comes as a single id and the units as the selected list.
        /// </summary>
        public Transaction ReporteUnidadNegocioPie<T>(UnidadNegocioPieViewModel m) =>
            Pie<T>("Unidad", new Filtro { FechaInicial = m.FechaInicial, FechaFinal = m.FechaFinal, Empresas = Filtro.Uno(m.EmpresasId), Unidades = Filtro.Varios(m.ListaUnidadesNegocioId) });

        public Transaction ReporteUnidadesTablas<T>(string fechaInicial, string fechaFinal, long empresaId, List<long> unidades, long? usuarioId, RequestDT request) =>
            Tabla<T>("Unidad", new Filtro { FechaInicial = fechaInicial, FechaFinal = fechaFinal, Empresas = Filtro.Uno(empresaId), Unidades = Filtro.Varios(unidades) }, request);

        /// <summary>
        /// Counts by status within one company and one unit; either given as 0 drops that filter.
        /// </summary>
        public Transaction ReporteEstadoUnidadNegocioPie<T>(EstadoUnidadNegocioPieViewModel m) =>
            Pie<T>("Estado", new Filtro { FechaInicial = m.FechaInicial, FechaFinal = m.FechaFinal, Empresas = Filtro.Uno(m.EmpresasId), Unidades = Filtro.Uno(m.UnidadNegocioId), Estados = Filtro.Varios(m.listaEstados) });

        public Transaction ReporteEstadosUnidadesTablas<T>(string fechaInicial, string fechaFinal, long empresaId, long unidadNegocioId, List<long> estados, long? usuarioId, RequestDT request) =>
            Tabla<T>("Estado", new Filtro { FechaInicial = fechaInicial, FechaFinal = fechaFinal, Empresas = Filtro.Uno(empresaId), Unidades = Filtro.Uno(unidadNegocioId), Estados = Filtro.Varios(estados) }, request);

        /// <summary>
        /// Base filter for the client, executive and product levels: one company, one unit and one
        /// status. Any of them given as 0 or null drops its filter.
        /// </summary>
        private static Filtro PorEstado(long empresaId, long? unidadId, long estado, string fechaInicial, string fechaFinal) =>
            new Filtro { FechaInicial = fechaInicial, FechaFinal = fechaFinal, Empresas = Filtro.Uno(empresaId), Unidades = Filtro.Uno(unidadId), Estados = Filtro.Uno(estado) };

        public Transaction ReporteClienteFiltro<T>(long empresaId, long unidadId, long estado, string fechaInicial, string fechaFin, RequestDT request, long? usuarioId) =>
            Opciones<T>("Cliente", PorEstado(empresaId, unidadId, estado, fechaInicial, fechaFin), request);

        /// <summary>
        /// Keys of the clients with orders under the status filter, each with the user id, aliased
        /// ClienteId.
        /// </summary>
        public List<T> ClienteArrayId<T>(long empresaId, string fechaInicial, string fechaFin, long unidadId, long estado, long? usuarioId) =>
            Ids<T>("Cliente", "ClienteId", PorEstado(empresaId, unidadId, estado, fechaInicial, fechaFin), usuarioId);

        public Transaction ReporteClientePie<T>(ClientePieViewModel m)
        {
            var f = PorEstado(m.EmpresasId, m.UnidadNegocioId, m.EstadoUnidad, m.FechaInicial, m.FechaFinal);
            // Adds the chosen clients on top of the status filter.
            f.Clientes = Filtro.Varios(m.ListaClientes);
            return Pie<T>("Cliente", f);
        }

        public Transaction ReporteClientesDataTable<T>(string fechaInicial, string fechaFinal, long empresaId, long unidadNegocioId, long estado, List<long> clientes, long? usuarioId, RequestDT request)
        {
            var f = PorEstado(empresaId, unidadNegocioId, estado, fechaInicial, fechaFinal);
            f.Clientes = Filtro.Varios(clientes);
            return Tabla<T>("Cliente", f, request);
        }

        /// <summary>
        /// Adds one client to PorEstado; a clienteId of 0 or null leaves clients unfiltered.
        /// </summary>
        private static Filtro PorCliente(long empresaId, long? unidadId, long estado, string fechaInicial, string fechaFinal, long? clienteId)
        {
            var f = PorEstado(empresaId, unidadId, estado, fechaInicial, fechaFinal);
            f.Clientes = Filtro.Uno(clienteId);
            return f;
        }

        /// <summary>
        /// Keys of the executives of the chosen client's orders, aliased EjecutivoId.
        /// </summary>
        public List<T> ListaEjecutivos<T>(long empresaId, string fechaInicial, string fechaFin, long unidadId, long estado, long? usuarioId, long clienteId) =>
            Ids<T>("Ejecutivo", "EjecutivoId", PorCliente(empresaId, unidadId, estado, fechaInicial, fechaFin, clienteId), usuarioId);

        public Transaction ReporteEjecutivoFiltro<T>(long empresaId, long unidadId, long estado, string fechaInicial, string fechaFin, RequestDT request, long? usuarioId, long clienteId) =>
            Opciones<T>("Ejecutivo", PorCliente(empresaId, unidadId, estado, fechaInicial, fechaFin, clienteId), request);

        public Transaction EjecutivoPie<T>(EjecutivoPieViewModel m)
        {
            var f = PorCliente(m.EmpresasId, m.UnidadNegocioId, m.EstadoUnidad, m.FechaInicial, m.FechaFinal, m.ClienteId);
            // Narrows the executive chart to the chosen executives.
            f.Ejecutivos = Filtro.Varios(m.ListaEjecutivos);
            return Pie<T>("Ejecutivo", f);
        }

        public Transaction ReporteEjecutivosDataTable<T>(string fechaInicial, string fechaFinal, long empresaId, long unidadNegocioId, long estado, long clienteId, List<long> ejecutivos, long? usuarioId, RequestDT request)
        {
            var f = PorCliente(empresaId, unidadNegocioId, estado, fechaInicial, fechaFinal, clienteId);
            f.Ejecutivos = Filtro.Varios(ejecutivos);
            return Tabla<T>("Ejecutivo", f, request);
        }

        public Transaction ProductoPie<T>(ProductoPieViewModel m)
        {
            var f = PorCliente(m.EmpresasId, m.UnidadNegocioId, m.EstadoUnidad, m.FechaInicial, m.FechaFinal, m.ClienteId);
            // At the product level one executive is fixed, and 0 leaves executives unfiltered.
            f.Ejecutivos = Filtro.Uno(m.EjecutivoId);
            return Pie<T>("Producto", f);
        }

        public Transaction ProductosDataTable<T>(long empresaId, long unidadNegocioId, long estado, string fechaInicial, string fechaFinal, RequestDT request, long? usuarioId, long clienteId, long ejecutivoId)
        {
            var f = PorCliente(empresaId, unidadNegocioId, estado, fechaInicial, fechaFinal, clienteId);
            f.Ejecutivos = Filtro.Uno(ejecutivoId);
            return Tabla<T>("Producto", f, request);
        }
    }

    /// <summary>
    /// Chainable Add for Dapper's DynamicParameters, used by Ids to append usuarioId after the
    /// filter's properties.
    /// </summary>
    internal static class ParametrosExtension
    {
        public static DynamicParameters Con(this DynamicParameters p, string nombre, object valor)
        {
            p.Add(nombre, valor);
            // Returns the same instance, so calls can be chained inside an argument list.
            return p;
        }
    }
}
