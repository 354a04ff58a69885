/*
 * Pension fund catalog on CatalogoBl. Its parent key column is given as ParPaisId, not PaisId, and
 * options go through ListarOpcionesPorPadre.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class EntidadPensionBl : CatalogoBl
    {
        public EntidadPensionBl(SesionModel sesion = null) : base(sesion, "EntidadPension", "una entidad de pensión en el país", "Pais", "ParPaisId", "Pais") { }

        public Transaction ListarOpcionesPorPais<T>(long paisId) => ListarOpcionesPorPadre<T>(paisId);
    }
}
