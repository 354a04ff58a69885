using PPE.Utils;

namespace BL.Gestion
{
    public class UnidadDeNegocioBl : BaseBl
    {
        public UnidadDeNegocioBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpcionesPorEmpresa<T>(long empresaId) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM UnidadNegocio WHERE Estado AND EmpresaId = @empresaId ORDER BY Nombre", new { empresaId });
    }
}
