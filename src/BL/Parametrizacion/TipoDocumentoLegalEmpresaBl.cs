using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoDocumentoLegalEmpresaBl : CatalogoBl
    {
        public TipoDocumentoLegalEmpresaBl(SesionModel sesion = null) : base(sesion, "TipoDocumentoLegalEmpresa", "un tipo de documento legal de empresa") { }

        /// <summary>
        /// Opciones activas para las empresas del país (el catálogo no distingue países: son las mismas para todos).
        /// </summary>
        public Transaction ListarOpcionesPorPais<T>(long paisId) => ListarOpciones<T>();
    }
}
