using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>
    /// Grupos tarifarios de los clientes (catálogo de nombre y estado).
    /// </summary>
    public class ClienteGrupoTarifarioBl : CatalogoBl
    {
        public ClienteGrupoTarifarioBl(SesionModel sesion = null) : base(sesion, "ClienteGrupoTarifario", "un grupo tarifario") { }

        public Transaction ConsultarPorId<T>(long id) => Consultar<T>(id);
    }
}
