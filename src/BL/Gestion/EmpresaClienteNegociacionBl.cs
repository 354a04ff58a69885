using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>
    /// Lo negociado con cada cliente de una empresa (tipo y valor de la comisión).
    /// </summary>
    public class EmpresaClienteNegociacionBl : BaseBl
    {
        public EmpresaClienteNegociacionBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpcionesTipoComisionPorClienteYEmpresa<T>(long clienteId, long empresaId) =>
            ConsultarLista<T>(@"SELECT DISTINCT CAST(t.Id AS text) AS Value, t.Nombre AS Text FROM EmpresaClienteNegociacion n
                JOIN TipoComision t ON t.Id = n.TipoComisionId WHERE n.ClienteId = @clienteId AND n.EmpresaId = @empresaId AND n.Estado ORDER BY 2",
                new { clienteId, empresaId });
    }
}
