using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>
    /// Centros de costo de cada empresa.
    /// </summary>
    public class EmpresaCentroCostoBl : BaseBl
    {
        public EmpresaCentroCostoBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpcionesPorEmpresa<T>(long id) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM EmpresaCentroCosto WHERE EmpresaId = @id AND Estado ORDER BY Nombre", new { id });
    }
}
