using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>
    /// Clientes asociados a una empresa.
    /// </summary>
    public class EmpresaClientesBl : BaseBl
    {
        public EmpresaClientesBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Clientes activos asociados (y activos) en la empresa.
        /// </summary>
        public Transaction ListarOpcionesPorEmpresa<T>(long empresaId) =>
            ConsultarLista<T>(@"SELECT CAST(c.Id AS text) AS Value, c.NombreComercial AS Text FROM EmpresaCliente ec JOIN Cliente c ON c.Id = ec.ClienteId
                WHERE ec.EmpresaId = @empresaId AND ec.Estado AND c.Estado ORDER BY c.NombreComercial", new { empresaId });
    }
}
