/*
 * Legal document types per country, linked to Pais through the ParPaisId column; CatalogoBl runs
 * the queries.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoDocumentoLegalBl : CatalogoBl
    {
        public TipoDocumentoLegalBl(SesionModel sesion = null) : base(sesion, "TipoDocumentoLegal", "un tipo de documento legal en el país", "Pais", "ParPaisId", "Pais") { }

        /// <summary>
        /// Active options for one country, filtered on ParPaisId.
        /// </summary>
        public Transaction ListarOpcionesPorPais<T>(long paisId) => ListarOpcionesPorPadre<T>(paisId);
    }
}
