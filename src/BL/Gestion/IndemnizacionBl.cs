/*
 * Lists a company's employees with a severance value, reusing the LiquidacionBl.Empleados query
 * and filling its extra column with a call to the database function ValorIndemnizacion, cast to
 * text.
 */
using PPE.Utils;

namespace BL.Gestion
{
    public class IndemnizacionBl : BaseBl
    {
        public IndemnizacionBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Empleados de la empresa con su indemnización (LiquidacionBl.Empleados).</summary>
        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, string.Format(LiquidacionBl.Empleados,
                "CAST(ValorIndemnizacion(e.ValorSalario, e.FechaIngreso, COALESCE(e.FechaRetiro, current_date), e.FechaTerminacionContrato) AS text) AS ValorIndemnizacion"),
                new { empresaId });
    }
}
