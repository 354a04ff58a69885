using PPE.Utils;

namespace BL.Gestion
{
    public class IndemnizacionBl : BaseBl
    {
        public IndemnizacionBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Empleados de la empresa con su indemnizacion calculada al retiro (o a hoy si sigue activo): ver db/08_gestion_empleados.sql.
        /// </summary>
        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, @"SELECT e.Id, e.EmpresaId, u.Nombre AS UnidadNegocio, td.Nombre AS TipoDocumento, p.Documento,
                concat_ws(' ', p.PrimerNombre, p.SegundoNombre, p.PrimerApellido, p.SegundoApellido) AS NombreCompleto, c.Nombre AS Cargo,
                to_char(e.FechaIngreso, 'DD/MM/YYYY') AS FechaIngreso, to_char(e.FechaRetiro, 'DD/MM/YYYY') AS FechaRetiro, tc.Nombre AS TipoContrato,
                CAST(e.ValorSalario AS text) AS SalarioBase, CAST(e.ValorBeneficioPrestacional AS text) AS BeneficiosNoPrestacionales,
                CAST(e.Otros AS text) AS Otros, CAST(ValorIndemnizacion(e.ValorSalario, e.FechaIngreso, COALESCE(e.FechaRetiro, current_date), e.FechaTerminacionContrato) AS text) AS ValorIndemnizacion
                FROM Empleado e JOIN Persona p ON p.Id = e.PersonaId LEFT JOIN TipoDocumento td ON td.Id = p.TipoDocumentoId
                JOIN UnidadNegocio u ON u.Id = e.UnidadNegocioId JOIN Cargo c ON c.Id = e.CargoId JOIN TipoContrato tc ON tc.Id = e.TipoContratoId
                WHERE e.EmpresaId = @empresaId", new { empresaId });
    }
}
