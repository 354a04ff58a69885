/*
 * Health provider catalog on CatalogoBl with parent key column ParPaisId. ListarOpciones forwards
 * the country id to ListarOpcionesPorPadre.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class EntidadSaludBl : CatalogoBl
    {
        public EntidadSaludBl(SesionModel sesion = null) : base(sesion, "EntidadSalud", "una entidad de salud en el país", "Pais", "ParPaisId", "Pais") { }

        public Transaction ListarOpciones<T>(long paisId) => ListarOpcionesPorPadre<T>(paisId);
    }
}
