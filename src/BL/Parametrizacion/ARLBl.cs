/*
 * ARL catalog handled by CatalogoBl with parent Pais. Country options are fetched through
 * ListarOpcionesPorPadre.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class ARLBl : CatalogoBl
    {
        public ARLBl(SesionModel sesion = null) : base(sesion, "ARL", "una ARL en el país", "Pais", "PaisId", "Pais") { }

        public Transaction ListarOpcionesPorPais<T>(long paisId) => ListarOpcionesPorPadre<T>(paisId);
    }
}
