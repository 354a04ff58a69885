/*
 * Configures AprobacionBl for supplier invoices. The invoice is the entity, but the state change
 * lands on its purchase order and not on the invoice or the presupuesto. The request data is
 * widened with invoice, purchase-order and work-order columns for lists and emails.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;
using System.Data;

namespace BL.Produccion
{
    /// <summary>
    /// Aprobación de una factura de proveedor (la entidad): mientras se aprueba, su orden de compra queda Facturada pendiente por aprobar (3);
    /// aprobada, Facturada (4); rechazada, vuelve a Registrada (1) para registrar otra factura (EstadoOrdenCompra).
    /// </summary>
    public class AprobacionFacturaProveedorBl : AprobacionBl
    {
        /// <summary>
        /// Hierarchy type 5; order states 3 pending, 4 approved and 1 on rejection. The entity name
        /// makes ListarJerarquia look requests up by EntidadId, so callers pass the invoice id
        /// there.
        /// </summary>
        public AprobacionFacturaProveedorBl(SesionModel sesion = null) : base(sesion, 5, 3, 4, 1, "FacturaProveedor") { }

        /// <summary>
        /// An invoice Estado of 1 shows as Registrada and any other value as Cancelada;
        /// NumeroPresupuesto repeats the request's PresupuestoId.
        /// </summary>
        protected override string Solicitud => @"SELECT s.*, CAST(f.NumeroDocumento AS text) AS NumeroDocumento, f.OrdenCompraId AS OrdenCompra, s.PresupuestoId AS NumeroPresupuesto,
                ot.Descripcion AS DescripcionOrdenTrabajo, ot.Referencia, to_char(o.FechaRadicacion, 'DD/MM/YYYY') AS FechaRadicacion,
                CASE f.Estado WHEN 1 THEN 'Registrada' ELSE 'Cancelada' END AS EstadoFactura, to_char(f.FechaDocumento, 'DD/MM/YYYY') AS FechaFactura,
                to_char(f.FechaVencimiento, 'DD/MM/YYYY') AS FechaVencimiento, f.ValorDocumento AS Valor, f.ImpuestoDocumento AS Impuestos, f.ValorTotalDocumento AS Total
            FROM (" + base.Solicitud + @") s JOIN FacturaProveedor f ON f.Id = s.EntidadId JOIN OrdenCompra o ON o.Id = f.OrdenCompraId
            JOIN Presupuesto p ON p.Id = s.PresupuestoId LEFT JOIN OrdenTrabajo ot ON ot.Id = p.OrdenTrabajoId";

        /// <summary>
        /// FacturaProveedorId is the entity id, so only one request per invoice can be pending.
        /// </summary>
        public Transaction Crear(AprobacionFacturaProveedorCrearViewModel model) => Crear(model.PresupuestoId, model.Observaciones, model.FacturaProveedorId);

        /// <summary>
        /// The view model's grupo-usuario id must be a row assigned to the session user in the
        /// current turn.
        /// </summary>
        public Transaction Responder(AprobacionFacturaProveedorResponderViewModel model) => Responder(model.AprobacionPresupuestoGrupoUsuarioId, model.AprobacionStatusId, model.Observaciones);

        /// <summary>
        /// Replaces the base update: no Presupuesto change and no history row. If the invoice id
        /// matches nothing, the subquery gives null and no order changes.
        /// </summary>
        protected override void CambiarEstado(IDbConnection c, IDbTransaction t, long presupuestoId, long? entidadId, long estado) =>
            c.Execute("UPDATE OrdenCompra SET EstadoOrdenCompraId = @estado WHERE Id = (SELECT OrdenCompraId FROM FacturaProveedor WHERE Id = @entidadId)", new { estado, entidadId }, t);
    }
}
