/*
 * Lists one row per version of a budget with its costs and margin percentages. The LATERAL
 * subquery reuses the Rentabilidad and Totales SQL with @versionId replaced by pv.Id, so the
 * totals are computed separately for each version row. Percentages divide the gross and net
 * margins by the external subtotal and are 0 when that subtotal is 0; for example, a margin of 300
 * on a subtotal of 1000 gives 30. The state comes from the budget, so every version row shows the
 * same one.
 */
using PPE.Utils;

namespace BL.Produccion
{
    /// <summary>
    /// Rentabilidad de cada versión de un presupuesto.
    /// </summary>
    public class PresupuestoRentabilidadBl : BaseBl
    {
        public PresupuestoRentabilidadBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Por versión: costos totales y porcentajes de rentabilidad bruta y neta sobre el subtotal externo.</summary>
        public Transaction Listar<T>(long presupuestoId, RequestDT request) =>
            Paginar<T>(request, @"SELECT pv.Id, pv.VersionInterna AS PresupuestoVersionInterna, pv.VersionExterna AS PresupuestoVersionExterna, e.Nombre AS EstadoPresupuesto,
                    r.TotalCostoInterno, r.TotalCostoExterno,
                    CASE WHEN r.SubTotalExterno = 0 THEN 0 ELSE r.RentabilidadBruta * 100 / r.SubTotalExterno END AS RentabilidadBruta,
                    CASE WHEN r.SubTotalExterno = 0 THEN 0 ELSE r.RentabilidadNeta * 100 / r.SubTotalExterno END AS RentabilidadNeta
                FROM PresupuestoVersion pv JOIN Presupuesto pp ON pp.Id = pv.PresupuestoId JOIN EstadoPresupuesto e ON e.Id = pp.EstadoPresupuestoId,
                    LATERAL (" + PresupuestoHistoricoBl.Rentabilidad + string.Format(PresupuestoBl.Totales, "").Replace("@versionId", "pv.Id") + @") t) r
                WHERE pv.PresupuestoId = @presupuestoId", new { presupuestoId });
    }
}
