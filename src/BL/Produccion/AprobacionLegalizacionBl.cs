using PPE.Utils;
using SelraVia.Areas.Produccion.Models;

namespace BL.Produccion
{
    /// <summary>
    /// Aprobación de una legalización: pendiente de aprobación (2), aprobada (3) o rechazada (4) (EstadoLegalizacion).
    /// </summary>
    public class AprobacionLegalizacionBl : AprobacionBl
    {
        public AprobacionLegalizacionBl(SesionModel sesion = null) : base(sesion, 4, 2, 3, 4, "Legalizacion") { }

        public Transaction Crear(AprobacionLegalizacionCrearViewModel model) => Crear(model.PresupuestoId, model.Observaciones, model.LegalizacionId);

        public Transaction Responder(AprobacionLegalizacionResponderViewModel model) => Responder(model.AprobacionPresupuestoGrupoUsuarioId, model.AprobacionStatusId, model.Observaciones);
    }
}
