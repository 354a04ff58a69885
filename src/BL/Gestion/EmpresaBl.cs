using Dapper;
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

        public Transaction ConsultarPaisPorId(long id) =>
            Ejecutar(c => new Transaction { State = TransactionState.Ok, Result = c.ExecuteScalar<long>("SELECT PaisId FROM Empresa WHERE Id = @id", new { id }) });

        public Transaction ListarOpcionesPorCiudadId<T>(long ciudadId) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, NombreComercial AS Text FROM Empresa WHERE Estado AND CiudadId = @ciudadId ORDER BY NombreComercial", new { ciudadId });
    }
}
