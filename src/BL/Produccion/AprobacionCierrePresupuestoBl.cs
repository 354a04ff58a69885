using PPE.Utils;
using SelraVia.Areas.Produccion.Models;

namespace BL.Produccion
{
    /// <summary>
    /// Aprobación del cierre de un presupuesto: pendiente de cierre (11), cerrado (12) o cierre rechazado (13).
    /// </summary>
    public class AprobacionCierrePresupuestoBl : AprobacionBl
    {
        public AprobacionCierrePresupuestoBl(SesionModel sesion = null) : base(sesion, 6, 11, 12, 13) { }

        public Transaction Crear(AprobacionCierrePresupuestoCrearViewModel model) => Crear(model.PresupuestoId, model.Observaciones);

        public Transaction Responder(AprobacionCierrePresupuestoResponderViewModel model) => Responder(model.AprobacionCierrePresupuestoGrupoUsuarioId, model.AprobacionStatusId, model.Observaciones);
    }
}
