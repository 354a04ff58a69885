using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>
    /// Empresas del grupo (issue 6); aquí solo lo que piden las páginas de proveedores.
    /// </summary>
    public class EmpresaBl : BaseBl
    {
        public EmpresaBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpcionesPorEstadoActivo<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, NombreComercial AS Text FROM Empresa WHERE Estado ORDER BY NombreComercial");

        public Transaction ConsultarNombreLogo<T>(long id) =>
            ConsultarUno<T>("SELECT Id AS EmpresaId, NombreComercial, LogoPath FROM Empresa WHERE Id = @id", new { id });

        /// <summary>El Id del país de la empresa.</summary>
        public Transaction ConsultarPaisPorId(long id) =>
            ConsultarUno<long>("SELECT PaisId FROM Empresa WHERE Id = @id AND PaisId IS NOT NULL", new { id });
    }
}
