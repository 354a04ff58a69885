/*
 * Activity-type catalog whose rows hang from a CategoriaActividad parent through CategoriaId;
 * CatalogoBl runs the queries.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoActividadBl : CatalogoBl
    {
        public TipoActividadBl(SesionModel sesion = null) : base(sesion, "TipoActividad", "un tipo de actividad en la categoría", "CategoriaActividad", "CategoriaId", "Categoria") { }

        /// <summary>
        /// Active options for one category, filtered by the parent column given to the base.
        /// </summary>
        public Transaction ListarOpcionesPorCategoria<T>(long categoriaId) => ListarOpcionesPorPadre<T>(categoriaId);
    }
}
