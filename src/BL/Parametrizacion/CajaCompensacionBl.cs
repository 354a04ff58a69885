/*
 * Compensation fund catalog on CatalogoBl with parent Pais via PaisId. Country options go through
 * ListarOpcionesPorPadre.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class CajaCompensacionBl : CatalogoBl
    {
        public CajaCompensacionBl(SesionModel sesion = null) : base(sesion, "CajaCompensacion", "una caja de compensación en el país", "Pais", "PaisId", "Pais") { }

        public Transaction ListarOpcionesPorPais<T>(long paisId) => ListarOpcionesPorPadre<T>(paisId);
    }
}
