using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>
    /// Clasificaciones de presupuesto que usa cada empresa.
    /// </summary>
    public class EmpresaPresupuestoClasificacionBl : BaseBl
    {
        public EmpresaPresupuestoClasificacionBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpcionesPorEmpresa<T>(long id) =>
            ConsultarLista<T>(@"SELECT CAST(c.Id AS text) AS Value, c.Nombre AS Text FROM EmpresaPresupuestoClasificacion e
                JOIN ClasificacionPresupuesto c ON c.Id = e.PresupuestoClasificacionId WHERE e.EmpresaId = @id ORDER BY c.Nombre", new { id });
    }
}
