/*
 * Severance fund catalog on CatalogoBl, parent Pais via PaisId. Country options come from
 * ListarOpcionesPorPadre.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class EntidadCesantiaBl : CatalogoBl
    {
        public EntidadCesantiaBl(SesionModel sesion = null) : base(sesion, "EntidadCesantia", "una entidad de cesantías en el país", "Pais", "PaisId", "Pais") { }

        public Transaction ListarOpcionesPorPais<T>(long paisId) => ListarOpcionesPorPadre<T>(paisId);
    }
}
