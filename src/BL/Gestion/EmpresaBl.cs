using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>
    /// Empresas del grupo.
    /// </summary>
    public class EmpresaBl : BaseBl
    {
        public EmpresaBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// País de la empresa (su Id).
        /// </summary>
        public Transaction ConsultarPaisPorId(long id) =>
            ConsultarUno<long?>("SELECT PaisId FROM Empresa WHERE Id = @id", new { id });
    }
}
