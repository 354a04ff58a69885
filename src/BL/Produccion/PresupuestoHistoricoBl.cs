/*
 * Computes profitability figures by joining SQL fragments. Rentabilidad opens an outer SELECT over
 * a derived table t, PresupuestoBl.Totales fills t with the version's totals, and the caller
 * closes it with ") t". Each margin subtracts internal and associated costs from the external
 * amount and adds the commission; the net figures also subtract factoring. For example, external
 * subtotal 1000, internal 600, associated 100 and commission 50 give a commercial percentage of
 * (1000 - 600 - 100 + 50) * 100 / 1000 = 35. A zero external subtotal gives 0 instead of a
 * division error.
 */
using PPE.Utils;

namespace BL.Produccion
{
    /// <summary>
    /// Histórico de un presupuesto y su rentabilidad.
    /// </summary>
    public class PresupuestoHistoricoBl : BaseBl
    {
        /// <summary>Rentabilidad de una versión a partir de sus totales (PresupuestoBl.Totales).</summary>
        internal const string Rentabilidad = @"SELECT t.SubTotalAsociados, t.SubTotalInterno, t.TotalCostoInterno, t.SubTotalExterno, t.TotalCostoExterno,
                t.TotalCostoInterno + t.TotalCostoAsociados AS TotalCostoInternoConAsociado,
                t.SubTotalExterno - t.SubTotalInterno - t.SubTotalAsociados AS RentabilidadBruta,
                t.TotalCostoExterno - t.TotalCostoInterno - t.TotalCostoAsociados AS TotalRentabilidadBruta,
                t.SubTotalExterno - t.SubTotalInterno - t.SubTotalAsociados + t.ValorComision AS RentabilidadBrutaComision,
                t.TotalCostoExterno - t.TotalCostoInterno - t.TotalCostoAsociados + t.ValorComision AS TotalRentabilidadBrutaComision,
                t.SubTotalExterno - t.SubTotalInterno - t.SubTotalAsociados + t.ValorComision - t.Factoring AS RentabilidadNeta,
                t.TotalCostoExterno - t.TotalCostoInterno - t.TotalCostoAsociados + t.ValorComision - t.Factoring AS TotalRentabilidadNeta,
                CASE WHEN t.SubTotalExterno = 0 THEN 0 ELSE (t.SubTotalExterno - t.SubTotalInterno - t.SubTotalAsociados + t.ValorComision) * 100 / t.SubTotalExterno END AS PorcentajeUtilidadComercial,
                t.ValorComision
            FROM (";

        public PresupuestoHistoricoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Orden numbers the history rows by FechaHora, with Id breaking ties, so rows saved at the
        /// same instant keep insertion order. Dates come back already formatted as text.
        /// </summary>
        public Transaction Listar<T>(long presupuestoId, RequestDT request) =>
            Paginar<T>(request, @"SELECT ROW_NUMBER() OVER (ORDER BY h.FechaHora, h.Id) AS Orden, h.VersionInterna, h.VersionExterna, h.Referencia,
                    to_char(h.VigenciaInicial, 'DD/MM/YYYY') AS FechaVigenciaInicial, to_char(h.VigenciaFinal, 'DD/MM/YYYY') AS FechaVigenciaFinal,
                    h.NotaAdicional, h.NumeroAprobacion, h.LugarEjecucion, h.DirigidoA, h.Observaciones, e.Nombre AS EstadoPresupuesto,
                    pe.PrimerNombre || ' ' || pe.PrimerApellido AS PersonaModificacion, to_char(h.FechaHora, 'DD/MM/YYYY HH24:MI') AS FechaHoraModificacion
                FROM PresupuestoHistorico h JOIN EstadoPresupuesto e ON e.Id = h.EstadoPresupuestoId
                JOIN Usuario u ON u.Id = h.UsuarioId JOIN Persona pe ON pe.Id = u.PersonaId
                WHERE h.PresupuestoId = @presupuestoId", new { presupuestoId });

        /// <summary>Rentabilidad de la versión vigente con todos sus ítems.</summary>
        public Transaction ConsultarRentabilidadPresupuesto<T>(long id) => Consultar<T>(id, "");

        /// <summary>Rentabilidad final: solo los ítems ejecutados (en una orden de compra o de producción).</summary>
        public Transaction ConsultarRentabilidadPresupuestoFinal<T>(long id) =>
            Consultar<T>(id, "AND (i.OrdenCompraId IS NOT NULL OR i.OrdenProduccionId IS NOT NULL)");

        private static Transaction Consultar<T>(long id, string filtro) =>
            ConsultarUno<T>(Rentabilidad + string.Format(PresupuestoBl.Totales, filtro)
                .Replace("@versionId", "(SELECT MAX(Id) FROM PresupuestoVersion WHERE PresupuestoId = @id)") + ") t", new { id });
    }
}
