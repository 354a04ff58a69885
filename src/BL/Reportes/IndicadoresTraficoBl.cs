/*
 * Counts work orders created in a date range for drill-down charts, from company to state to
 * client to executive, ending with a list of single orders. Every public method appends the shared
 * Ordenes filter text to its own SELECT and runs it through Consultar. Consultar turns each filter
 * string into an id or null and each date string into a date, so a filter left empty, zero or
 * non-numeric drops out of the WHERE.
 */
using PPE.Utils;
using System;
using System.Globalization;

namespace BL.Reportes
{
    /// <summary>
    /// Indicadores de tráfico: órdenes de trabajo creadas en el rango, por empresa, estado, cliente, ejecutivo (asesor) y orden.
    /// Un filtro vacío no filtra; las fechas son yyyy-MM-dd (o dd/MM/yyyy).
    /// </summary>
    public class IndicadoresTraficoBl : BaseBl
    {
        private const string Ordenes = @"FROM OrdenTrabajo ot JOIN Empresa e ON e.Id = ot.EmpresaId JOIN Cliente c ON c.Id = ot.ClienteId
            JOIN Usuario u ON u.Id = ot.EjecutivoId JOIN Persona p ON p.Id = u.PersonaId
            WHERE CAST(ot.FechaHoraCreacion AS date) BETWEEN @desde AND @hasta
                AND (@empresa IS NULL OR ot.EmpresaId = @empresa) AND (@estado IS NULL OR ot.EstadoId = @estado)
                AND (@cliente IS NULL OR ot.ClienteId = @cliente) AND (@asesor IS NULL OR ot.EjecutivoId = @asesor)";

        /// <summary>
        /// Any EstadoId other than 1 or 2 is labelled Trasladada.
        /// </summary>
        private const string Estado = "CASE ot.EstadoId WHEN 1 THEN 'Abierta' WHEN 2 THEN 'Cerrada' ELSE 'Trasladada' END";

        public IndicadoresTraficoBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOrdenesTrabajoPorEmpresas<T>(string empresaId, string fechaInicial, string fechaFinal) =>
            Consultar<T>("SELECT COUNT(*) AS y, e.NombreComercial AS indexLabel, e.Id AS id " + Ordenes + " GROUP BY e.Id, e.NombreComercial ORDER BY 2",
                empresaId, null, null, null, fechaInicial, fechaFinal);

        /// <summary>
        /// val1 carries the state id for the next drill-down level, and val2 echoes the company
        /// filter, or 0 when there is none. ORDER BY 3 sorts the rows by state id.
        /// </summary>
        public Transaction ListarEstadosOtPorEmpresa<T>(string empresaId, string fechaInicial, string fechaFinal) =>
            Consultar<T>("SELECT COUNT(*) AS y, " + Estado + " AS indexLabel, ot.EstadoId AS val1, COALESCE(@empresa, 0) AS val2 " + Ordenes + " GROUP BY ot.EstadoId ORDER BY 3",
                empresaId, null, null, null, fechaInicial, fechaFinal);

        public Transaction ListarClientesEstadosOt<T>(string empresaId, string estadoOt, string fechaInicial, string fechaFinal) =>
            Consultar<T>("SELECT COUNT(*) AS y, c.NombreComercial AS indexLabel, c.Id AS val1, COALESCE(@estado, 0) AS val2 " + Ordenes + " GROUP BY c.Id, c.NombreComercial ORDER BY 2",
                empresaId, estadoOt, null, null, fechaInicial, fechaFinal);

        public Transaction ListaAsesoresPorCliente<T>(string empresaId, string idCliente, string fechaInicial, string fechaFinal, string estadoOt) =>
            Consultar<T>("SELECT COUNT(*) AS y, p.PrimerNombre || ' ' || p.PrimerApellido AS indexLabel, u.Id AS val1, COALESCE(@cliente, 0) AS val2 " + Ordenes +
                " GROUP BY u.Id, p.PrimerNombre, p.PrimerApellido ORDER BY 2", empresaId, estadoOt, idCliente, null, fechaInicial, fechaFinal);

        /// <summary>
        /// Not grouped: it returns one row per order with y fixed at 1, labelled with the order's
        /// code, reference and state in parentheses.
        /// </summary>
        public Transaction ListarOtPorAsesores<T>(string empresaId, string idAsesor, string fechaInicial, string fechaFinal, string estadoOt, string idCliente) =>
            Consultar<T>("SELECT 1 AS y, ot.Codigo || ' ' || ot.Referencia || ' (' || " + Estado + " || ')' AS indexLabel, ot.Id AS val1, ot.EstadoId AS val2 " + Ordenes + " ORDER BY ot.Id",
                empresaId, estadoOt, idCliente, idAsesor, fechaInicial, fechaFinal);

        private static Transaction Consultar<T>(string sql, string empresa, string estado, string cliente, string asesor, string desde, string hasta) =>
            ConsultarLista<T>(sql, new { empresa = Id(empresa), estado = Id(estado), cliente = Id(cliente), asesor = Id(asesor), desde = Fecha(desde, 1900), hasta = Fecha(hasta, 2999) });

        /// <summary>
        /// Only a positive whole number becomes a filter: "7" gives 7, while "0", "-3", "abc",
        /// empty or null give null, which disables that filter.
        /// </summary>
        private static long? Id(string texto) => long.TryParse(texto, out var id) && id > 0 ? id : (long?)null;

        /// <summary>
        /// Text in neither yyyy-MM-dd nor dd/MM/yyyy, including null, falls back to January 1 of
        /// anio, which leaves that side of the range open.
        /// </summary>
        private static DateTime Fecha(string texto, int anio) =>
            DateTime.TryParseExact(texto, new[] { "yyyy-MM-dd", "dd/MM/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var fecha) ? fecha : new DateTime(anio, 1, 1);
    }
}
