using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoProductoBancoBl : CatalogoBl
    {
        public TipoProductoBancoBl(SesionModel sesion = null) : base(sesion, "TipoProductoBanco", "un tipo de producto bancario") { }

        /// <summary>
        /// Tipos activos para un select (lo llaman los productos y libros de las empresas en los bancos).
        /// </summary>
        public Transaction ConsultarLista<T>() => ListarOpciones<T>();
    }
}
