/*
 * Configures AprobacionBl for quotes. With no entity table, the states land on
 * Presupuesto.EstadoPresupuestoId, and each change writes a PresupuestoBl.Historico row.
 */
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;

namespace BL.Produccion
{
    /// <summary>
    /// Aprobación de cotizaciones: pendiente por aprobar (18), aprobada (19) o rechazada (20).
    /// </summary>
    public class AprobacionCotizacionBl : AprobacionBl
    {
        /// <summary>
        /// Hierarchy type 1; the presupuesto moves to 18 while pending, then to 19 or 20.
        /// </summary>
        public AprobacionCotizacionBl(SesionModel sesion = null) : base(sesion, 1, 18, 19, 20) { }

        /// <summary>
        /// No entity id is passed, so a presupuesto can hold only one pending quote approval.
        /// </summary>
        public Transaction Crear(AprobacionCotizacionCrearViewModel model) => Crear(model.PresupuestoId, model.Observaciones);

        public Transaction Responder(AprobacionCotizacionResponderViewModel model) => Responder(model.AprobacionPresupuestoGrupoUsuarioId, model.AprobacionStatusId, model.Observaciones);
    }
}
