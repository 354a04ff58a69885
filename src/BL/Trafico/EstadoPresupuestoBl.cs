/*
 * Reports, per company, how many budgets were created in a date range and their external cost.
 * Both methods share the Presupuestos FROM/WHERE text and the parameters built by Parametros. One
 * returns chart points and the other a paged table.
 */
using PPE.Utils;
using System.Collections.Generic;
using System.Linq;

namespace BL.Trafico
{
    /// <summary>
    /// Reporte del estado de los presupuestos por empresa: cuántos se crearon en el rango de fechas y su valor externo (versión vigente).
    /// </summary>
    public class EstadoPresupuestoBl : BaseBl
    {
        /// <summary>
        /// The cast lets a null array mean no company filter; otherwise p.EmpresaId must be one of
        /// the array's ids.
        /// </summary>
        private static readonly string Presupuestos = @" FROM Presupuesto p JOIN Empresa e ON e.Id = p.EmpresaId
                LEFT JOIN (SELECT v.PresupuestoId, SUM(i.CostoExterno) AS Valor FROM " + BL.Produccion.PresupuestoBl.Vigente + @" v
                    JOIN PresupuestoItemValor i ON i.PresupuestoVersionId = v.Id GROUP BY v.PresupuestoId) pv ON pv.PresupuestoId = p.Id
            WHERE " + ReporteTraficoBl.EnRango("p.FechaHoraCreacion") + " AND (CAST(@Empresas AS bigint[]) IS NULL OR p.EmpresaId = ANY(@Empresas))";

        public EstadoPresupuestoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// A null or empty list becomes null, so either one selects every company.
        /// </summary>
        private static object Parametros(string fechaInicial, string fechaFinal, List<long> empresasId) =>
            new { FechaInicial = fechaInicial, FechaFinal = fechaFinal, Empresas = empresasId == null || empresasId.Count == 0 ? null : empresasId.ToArray() };

        /// <summary>
        /// The count is returned as text in y, largest first, with ties ordered by name.
        /// </summary>
        public Transaction ReporteEmpresas<T>(string fechaInicial, string fechaFinal, List<long> empresasId) =>
            ConsultarLista<T>("SELECT CAST(COUNT(*) AS text) AS y, e.NombreComercial AS indexLabel, p.EmpresaId AS Id" + Presupuestos + " GROUP BY 2, 3 ORDER BY COUNT(*) DESC, 2",
                Parametros(fechaInicial, fechaFinal, empresasId));

        /// <summary>
        /// Total adds the rounded external cost, counting 0 for companies whose budgets have no
        /// values.
        /// </summary>
        public Transaction ReporteEmpresasTablas<T>(string fechaInicial, string fechaFinal, List<long> empresasId, RequestDT request) =>
            Paginar<T>(request, "SELECT e.NombreComercial AS Empresa, COUNT(*) AS Cantidad, CAST(ROUND(COALESCE(SUM(pv.Valor), 0)) AS bigint) AS Total" + Presupuestos + " GROUP BY 1",
                Parametros(fechaInicial, fechaFinal, empresasId));
    }
}
