using PPE.Utils;
using SelraVia.Areas.Produccion.Models;

namespace BL.Produccion
{
    /// <summary>
    /// Aprobación de la cancelación de un presupuesto: pendiente de cancelación (14), cancelado (15) o cancelación rechazada (16).
    /// </summary>
    public class AprobacionCancelacionPresupuestoBl : AprobacionBl
    {
        public AprobacionCancelacionPresupuestoBl(SesionModel sesion = null) : base(sesion, 3, 14, 15, 16) { }

        public Transaction Crear(AprobacionCancelacionPresupuestoCrearViewModel model) => Crear(model.PresupuestoId, model.Observaciones);

        public Transaction Responder(AprobacionCancelacionPresupuestoResponderViewModel model) => Responder(model.AprobacionCancelacionPresupuestoGrupoUsuarioId, model.AprobacionStatusId, model.Observaciones);
    }
}
