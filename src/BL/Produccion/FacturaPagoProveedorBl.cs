/*
 * Records and cancels payments of supplier invoices, moving the purchase order's state with them.
 * Crear builds the payment from the invoice and its order in one statement, keeps the order's
 * current state, stores the attachments, and sets the order to state 5. CancelarPagoProveedor
 * marks the payment cancelled and puts back the saved order state. Listing and lookup share
 * Detalle, which pairs each invoice with at most one payment. The client, product and work-order
 * selectors are delegated to FacturaClienteBl.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;

namespace BL.Produccion
{
    /// <summary>
    /// Pagos a proveedores de sus facturas: registrar (la orden de compra queda Pagada) con adjuntos, listar las facturas con su pago, consultar y cancelar.
    /// </summary>
    public class FacturaPagoProveedorBl : BaseBl
    {
        /// <summary>
        /// The lateral join picks one payment per invoice, ordered by Estado and then by newest Id.
        /// A registered payment (Estado 1) therefore wins over cancelled ones. With no payment, the
        /// pg columns are null, EstadoPago reads 'Pendiente' and NumeroPago is 0.
        /// </summary>
        private const string Detalle = @"SELECT f.Id AS IdFactura, o.Id AS OrdenCompra, p.EmpresaId, p.ClienteId, ot.ProductoId, e.NombreComercial AS Empresa, c.NombreComercial AS Cliente,
                ot.Codigo AS OrdenTrabajo, ot.Referencia AS ReferenciaOrdenTrabajo, CAST(p.Id AS text) AS NumeroPresupuesto, CAST(v.VersionInterna AS text) AS VersionPresupuestoInterno,
                CAST(v.VersionExterna AS text) AS VersionPresupuestoExterno, pr.NombreComercial AS Proveedor, pr.NombreLegal AS RazonSocialProveedor, pr.Nit AS NitProveedor,
                pr.Telefono AS TelefonoProveedor, td.Nombre AS TipoDocumento, CAST(f.NumeroDocumento AS text) AS NumeroFactura, to_char(f.FechaDocumento, 'DD/MM/YYYY') AS FechaFactura,
                to_char(f.FechaVencimiento, 'DD/MM/YYYY') AS FechaVencimiento, to_char(f.FechaHoraRegistro, 'DD/MM/YYYY HH24:MI') AS FechaRegistro,
                CASE f.Estado WHEN 1 THEN 'Registrada' ELSE 'Cancelada' END AS EstadoFactura, uf.UserName AS UsuarioRegistro, f.AdjuntoComprimido AS AdjuntoComprimidoFactura,
                CAST(f.ValorDocumento AS float8) AS Subtotal, CAST(f.ImpuestoDocumento AS float8) AS TotalImpuestos, CAST(f.ImpuestoDocumento AS float8) AS Impuesto,
                CAST(f.ValorTotalDocumento AS float8) AS Total, CAST(f.ValorTotalDocumento AS float8) AS ValorTotal, CAST(f.Volumen AS bigint) AS Volumen,
                to_char(o.FechaHoraCreacion, 'DD/MM/YYYY') AS FechaRegistroOc, uo.UserName AS UsuarioGeneroOc,
                pg.Id AS PagoId, COALESCE(pg.Id, 0) AS NumeroPago, CASE pg.Estado WHEN 1 THEN 'Pagado' WHEN 2 THEN 'Cancelado' ELSE 'Pendiente' END AS EstadoPago,
                pg.Observacion, to_char(pg.FechaPago, 'DD/MM/YYYY') AS FechaPago, up.UserName AS UsuarioRegistroPago, pg.AdjuntoComprimido AS AdjuntoComprimidoPago,
                CAST(pg.TotalPago AS float8) AS TotalPago
            FROM FacturaProveedor f
            JOIN FacturaTipoDocumento td ON td.Id = f.TipoDocumentoId
            JOIN OrdenCompra o ON o.Id = f.OrdenCompraId
            JOIN Presupuesto p ON p.Id = o.PresupuestoId
            JOIN PresupuestoVersion v ON v.Id = o.PresupuestoVersionId
            JOIN Proveedor pr ON pr.Id = o.ProveedorId
            JOIN Usuario uf ON uf.Id = f.UsuarioId
            JOIN Usuario uo ON uo.Id = o.UsuarioId
            LEFT JOIN Empresa e ON e.Id = p.EmpresaId
            LEFT JOIN Cliente c ON c.Id = p.ClienteId
            LEFT JOIN OrdenTrabajo ot ON ot.Id = p.OrdenTrabajoId
            LEFT JOIN LATERAL (SELECT * FROM FacturaPagoProveedor x WHERE x.FacturaProveedorId = f.Id ORDER BY x.Estado, x.Id DESC LIMIT 1) pg ON true
            LEFT JOIN Usuario up ON up.Id = pg.UsuarioId";

        /// <summary>
        /// Instance built without a session argument, used only by the three delegated selector
        /// methods.
        /// </summary>
        private readonly FacturaClienteBl _opciones = new FacturaClienteBl();

        public FacturaPagoProveedorBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Crear<T>(CrearFacturaPagoProveedorViewModel model)
        {
            return Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // INSERT … SELECT inserts nothing when the invoice is missing, cancelled or on
                    // another order, and the result is then null. A NumeroOrdenCompra of 0 skips
                    // the order check. EstadoOrdenAnteriorId keeps the order's current state for
                    // cancellation. ValorDescuento takes ValorIvaFactura (0 if null). A null
                    // TotalPago becomes the invoice total minus that discount; for example, 1000
                    // minus 50 gives 950.
                    var id = c.ExecuteScalar<long?>(@"INSERT INTO FacturaPagoProveedor (FacturaProveedorId, OrdenCompraId, EstadoOrdenAnteriorId, FechaPago, ImpuestoId, ValorDescuento,
                            TotalPago, AdjuntoComprimido, UsuarioId)
                        SELECT f.Id, o.Id, o.EstadoOrdenCompraId, to_date(@FechaPago, 'DD/MM/YYYY'), @ImpuestoId, COALESCE(@ValorIvaFactura, 0),
                            COALESCE(@TotalPago, f.ValorTotalDocumento - COALESCE(@ValorIvaFactura, 0)), @AdjuntoComprimido, @UsuarioId
                        FROM FacturaProveedor f JOIN OrdenCompra o ON o.Id = f.OrdenCompraId
                        WHERE f.Id = @NumeroFacturaProveedorId AND f.Estado = 1 AND (@NumeroOrdenCompra = 0 OR o.Id = @NumeroOrdenCompra) RETURNING Id",
                        new { model.FechaPago, model.ImpuestoId, model.ValorIvaFactura, model.TotalPago, model.AdjuntoComprimido, UsuarioId = _sesion.Id,
                            model.NumeroFacturaProveedorId, model.NumeroOrdenCompra }, t);
                    // Returning before Commit leaves the transaction uncommitted, and it is
                    // discarded when disposed.
                    if (id == null)
                        return new Transaction { Message = "La factura no existe en la orden de compra o está cancelada." };
                    // Each attachment row points to the payment just created.
                    foreach (var a in model.ListaAdjuntos)
                        c.Execute("INSERT INTO FacturaPagoProveedorAdjunto (FacturaPagoProveedorId, Nombre, Ruta) VALUES (@id, @Nombre, @Ruta)", new { id, a.Nombre, a.Ruta }, t);
                    // The order is found through the payment row just inserted and set to state 5.
                    c.Execute("UPDATE OrdenCompra SET EstadoOrdenCompraId = 5 WHERE Id = (SELECT OrdenCompraId FROM FacturaPagoProveedor WHERE Id = @id)", new { id }, t);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Pago registrado correctamente.", Result = id };
                }
            }, "La factura ya tiene un pago registrado.");
        }

        /// <summary>Las empresas asignadas al usuario.</summary>
        public Transaction ListarOpcionesEmpresasPermitidas<T>() =>
            ConsultarLista<T>(@"SELECT CAST(e.Id AS text) AS Value, e.NombreComercial AS Text FROM UsuarioEmpresa ue JOIN Empresa e ON e.Id = ue.EmpresaId
                WHERE ue.UsuarioId = @UsuarioId AND e.Estado ORDER BY e.NombreComercial", new { UsuarioId = _sesion.Id });

        /// <summary>
        /// The three selector methods here pass straight to the FacturaClienteBl helper.
        /// </summary>
        public Transaction ConsultarClientes<T>(long id) => _opciones.ConsultarClientes<T>(id);

        public Transaction ConsultarProductos<T>(long id) => _opciones.ConsultarProductos<T>(id);

        public Transaction ConsultarOt<T>(long empresaId, long clienteId, long productoId) => _opciones.ConsultarOt<T>(empresaId, clienteId, productoId);

        /// <summary>Las facturas de proveedor registradas, con su pago si lo tienen.</summary>
        public Transaction Listar<T>(long? empresaId, long? clienteId, long? productoId, long? otId, RequestDT request) =>
            Paginar<T>(request, Detalle + @" WHERE f.Estado = 1 AND (CAST(@empresaId AS bigint) IS NULL OR p.EmpresaId = @empresaId)
                AND (CAST(@clienteId AS bigint) IS NULL OR p.ClienteId = @clienteId) AND (CAST(@productoId AS bigint) IS NULL OR ot.ProductoId = @productoId)
                AND (CAST(@otId AS bigint) IS NULL OR p.OrdenTrabajoId = @otId)", new { empresaId, clienteId, productoId, otId });

        /// <summary>El pago con su factura (la consulta lleva números donde la lista lleva textos).</summary>
        public Transaction ListarPorIdPagoProveedor<T>(long id) =>
            ConsultarUno<T>("SELECT t.* FROM (" + Detalle.Replace("CAST(p.Id AS text) AS NumeroPresupuesto", "p.Id AS NumeroPresupuesto")
                .Replace("CAST(v.VersionInterna AS text)", "CAST(v.VersionInterna AS bigint)").Replace("CAST(v.VersionExterna AS text)", "CAST(v.VersionExterna AS bigint)")
                .Replace("CAST(f.NumeroDocumento AS text) AS NumeroFactura", "f.NumeroDocumento AS NumeroFactura")
                .Replace("COALESCE(pg.Id, 0) AS NumeroPago", "CAST(pg.Id AS text) AS NumeroPago") + ") t WHERE t.PagoId = @id", new { id });

        /// <summary>Cancela el pago con sus observaciones; la orden de compra vuelve al estado que tenía antes del pago.</summary>
        public Transaction CancelarPagoProveedor(CierrePagoViewModel model)
        {
            return Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // The whole model is passed as parameters, so its Observacion, UsuarioId and
                    // idPagoProveedor properties fill the matching placeholders. Only a registered
                    // payment is cancelled. RETURNING gives the saved previous order state, or
                    // null when no row matched.
                    var anterior = c.ExecuteScalar<long?>(@"UPDATE FacturaPagoProveedor SET Estado = 2, Observacion = @Observacion, UsuarioCancelacionId = @UsuarioId
                        WHERE Id = @idPagoProveedor AND Estado = 1 RETURNING EstadoOrdenAnteriorId", model, t);
                    if (anterior == null)
                        return new Transaction { Message = "El pago no existe o ya está cancelado." };
                    // Restores the order state saved when the payment was made. The order id is
                    // read from the same payment row.
                    c.Execute("UPDATE OrdenCompra SET EstadoOrdenCompraId = @anterior WHERE Id = (SELECT OrdenCompraId FROM FacturaPagoProveedor WHERE Id = @idPagoProveedor)",
                        new { anterior, model.idPagoProveedor }, t);
                    // Commits the cancelled payment and the restored order state together.
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Pago cancelado correctamente." };
                }
            });
        }
    }
}
