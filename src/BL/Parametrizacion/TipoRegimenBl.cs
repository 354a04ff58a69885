/*
 * Regime-type catalog: a plain CatalogoBl over TipoRegimen with no parent table.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoRegimenBl : CatalogoBl
    {
        public TipoRegimenBl(SesionModel sesion = null) : base(sesion, "TipoRegimen", "un tipo de régimen") { }
    }
}
