using PPE.Utils;

namespace BL.Gestion
{
    public class EmpresaBl : BaseBl
    {
        public EmpresaBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpcionesPorEstadoActivo<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, NombreComercial AS Text FROM Empresa WHERE Estado ORDER BY NombreComercial");

        public Transaction ConsultarNombreLogo<T>(long id) =>
            ConsultarUno<T>("SELECT Id, NombreComercial, LogoPath FROM Empresa WHERE Id = @id", new { id });

        /// <summary>
        /// País de la empresa (su Id).
        /// </summary>
        public Transaction ConsultarPaisPorId(long id) =>
            ConsultarUno<long?>("SELECT PaisId FROM Empresa WHERE Id = @id", new { id });
   
        public Transaction ListarOpcionesPorCiudadId<T>(long ciudadId) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, NombreComercial AS Text FROM Empresa WHERE Estado AND CiudadId = @ciudadId ORDER BY NombreComercial", new { ciudadId });
    }
}
