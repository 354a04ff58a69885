/*
 * Records, lists and cancels client payments on registered invoices. Crear locks the invoice row,
 * checks the payment against the invoice's open balance and inserts it. Both Crear and Cancelar
 * then call FacturaClienteBl.ActualizarEstado in the same transaction, so the budget moves between
 * its invoiced and paid states. Listing and the single lookup share the Detalle projection.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;

namespace BL.Produccion
{
    /// <summary>Pagos de los clientes sobre sus facturas; cada pago o cancelación recalcula el estado del presupuesto (Pagado / Pagado parcialmente).</summary>
    public class FacturaPagoClienteBl : BaseBl
    {
        /// <summary>
        /// Several columns appear twice under different aliases (for example ValorFactura and
        /// Subtotal, Total and ValorTotal), so readers can bind by either name. The left joins keep
        /// payments whose budget has no company, client or work order.
        /// </summary>
        private const string Detalle = @"SELECT pg.Id, CAST(pg.Id AS text) AS IdPago, f.Id AS NumeroFacturaInterno, CAST(f.Id AS text) AS NumeroInternoFactura,
                e.NombreComercial AS Empresa, c.NombreComercial AS Cliente, cp.Nombre AS Producto, ot.Codigo AS OrdenTrabajo, p.Id AS NumeroPresupuesto,
                f.NumeroFactura, to_char(f.FechaFactura, 'DD/MM/YYYY') AS FechaFactura, f.ValorFacturaSinIva AS ValorFactura, f.ValorFacturaSinIva AS Subtotal,
                f.ValorIvaFactura AS Impuestos, f.ValorIvaFactura AS Impuesto, f.ValorFacturaSinIva + f.ValorIvaFactura AS Total, f.ValorFacturaSinIva + f.ValorIvaFactura AS ValorTotal,
                uf.UserName AS UsuarioRegistro, to_char(f.FechaHoraRegistro, 'DD/MM/YYYY HH24:MI') AS FechaRegistro,
                CASE f.Estado WHEN 1 THEN 'Registrada' ELSE 'Cancelada' END AS EstadoFactura, tp.Nombre AS TipoPago, pg.ValorPagado AS TotalPago,
                to_char(pg.FechaPago, 'DD/MM/YYYY') AS FechaPago, u.UserName AS UsuarioRegistroPago, pg.Estado AS EstadoPago,
                p.EmpresaId, p.ClienteId, ot.ProductoId, p.OrdenTrabajoId
            FROM FacturaPagoCliente pg
            JOIN FacturaCliente f ON f.Id = pg.FacturaClienteId
            JOIN Presupuesto p ON p.Id = f.PresupuestoId
            JOIN FacturaPagoClienteTipo tp ON tp.Id = pg.TipoPagoId
            JOIN Usuario u ON u.Id = pg.UsuarioId
            JOIN Usuario uf ON uf.Id = f.UsuarioId
            LEFT JOIN Empresa e ON e.Id = p.EmpresaId
            LEFT JOIN Cliente c ON c.Id = p.ClienteId
            LEFT JOIN OrdenTrabajo ot ON ot.Id = p.OrdenTrabajoId
            LEFT JOIN ClienteProducto cp ON cp.Id = ot.ProductoId";

        public FacturaPagoClienteBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Crear<T>(CrearFacturaPagoClienteViewModel model)
        {
            // Rejects a missing invoice or payment type and any amount that is zero or below,
            // before a connection is used.
            if (model.FacturaId <= 0 || model.TipoPagoId <= 0 || model.ValorPagado <= 0)
                return new Transaction { Message = "Debe seleccionar la factura y el tipo de pago, y diligenciar el valor pagado." };
            return Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // FOR UPDATE locks the invoice row for the rest of the transaction. Saldo is
                    // the invoice total minus its registered payments; for example, 1190 total
                    // with 500 paid leaves 690.
                    var factura = c.QueryFirstOrDefault<(long PresupuestoId, decimal Saldo)>(@"SELECT f.PresupuestoId, f.ValorFacturaSinIva + f.ValorIvaFactura
                            - COALESCE((SELECT SUM(ValorPagado) FROM FacturaPagoCliente WHERE FacturaClienteId = f.Id AND Estado = 1), 0)
                        FROM FacturaCliente f WHERE f.Id = @FacturaId AND f.Estado = 1 FOR UPDATE", new { model.FacturaId }, t);
                    // A missing or cancelled invoice returns no row. QueryFirstOrDefault then
                    // gives the default tuple, whose PresupuestoId of 0 signals that case.
                    if (factura.PresupuestoId == 0)
                        return new Transaction { Message = "La factura no existe o está cancelada." };
                    // A payment may equal the balance but not exceed it; in the example above, 690
                    // passes and 691 is refused.
                    if (model.ValorPagado > factura.Saldo)
                        return new Transaction { Message = "El valor del pago supera el saldo de la factura (" + factura.Saldo.ToString("N2") + ")." };
                    // ValorRetencion stores the model's ValorIvaFactura, or 0 when it is null.
                    // FechaPago is parsed as DD/MM/YYYY.
                    var id = c.ExecuteScalar<long>(@"INSERT INTO FacturaPagoCliente (FacturaClienteId, TipoPagoId, ValorPagado, ImpuestoId, ValorRetencion, FechaPago, UsuarioId)
                        VALUES (@FacturaId, @TipoPagoId, @ValorPagado, @ImpuestoId, COALESCE(@ValorIvaFactura, 0), to_date(@FechaPago, 'DD/MM/YYYY'), @UsuarioId) RETURNING Id",
                        new { model.FacturaId, model.TipoPagoId, model.ValorPagado, model.ImpuestoId, model.ValorIvaFactura, model.FechaPago, UsuarioId = _sesion.Id }, t);
                    // Recomputes the budget state now that this payment counts toward the paid
                    // total.
                    FacturaClienteBl.ActualizarEstado(c, t, factura.PresupuestoId, _sesion.Id);
                    t.Commit();
                    // Result is the new payment id.
                    return new Transaction { State = TransactionState.Ok, Message = "Pago registrado correctamente.", Result = id };
                }
            });
        }

        /// <summary>
        /// Each id filter is optional: a null value makes its condition true.
        /// </summary>
        public Transaction Listar<T>(long? empresaId, long? clienteId, long? productoId, long? otId, RequestDT request) =>
            Paginar<T>(request, Detalle + @" WHERE (CAST(@empresaId AS bigint) IS NULL OR p.EmpresaId = @empresaId) AND (CAST(@clienteId AS bigint) IS NULL OR p.ClienteId = @clienteId)
                AND (CAST(@productoId AS bigint) IS NULL OR ot.ProductoId = @productoId) AND (CAST(@otId AS bigint) IS NULL OR p.OrdenTrabajoId = @otId)",
                new { empresaId, clienteId, productoId, otId });

        /// <summary>
        /// Wraps Detalle as a subquery to filter on its Id. It adds a text EstadoPago ('Registrado'
        /// for 1, otherwise 'Cancelado') beside the numeric one from t.*.
        /// </summary>
        public Transaction ListarPorIdPagoFacturaCliente<T>(long id) =>
            ConsultarUno<T>("SELECT t.*, CASE t.EstadoPago WHEN 1 THEN 'Registrado' ELSE 'Cancelado' END AS EstadoPago FROM (" + Detalle + ") t WHERE t.Id = @id", new { id });

        public Transaction Cancelar(long id)
        {
            return Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // Cancels only a registered payment and joins its invoice to return the budget
                    // id. No matching row yields null.
                    var presupuestoId = c.ExecuteScalar<long?>(@"UPDATE FacturaPagoCliente pg SET Estado = 2 FROM FacturaCliente f
                        WHERE f.Id = pg.FacturaClienteId AND pg.Id = @id AND pg.Estado = 1 RETURNING f.PresupuestoId", new { id }, t);
                    if (presupuestoId == null)
                        return new Transaction { Message = "El pago no existe o ya está cancelado." };
                    // Recomputes the budget state so the cancelled amount no longer counts as
                    // paid.
                    FacturaClienteBl.ActualizarEstado(c, t, presupuestoId.Value, _sesion.Id);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Pago cancelado correctamente.", Result = id };
                }
            });
        }
    }
}
