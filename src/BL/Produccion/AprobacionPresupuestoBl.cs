using PPE.Utils;
using SelraVia.Areas.Produccion.Models;

namespace BL.Produccion
{
    /// <summary>
    /// Aprobación de presupuestos: el presupuesto queda pendiente de aprobación (2) y, aprobado, pendiente de aprobación del cliente (3); rechazado (4).
    /// </summary>
    public class AprobacionPresupuestoBl : AprobacionBl
    {
        public AprobacionPresupuestoBl(SesionModel sesion = null) : base(sesion, 2, 2, 3, 4) { }

        public Transaction Crear(AprobacionPresupuestoCrearViewModel model) => Crear(model.PresupuestoId, model.Observaciones);

        public Transaction Responder(AprobacionPresupuestoResponderViewModel model) => Responder(model.AprobacionPresupuestoGrupoUsuarioId, model.AprobacionStatusId, model.Observaciones);
    }
}
