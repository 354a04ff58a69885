/*
 * Catalog of CategoriaActividad rows; listing, lookup, creation, edits and options all come from
 * CatalogoBl.
 */
using PPE.Utils;

namespace BL.General
{
    public class CategoriaActividadBl : CatalogoBl
    {
        public CategoriaActividadBl(SesionModel sesion = null) : base(sesion, "CategoriaActividad", "una categoría de actividad") { }
    }
}
