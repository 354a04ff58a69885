using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>
    /// Tipos de presupuesto que usa cada empresa.
    /// </summary>
    public class EmpresaPresupuestoTipoBl : BaseBl
    {
        public EmpresaPresupuestoTipoBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpcionesPorEmpresa<T>(long id) =>
            ConsultarLista<T>(@"SELECT CAST(t.Id AS text) AS Value, t.Nombre AS Text FROM EmpresaPresupuestoTipo e
                JOIN TipoPresupuesto t ON t.Id = e.PresupuestoTipoId WHERE e.EmpresaId = @id ORDER BY t.Id", new { id });
    }
}
