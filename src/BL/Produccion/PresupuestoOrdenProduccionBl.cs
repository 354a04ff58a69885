/*
 * Each method forwards to the shared Ordenes helpers with the table name "OrdenProduccion" and its
 * own success message, and adds no logic of its own.
 */
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;

namespace BL.Produccion
{
    /// <summary>
    /// Órdenes de producción de un presupuesto: como las de compra (ver Ordenes), en la tabla OrdenProduccion.
    /// </summary>
    public class PresupuestoOrdenProduccionBl : BaseBl
    {
        public PresupuestoOrdenProduccionBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Creation passes the session user's Id. The model is passed whole and also split into
        /// budget, supplier, item list and associate list.
        /// </summary>
        public Transaction Crear(CrearOrdenProduccionViewModel model) =>
            Ordenes.Crear("OrdenProduccion", _sesion.Id, model.PresupuestoId, model.ProveedorId, model, model.ListaItems, model.ListaItemsAsociados, "Orden de producción creada correctamente.");

        public Transaction Listar<T>(long presupuestoId, RequestDT request) => Ordenes.Listar<T>("OrdenProduccion", presupuestoId, request);

        public Transaction Consultar<T>(long id) => Ordenes.Consultar<T>("OrdenProduccion", id);

        public Transaction Cancelar(CancelarPresupuestoOrdenProduccionViewModel model) =>
            Ordenes.Cancelar("OrdenProduccion", model.OrdenProduccionId, model.ObservacionesCancelacion, "Orden de producción cancelada correctamente.");
    }
}
