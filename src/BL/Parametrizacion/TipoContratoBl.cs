/*
 * Contract-type catalog whose rows belong to a Pais parent through PaisId; CatalogoBl runs every
 * query.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoContratoBl : CatalogoBl
    {
        public TipoContratoBl(SesionModel sesion = null) : base(sesion, "TipoContrato", "un tipo de contrato en el país", "Pais", "PaisId", "Pais") { }

        public Transaction ListarOpcionesPorPais<T>(long paisId) => ListarOpcionesPorPadre<T>(paisId);

        /// <summary>
        /// Same result as ListarOpcionesPorPais: both pass the country id to
        /// ListarOpcionesPorPadre.
        /// </summary>
        public Transaction ListarOpciones<T>(long paisId) => ListarOpcionesPorPadre<T>(paisId);
    }
}
