/*
 * Holds the employee listing query shared by the settlement and severance listings and uses it to
 * list a company's employees with their settlement value.
 */
using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>
    /// In Empleados, inner joins on business unit, position and contract type drop any employee
    /// missing one of them, while the document type is a LEFT JOIN. concat_ws skips NULL name
    /// parts, so a missing second name leaves single spaces between the rest.
    /// </summary>
    public class LiquidacionBl : BaseBl
    {
        public LiquidacionBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Empleados de la empresa con el valor calculado al retiro (o a hoy si sigue activo) que da {0} (liquidación o indemnización): ver db/08_gestion_empleados.sql.
        /// </summary>
        internal const string Empleados = @"SELECT e.Id, e.EmpresaId, u.Nombre AS UnidadNegocio, td.Nombre AS TipoDocumento, p.Documento,
                concat_ws(' ', p.PrimerNombre, p.SegundoNombre, p.PrimerApellido, p.SegundoApellido) AS NombreCompleto, c.Nombre AS Cargo,
                to_char(e.FechaIngreso, 'DD/MM/YYYY') AS FechaIngreso, to_char(e.FechaRetiro, 'DD/MM/YYYY') AS FechaRetiro, tc.Nombre AS TipoContrato,
                CAST(e.ValorSalario AS text) AS SalarioBase, CAST(e.ValorBeneficioPrestacional AS text) AS BeneficiosNoPrestacionales,
                CAST(e.Otros AS text) AS Otros, {0}
                FROM Empleado e JOIN Persona p ON p.Id = e.PersonaId LEFT JOIN TipoDocumento td ON td.Id = p.TipoDocumentoId
                JOIN UnidadNegocio u ON u.Id = e.UnidadNegocioId JOIN Cargo c ON c.Id = e.CargoId JOIN TipoContrato tc ON tc.Id = e.TipoContratoId
                WHERE e.EmpresaId = @empresaId";

        /// <summary>
        /// string.Format fills {0} with one extra column, so any literal brace added to Empleados
        /// must be doubled or Format throws. The end date is the retirement date, or today's date
        /// when it is NULL, so active employees are valued as of today.
        /// </summary>
        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, string.Format(Empleados, "CAST(ValorLiquidacion(e.ValorSalario, e.FechaIngreso, COALESCE(e.FechaRetiro, current_date)) AS text) AS ValorLiquidacion"),
                new { empresaId });
    }
}
