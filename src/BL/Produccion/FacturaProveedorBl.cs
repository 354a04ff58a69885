/*
 * Records supplier invoices against purchase orders, cancels them and reads them back, keeping the
 * order's state in step. Crear and Cancelar each do their writes in one transaction on the
 * connection that Ejecutar hands in. Crear inserts the invoice and its attachment rows and moves
 * the order from state 1 to 3. Cancelar sets the invoice to Estado 2 and moves the order back to 1
 * once no registered invoice remains. The read queries share the Origen join block, and the
 * single-invoice lookups put the Detalle column list in front of it; invoice Estado 1 reads as
 * Registrada and any other value as Cancelada.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;

namespace BL.Produccion
{
    /// <summary>
    /// Facturas de proveedor sobre una orden de compra: registrar (la orden queda Facturada pendiente por aprobar) con sus adjuntos, cancelar y consultas.
    /// </summary>
    public class FacturaProveedorBl : BaseBl
    {
        /// <summary>
        /// Inner joins drop any invoice whose document type, order, order state, budget, budget
        /// version, supplier or user row is missing. Company, client and work order are left joins,
        /// so those columns come back null when the budget has none.
        /// </summary>
        internal const string Origen = @"FROM FacturaProveedor f
            JOIN FacturaTipoDocumento td ON td.Id = f.TipoDocumentoId
            JOIN OrdenCompra o ON o.Id = f.OrdenCompraId
            JOIN EstadoOrdenCompra eo ON eo.Id = o.EstadoOrdenCompraId
            JOIN Presupuesto p ON p.Id = o.PresupuestoId
            JOIN PresupuestoVersion v ON v.Id = o.PresupuestoVersionId
            JOIN Proveedor pr ON pr.Id = o.ProveedorId
            JOIN Usuario u ON u.Id = f.UsuarioId
            LEFT JOIN Empresa e ON e.Id = p.EmpresaId
            LEFT JOIN Cliente c ON c.Id = p.ClienteId
            LEFT JOIN OrdenTrabajo ot ON ot.Id = p.OrdenTrabajoId";

        /// <summary>
        /// Dates come back as DD/MM/YYYY text and money as float8, so callers get display strings
        /// and doubles. Both users of this list sort by f.Estado and then f.Id DESC, and keep one
        /// row. Example: with invoice 5 registered and invoice 7 cancelled, invoice 5 is returned;
        /// the newest cancelled invoice comes back only when none is registered.
        /// </summary>
        private const string Detalle = @"SELECT f.Id, o.Id AS OrdenCompra, e.NombreComercial AS Empresa, c.NombreComercial AS Cliente, ot.Codigo AS OrdenTrabajo,
                ot.Referencia AS ReferenciaOrdenTrabajo, p.Id AS NumeroPresupuesto, v.VersionInterna AS VersionPresupuestoInterno, v.VersionExterna AS VersionPresupuestoExterno,
                to_char(o.FechaRadicacion, 'DD/MM/YYYY') AS FechaRadicacion, pr.NombreComercial AS Proveedor, pr.NombreLegal AS RazonSocialProveedor, pr.Nit AS NitProveedor,
                pr.Telefono AS TelefonoProveedor, CAST(f.ValorDocumento AS float8) AS Subtotal, CAST(f.ImpuestoDocumento AS float8) AS Impuesto,
                CAST(f.ValorTotalDocumento AS float8) AS ValorTotal, CAST(f.Volumen AS bigint) AS Volumen, td.Nombre AS TipoDocumento, f.NumeroDocumento AS NumeroFactura,
                to_char(f.FechaDocumento, 'DD/MM/YYYY') AS FechaFactura, to_char(f.FechaVencimiento, 'DD/MM/YYYY') AS FechaVencimiento, f.Observacion, f.AdjuntoComprimido,
                to_char(f.FechaHoraRegistro, 'DD/MM/YYYY HH24:MI') AS FechaRegistro, u.UserName AS UsuarioRegistro,
                CASE f.Estado WHEN 1 THEN 'Registrada' ELSE 'Cancelada' END AS EstadoFactura, eo.Nombre AS EstadoOrden " + Origen;

        /// <summary>
        /// Crear reads _sesion.Id for UsuarioId, so it needs an instance built with a session.
        /// </summary>
        public FacturaProveedorBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Both dates must be DD/MM/YYYY strings because the insert parses them with to_date; the
        /// new invoice Id is returned in Result.
        /// </summary>
        public Transaction Crear<T>(CrearFacturaProveedorViewModel model)
        {
            // Ejecutar also receives the message about a document number repeated on the same
            // purchase order.
            return Ejecutar(c =>
            {
                // Invoice, attachments and order state are written together; if a statement throws
                // before Commit, disposing the transaction rolls back the earlier inserts.
                using (var t = c.BeginTransaction())
                {
                    // RETURNING Id gives the key that the attachment rows below reference.
                    var id = c.ExecuteScalar<long>(@"INSERT INTO FacturaProveedor (OrdenCompraId, TipoDocumentoId, NumeroDocumento, FechaDocumento, FechaVencimiento, ValorDocumento,
                            ImpuestoDocumento, ValorTotalDocumento, Volumen, Observacion, AdjuntoComprimido, UsuarioId)
                        VALUES (@OrdenCompra, @TipoDocumento, @NumeroDocumento, to_date(@FechaDocumento, 'DD/MM/YYYY'), to_date(@FechaVencimientoDocumento, 'DD/MM/YYYY'),
                            @ValorDocumento, @ImpuestoDocumento, @ValorTotalDocumento, @Volumen, @Observacion, @AdjuntoComprimido, @UsuarioId) RETURNING Id",
                        new { model.OrdenCompra, model.TipoDocumento, model.NumeroDocumento, model.FechaDocumento, model.FechaVencimientoDocumento, model.ValorDocumento,
                            model.ImpuestoDocumento, model.ValorTotalDocumento, model.Volumen, model.Observacion, model.AdjuntoComprimido, UsuarioId = _sesion.Id }, t);
                    // ListaAdjuntos must be a list, possibly empty. Each entry becomes one
                    // attachment row with its name and path.
                    foreach (var a in model.ListaAdjuntos)
                        c.Execute("INSERT INTO FacturaProveedorAdjunto (FacturaProveedorId, Nombre, Ruta) VALUES (@id, @Nombre, @Ruta)", new { id, a.Nombre, a.Ruta }, t);
                    // The EstadoOrdenCompraId = 1 guard means only an order in state 1 moves to 3.
                    // An order already in 3, or in any other state, keeps its state, and this is
                    // not reported as an error.
                    c.Execute("UPDATE OrdenCompra SET EstadoOrdenCompraId = 3 WHERE Id = @OrdenCompra AND EstadoOrdenCompraId = 1", new { model.OrdenCompra }, t);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Factura registrada correctamente.", Result = id };
                }
            }, "Ya existe un documento con ese número para la orden de compra.");
        }

        /// <summary>Las facturas de la orden de compra.</summary>
        public Transaction ListarPorId<T>(long id, RequestDT request) =>
            Paginar<T>(request, @"SELECT f.Id, u.UserName AS Usuario, to_char(f.FechaHoraRegistro, 'DD/MM/YYYY HH24:MI') AS FechaHora, td.Nombre AS TipoDocumento, f.NumeroDocumento,
                    CAST(f.ValorDocumento AS float8) AS ValorDocumento, CAST(f.ImpuestoDocumento AS float8) AS ImpuestoDocumento, CAST(f.ValorTotalDocumento AS float8) AS ValorTotalDocumento
                FROM FacturaProveedor f JOIN FacturaTipoDocumento td ON td.Id = f.TipoDocumentoId JOIN Usuario u ON u.Id = f.UsuarioId
                WHERE f.OrdenCompraId = @id AND f.Estado = 1", new { id });

        /// <summary>Los anticipos pedidos sobre los ítems o asociados de la orden de compra.</summary>
        public Transaction ListarAnticipo<T>(long id, RequestDT request) =>
            Paginar<T>(request, @"SELECT DISTINCT a.Id AS NumeroAnticipo, to_char(a.FechaAnticipo, 'DD/MM/YYYY') AS FechaSolicitud, u.UserName AS Usuario
                FROM Anticipo a JOIN AnticipoDetalle d ON d.AnticipoId = a.Id JOIN Usuario u ON u.Id = a.UsuarioId
                LEFT JOIN PresupuestoItem i ON i.Id = d.PresupuestoItemId LEFT JOIN PresupuestoItemAsociado s ON s.Id = d.PresupuestoItemAsociadoId
                WHERE i.OrdenCompraId = @id OR s.OrdenCompraId = @id", new { id });

        /// <summary>Cancela la factura; la orden de compra sin otras facturas vuelve a Registrada.</summary>
        public Transaction Cancelar(long id, long factura)
        {
            return Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // Only a registered invoice (Estado 1) that belongs to that order is changed.
                    // Zero rows means the invoice is missing, belongs to another order or is
                    // already cancelled; the message is then returned without a commit and with
                    // State left at its default.
                    if (c.Execute("UPDATE FacturaProveedor SET Estado = 2 WHERE Id = @factura AND OrdenCompraId = @id AND Estado = 1", new { id, factura }, t) == 0)
                        return new Transaction { Message = "La factura no existe o ya está cancelada." };
                    // This runs after the invoice update in the same transaction, so NOT EXISTS no
                    // longer sees the invoice just cancelled. Example: an order in state 3 with
                    // registered invoices A and B stays in 3 when A is cancelled, and returns to 1
                    // when B is cancelled too.
                    c.Execute(@"UPDATE OrdenCompra SET EstadoOrdenCompraId = 1 WHERE Id = @id AND EstadoOrdenCompraId = 3
                        AND NOT EXISTS (SELECT 1 FROM FacturaProveedor WHERE OrdenCompraId = @id AND Estado = 1)", new { id }, t);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Factura cancelada correctamente.", Result = factura };
                }
            });
        }

        /// <summary>
        /// Finds one invoice by its own Id, in either state.
        /// </summary>
        public Transaction ConsultarFactura<T>(long id) =>
            ConsultarUno<T>(@"SELECT o.Id AS OrdenCompraId, f.Id AS FacturaId, f.NumeroDocumento, pr.Nit AS NitProveedor, pr.NombreLegal,
                    CAST(f.ValorDocumento AS float8) AS ValorDocumento, CAST(f.ImpuestoDocumento AS float8) AS ImpuestoDocumento, CAST(f.ValorTotalDocumento AS float8) AS ValorTotalDocumento,
                    CASE f.Estado WHEN 1 THEN 'Registrada' ELSE 'Cancelada' END AS Estado, eo.Nombre AS EstadoOrden " + Origen + " WHERE f.Id = @id", new { id });

        /// <summary>
        /// Lists every invoice, registered and cancelled, with no filter of its own; document
        /// number, budget number and versions are cast to text.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, @"SELECT f.Id, o.Id AS OrdenCompra, CAST(f.NumeroDocumento AS text) AS Factura, e.NombreComercial AS Empresa, c.NombreComercial AS Cliente,
                    ot.Id AS OrdenTrabajo, ot.Referencia AS ReferenciaOrdenTrabajo, CAST(p.Id AS text) AS NumeroPresupuesto, CAST(v.VersionInterna AS text) AS VersionPresupuestoInterno,
                    CAST(v.VersionExterna AS text) AS VersionPresupuestoExterno, pr.NombreComercial AS Proveedor, pr.Nit AS NitProveedor, CAST(f.ValorDocumento AS float8) AS Subtotal,
                    CAST(f.ImpuestoDocumento AS float8) AS TotalImpuestos, CAST(f.ValorTotalDocumento AS float8) AS Total,
                    CASE f.Estado WHEN 1 THEN 'Registrada' ELSE 'Cancelada' END AS Estado, u.UserName AS UsuarioRegistro " + Origen);

        /// <summary>La última factura registrada de la orden de compra.</summary>
        public Transaction ListarPorOrdenCompra<T>(long ordenCompraId) =>
            ConsultarUno<T>(Detalle + " WHERE o.Id = @ordenCompraId ORDER BY f.Estado, f.Id DESC LIMIT 1", new { ordenCompraId });

        /// <summary>La factura de la orden con ese número.</summary>
        public Transaction ConsultarFacturaOrden<T>(long? ordenId, string factura) =>
            ConsultarUno<T>(Detalle + " WHERE o.Id = @ordenId AND CAST(f.NumeroDocumento AS text) = @factura ORDER BY f.Estado, f.Id DESC LIMIT 1", new { ordenId, factura });
    }
}
