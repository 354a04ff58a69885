using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>
    /// Libro de las cuentas de ahorros de las empresas en un banco.
    /// </summary>
    public class EmpresaBancoLibroBl : BaseBl
    {
        public EmpresaBancoLibroBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Movimientos del banco, de un tipo de producto si se indica.
        /// </summary>
        public Transaction ListarCuentasAhorros<T>(long? tipoId, long bancoId, RequestDT request) =>
            Paginar<T>(request, @"SELECT l.Id, l.AFavorDe, CAST(l.Valor AS double precision) AS Valor, t.Nombre AS Tipo, l.RetiradoPor,
                to_char(l.FechaRetiro, 'DD/MM/YYYY') AS FechaRetiro, l.TipoId FROM EmpresaBancoLibro l JOIN TipoProductoBanco t ON t.Id = l.TipoId
                WHERE l.BancoId = @bancoId AND (CAST(@tipoId AS bigint) IS NULL OR l.TipoId = @tipoId)", new { tipoId, bancoId });
    }
}
