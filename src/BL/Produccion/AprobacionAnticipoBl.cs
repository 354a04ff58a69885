/*
 * Configures AprobacionBl for advances. Approval states go to Anticipo.EstadoAnticipoId, and the
 * request data is widened with the advance's columns.
 */
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;

namespace BL.Produccion
{
    /// <summary>
    /// Aprobación de un anticipo: pendiente de aprobación (2), aprobado (3) o rechazado (4) (EstadoAnticipo).
    /// </summary>
    public class AprobacionAnticipoBl : AprobacionBl
    {
        /// <summary>
        /// Hierarchy type 7; states 2, 3 and 4; entity table Anticipo, so CambiarEstado updates
        /// that table instead of Presupuesto.
        /// </summary>
        public AprobacionAnticipoBl(SesionModel sesion = null) : base(sesion, 7, 2, 3, 4, "Anticipo") { }

        /// <summary>
        /// Joins each request to its advance through EntidadId, adding the reason, dates, payment
        /// form and total.
        /// </summary>
        protected override string Solicitud => @"SELECT s.*, an.RazonSolicitud, an.FechaRegistro, an.FechaAnticipo, an.FormaPago, an.TotalAnticipo
            FROM (" + base.Solicitud + ") s JOIN (" + PresupuestoItemAnticipoBl.Anticipos + ") an ON an.Id = s.EntidadId";

        /// <summary>
        /// The AnticipoId becomes the entity id, so the pending-request check applies per advance.
        /// </summary>
        public Transaction Crear(AprobacionAnticipoCrearViewModel model) => Crear(model.PresupuestoId, model.Observaciones, model.AnticipoId);

        public Transaction Responder(AprobacionAnticipoResponderViewModel model) => Responder(model.AprobacionPresupuestoGrupoUsuarioId, model.AprobacionStatusId, model.Observaciones);
    }
}
