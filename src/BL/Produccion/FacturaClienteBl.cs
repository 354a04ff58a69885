/*
 * Records invoices issued to clients against a budget and keeps the budget's state in line with
 * what has been invoiced and paid. Pendiente gives the amount still to invoice. Crear checks each
 * new invoice against it, and Crear, Cancelar and FacturaPagoClienteBl all finish by calling
 * ActualizarEstado inside their own open transaction. ActualizarEstado derives the budget state
 * from registered invoices and payments, and writes a history row only when that state changes.
 * The remaining methods only read: selector lists of taxes, years, clients, products and work
 * orders, and paged or single invoice queries built on Detalle.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BL.Produccion
{
    /// <summary>
    /// Facturas a clientes sobre un presupuesto: crear (mueve el presupuesto a Facturado o Parcialmente facturado), cancelar, listas y consultas.
    /// </summary>
    public class FacturaClienteBl : BaseBl
    {
        /// <summary>Lo que falta por facturar: el valor externo (con impuestos) de la versión vigente menos las facturas registradas.</summary>
        internal const string Pendiente = @"SELECT COALESCE((SELECT SUM(i.CostoExterno) FROM " + PresupuestoBl.Vigente + @" v JOIN PresupuestoItemValor i ON i.PresupuestoVersionId = v.Id
                WHERE v.PresupuestoId = @PresupuestoId), 0)
            - COALESCE((SELECT SUM(f.ValorFacturaSinIva + f.ValorIvaFactura) FROM FacturaCliente f WHERE f.PresupuestoId = @PresupuestoId AND f.Estado = 1), 0)";

        /// <summary>
        /// Shared projection for Listar and ConsultarDetalleFacturaCliente; callers append only a
        /// WHERE clause. The paid amount counts only payments with Estado 1, and any invoice Estado
        /// other than 1 reads as 'Cancelada'. The left joins keep invoices whose budget has no
        /// company, client or work order.
        /// </summary>
        private const string Detalle = @"SELECT f.Id AS IdFactura, f.NumeroFactura AS Factura, to_char(f.FechaFactura, 'DD/MM/YYYY') AS FechaFactura,
                CAST(p.Id AS text) AS NumeroPresupuesto, e.NombreComercial AS Empresa, c.NombreComercial AS Cliente, cp.Nombre AS Producto, ot.Codigo AS OrdenTrabajo,
                p.EmpresaId, p.ClienteId, ot.ProductoId, f.ValorFacturaSinIva AS ValorFactura, f.ValorIvaFactura AS ValorImpuestos,
                f.ValorFacturaSinIva + f.ValorIvaFactura AS Total,
                COALESCE((SELECT SUM(pg.ValorPagado) FROM FacturaPagoCliente pg WHERE pg.FacturaClienteId = f.Id AND pg.Estado = 1), 0) AS ValorTotalPagoCliente,
                CASE f.Estado WHEN 1 THEN 'Registrada' ELSE 'Cancelada' END AS EstadoFactura,
                to_char(f.FechaHoraRegistro, 'DD/MM/YYYY HH24:MI') AS FechaRegistro, u.UserName AS UsuarioRegistro
            FROM FacturaCliente f
            JOIN Presupuesto p ON p.Id = f.PresupuestoId
            JOIN Usuario u ON u.Id = f.UsuarioId
            LEFT JOIN Empresa e ON e.Id = p.EmpresaId
            LEFT JOIN Cliente c ON c.Id = p.ClienteId
            LEFT JOIN OrdenTrabajo ot ON ot.Id = p.OrdenTrabajoId
            LEFT JOIN ClienteProducto cp ON cp.Id = ot.ProductoId";

        public FacturaClienteBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Impuestos que se suman a la factura (IVA).</summary>
        public Transaction ConsultarImpuestosRentables<T>() =>
            ConsultarLista<T>(@"SELECT CAST(i.Id AS text) AS Value, i.Nombre || ' (' || i.Porcentaje || ' %)' AS Text FROM Impuesto i
                JOIN TipoImpuesto t ON t.Id = i.TipoImpuestoId WHERE i.Estado AND t.Sigla = 'IVA' ORDER BY i.Nombre");

        /// <summary>Retenciones que el cliente descuenta al pagar.</summary>
        public Transaction ConsultarImpuestosRetencion<T>() =>
            ConsultarLista<T>(@"SELECT CAST(i.Id AS text) AS Value, i.Nombre || ' (' || i.Porcentaje || ' %)' AS Text FROM Impuesto i
                JOIN TipoImpuesto t ON t.Id = i.TipoImpuestoId WHERE i.Estado AND t.Sigla <> 'IVA' ORDER BY i.Nombre");

        /// <summary>Años en que hay facturas a clientes registradas (filtro de los reportes financieros).</summary>
        public Transaction ConsultarListaAnios<T>() =>
            ConsultarLista<T>(@"SELECT DISTINCT CAST(EXTRACT(YEAR FROM FechaFactura) AS text) AS Value, CAST(EXTRACT(YEAR FROM FechaFactura) AS text) AS Text
                FROM FacturaCliente WHERE Estado = 1 ORDER BY 1 DESC");

        /// <summary>
        /// TipoImpuestoId is cast to int inside the query, so the row can be read into a type
        /// expecting an int.
        /// </summary>
        public Transaction ConsultarDetalleImpuesto<T>(long id) =>
            ConsultarUno<T>("SELECT Id, Nombre, PaisId, CAST(TipoImpuestoId AS int) AS TipoImpuestoId, Porcentaje, Estado FROM Impuesto WHERE Id = @id", new { id });

        /// <summary>
        /// Each filter is optional: a null id or a null date makes its condition true. Blank date
        /// strings are turned into null before the call, so to_date never sees empty text. Dates
        /// are parsed as DD/MM/YYYY, and both bounds are inclusive.
        /// </summary>
        public Transaction Listar<T>(long? empresaId, long? clienteId, long? productoId, long? otId, string fechaInico, string fechaFin, RequestDT request) =>
            Paginar<T>(request, Detalle + @" WHERE (CAST(@empresaId AS bigint) IS NULL OR p.EmpresaId = @empresaId) AND (CAST(@clienteId AS bigint) IS NULL OR p.ClienteId = @clienteId)
                AND (CAST(@productoId AS bigint) IS NULL OR ot.ProductoId = @productoId) AND (CAST(@otId AS bigint) IS NULL OR p.OrdenTrabajoId = @otId)
                AND (CAST(@fechaInico AS text) IS NULL OR f.FechaFactura >= to_date(@fechaInico, 'DD/MM/YYYY'))
                AND (CAST(@fechaFin AS text) IS NULL OR f.FechaFactura <= to_date(@fechaFin, 'DD/MM/YYYY'))",
                new { empresaId, clienteId, productoId, otId, fechaInico = string.IsNullOrWhiteSpace(fechaInico) ? null : fechaInico, fechaFin = string.IsNullOrWhiteSpace(fechaFin) ? null : fechaFin });

        /// <summary>
        /// Reuses Detalle, so the single invoice comes back with the same columns as the list,
        /// including its paid amount.
        /// </summary>
        public Transaction ConsultarDetalleFacturaCliente<T>(long facturaId) =>
            ConsultarUno<T>(Detalle + " WHERE f.Id = @facturaId", new { facturaId });

        /// <summary>Las facturas del presupuesto (también las canceladas), con quién las registró y quién las canceló.</summary>
        public Transaction VerHistorico<T>(long id, RequestDT request) =>
            Paginar<T>(request, @"SELECT f.Id, f.PresupuestoId, p.EmpresaId, p.ClienteId, ot.ProductoId, p.OrdenTrabajoId, f.NumeroFactura,
                    CAST(f.ValorFacturaSinIva AS float8) AS ValorFacturaSinIva, CAST(f.ValorIvaFactura AS float8) AS ValorIvaFactura,
                    CAST(f.ValorFacturaSinIva + f.ValorIvaFactura AS float8) AS ValorTotalFactura, to_char(f.FechaFactura, 'DD/MM/YYYY') AS FechaFactura,
                    u.UserName AS UsuarioRegistro, to_char(f.FechaHoraRechazo, 'DD/MM/YYYY') AS FechaRechazo, to_char(f.FechaHoraRegistro, 'DD/MM/YYYY HH24:MI') AS HoraFecha,
                    r.UserName AS UsuarioRechazo, CASE f.Estado WHEN 1 THEN 'R' ELSE 'C' END AS EstadoSigla
                FROM FacturaCliente f JOIN Presupuesto p ON p.Id = f.PresupuestoId JOIN Usuario u ON u.Id = f.UsuarioId
                LEFT JOIN Usuario r ON r.Id = f.UsuarioRechazoId LEFT JOIN OrdenTrabajo ot ON ot.Id = p.OrdenTrabajoId
                WHERE f.PresupuestoId = @id", new { id });

        /// <summary>Las facturas registradas del presupuesto, para escoger la que se paga.</summary>
        public Transaction ListarOpcionesPorPresupuesto<T>(long id) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, NumeroFactura AS Text FROM FacturaCliente WHERE PresupuestoId = @id AND Estado = 1 ORDER BY Id", new { id });

        /// <summary>Total de la factura y lo que el cliente ha pagado de ella.</summary>
        public Transaction ConsultarValoresTotales<T>(long id) =>
            ConsultarUno<T>(@"SELECT CAST(f.ValorFacturaSinIva + f.ValorIvaFactura AS float8) AS ValorTotalFactura,
                    CAST(COALESCE((SELECT SUM(pg.ValorPagado) FROM FacturaPagoCliente pg WHERE pg.FacturaClienteId = f.Id AND pg.Estado = 1), 0) AS float8) AS ValorTotalPagoCliente
                FROM FacturaCliente f WHERE f.Id = @id", new { id });

        /// <summary>
        /// Only clients whose link to the company is active and who are themselves active are
        /// listed.
        /// </summary>
        public Transaction ConsultarClientes<T>(long id) =>
            ConsultarLista<T>(@"SELECT CAST(c.Id AS text) AS Value, c.NombreComercial AS Text FROM EmpresaCliente ec JOIN Cliente c ON c.Id = ec.ClienteId
                WHERE ec.EmpresaId = @id AND ec.Estado AND c.Estado ORDER BY c.NombreComercial", new { id });

        /// <summary>
        /// Delegates to ClienteProductoBl, which is built here without a session argument.
        /// </summary>
        public Transaction ConsultarProductos<T>(long id) => new BL.Gestion.ClienteProductoBl().ListarOpcionesPorCliente<T>(id);

        /// <summary>
        /// A work order is listed only when company, client and product all match; the text shows
        /// its code and reference.
        /// </summary>
        public Transaction ConsultarOt<T>(long empresaId, long clienteId, long productoId) =>
            ConsultarLista<T>(@"SELECT CAST(Id AS text) AS Value, Codigo || ' - ' || Referencia AS Text FROM OrdenTrabajo
                WHERE EmpresaId = @empresaId AND ClienteId = @clienteId AND ProductoId = @productoId ORDER BY Codigo", new { empresaId, clienteId, productoId });

        public Transaction Crear(CrearFacturaClienteViewModel model)
        {
            // Uses the list of invoices when it has items. Otherwise it builds a single invoice
            // from the model's flat fields, with null amounts taken as 0.
            var facturas = model.ListaDatosFactura != null && model.ListaDatosFactura.Any()
                ? model.ListaDatosFactura
                : new List<FacturaClienteViewModel> { new FacturaClienteViewModel { PresupuestoId = model.PresupuestoId, NumeroFactura = model.NumeroFactura,
                    FechaFactura = model.FechaFactura, ValorFacturaSinIva = model.ValorFacturaSinIva ?? 0, ValorIvaFactura = model.ValorIvaFactura ?? 0 } };
            // Checks every invoice before any database work. The budget id must parse as a long,
            // the number and date must not be blank, and the net value must be positive. A
            // flat-field invoice with no net value therefore fails here, because it was set to 0.
            if (facturas.Any(f => !long.TryParse(f.PresupuestoId, out _) || string.IsNullOrWhiteSpace(f.NumeroFactura) || string.IsNullOrWhiteSpace(f.FechaFactura) || f.ValorFacturaSinIva <= 0))
                return new Transaction { Message = "Debe diligenciar el presupuesto, el número, la fecha y el valor de la factura." };
            // The second argument is the duplicate-number message handed to Ejecutar for this
            // call.
            return Ejecutar(c =>
            {
                // One transaction covers the whole batch, so either all invoices are recorded or
                // none are.
                using (var t = c.BeginTransaction())
                {
                    // Collects the new invoice ids in insertion order for the result.
                    var ids = new List<long>();
                    foreach (var f in facturas)
                    {
                        // This parse cannot fail, because the check above already parsed every
                        // PresupuestoId.
                        var presupuestoId = long.Parse(f.PresupuestoId);
                        // Read inside the transaction after the earlier inserts of this loop, so
                        // invoices for the same budget share what is left. Example: a current
                        // version worth 1000 with 600 already invoiced gives 400. A first invoice
                        // of 300 then leaves 100 for the next one.
                        var pendiente = c.ExecuteScalar<decimal>(Pendiente, new { PresupuestoId = presupuestoId }, t);
                        // Compares the gross amount, net plus tax, with the pending amount.
                        // Returning here skips Commit, so disposing the transaction discards any
                        // invoices already inserted in this batch.
                        if (f.ValorFacturaSinIva + f.ValorIvaFactura > pendiente)
                            return new Transaction { Message = "El valor de la factura supera el valor pendiente por facturar del presupuesto (" + pendiente.ToString("N2") + ")." };
                        // ImpuestoId and Archivo come from the model and are the same for every
                        // invoice in the batch. The date text is parsed as DD/MM/YYYY by the
                        // database.
                        ids.Add(c.ExecuteScalar<long>(@"INSERT INTO FacturaCliente (PresupuestoId, NumeroFactura, FechaFactura, ValorFacturaSinIva, ImpuestoId, ValorIvaFactura, Archivo, UsuarioId)
                            VALUES (@presupuestoId, @NumeroFactura, to_date(@FechaFactura, 'DD/MM/YYYY'), @ValorFacturaSinIva, @ImpuestoId, @ValorIvaFactura, @Archivo, @UsuarioId) RETURNING Id",
                            new { presupuestoId, f.NumeroFactura, f.FechaFactura, f.ValorFacturaSinIva, model.ImpuestoId, f.ValorIvaFactura, model.Archivo, UsuarioId = _sesion.Id }, t));
                        // Recomputes the budget state after each insert, within the same
                        // transaction, so the next pass of the loop sees it.
                        ActualizarEstado(c, t, presupuestoId, _sesion.Id);
                    }
                    // Commits only after every invoice passed the pending check and its state
                    // update ran.
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Factura registrada correctamente.", Result = ids };
                }
            }, "Ya existe una factura registrada con ese número.");
        }

        /// <summary>
        /// Cancels one registered invoice of a budget, cancels its payments, and recomputes the
        /// budget state, all in one transaction.
        /// </summary>
        public Transaction Cancelar(long facturaId, long presupuestoId)
        {
            return Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // Only an invoice in Estado 1 that belongs to the given budget is cancelled;
                    // the canceller and time are stored with it. Zero affected rows covers a wrong
                    // id, a wrong budget and an invoice that is already cancelled.
                    if (c.Execute(@"UPDATE FacturaCliente SET Estado = 2, UsuarioRechazoId = @UsuarioId, FechaHoraRechazo = now()
                            WHERE Id = @facturaId AND PresupuestoId = @presupuestoId AND Estado = 1", new { facturaId, presupuestoId, UsuarioId = _sesion.Id }, t) == 0)
                        return new Transaction { Message = "La factura no existe o ya está cancelada." };
                    // Every payment of the invoice is set to state 2 as well, so none of them
                    // stays registered.
                    c.Execute("UPDATE FacturaPagoCliente SET Estado = 2 WHERE FacturaClienteId = @facturaId", new { facturaId }, t);
                    // Runs after both updates, so the state reflects the invoice and payments just
                    // removed.
                    ActualizarEstado(c, t, presupuestoId, _sesion.Id);
                    t.Commit();
                    // Result is the cancelled invoice id.
                    return new Transaction { State = TransactionState.Ok, Message = "Factura cancelada correctamente.", Result = facturaId };
                }
            });
        }

        /// <summary>
        /// El estado del presupuesto según sus facturas y pagos: sin facturas vuelve al que tenía antes de facturarse;
        /// con facturas, Facturado si no queda nada por facturar (o Parcialmente facturado), y Pagado / Pagado parcialmente según lo pagado.
        /// </summary>
        internal static void ActualizarEstado(IDbConnection c, IDbTransaction t, long presupuestoId, long usuarioId)
        {
            // Rules, in order. With no registered invoice, the state is the latest history state
            // other than 8, 9, 10 or 21, or the current state if history has none. If paid is
            // above 0, covers what was invoiced, and nothing is pending, the state is 9. Any other
            // payment gives 10. Nothing pending gives 8, and anything else gives 21. Example:
            // pending 0, invoiced 1000, paid 400 gives 10. Pendiente is embedded as a subquery and
            // reuses @PresupuestoId.
            var estado = c.ExecuteScalar<long>(@"SELECT CASE
                    WHEN NOT EXISTS (SELECT 1 FROM FacturaCliente WHERE PresupuestoId = @PresupuestoId AND Estado = 1) THEN COALESCE((SELECT h.EstadoPresupuestoId
                        FROM PresupuestoHistorico h WHERE h.PresupuestoId = @PresupuestoId AND h.EstadoPresupuestoId NOT IN (8, 9, 10, 21) ORDER BY h.Id DESC LIMIT 1), p.EstadoPresupuestoId)
                    WHEN pagado > 0 AND pagado >= facturado AND (" + Pendiente + @") <= 0 THEN 9
                    WHEN pagado > 0 THEN 10
                    WHEN (" + Pendiente + @") <= 0 THEN 8 ELSE 21 END
                FROM Presupuesto p,
                    LATERAL (SELECT COALESCE(SUM(ValorFacturaSinIva + ValorIvaFactura), 0) AS facturado FROM FacturaCliente WHERE PresupuestoId = @PresupuestoId AND Estado = 1) f,
                    LATERAL (SELECT COALESCE(SUM(pg.ValorPagado), 0) AS pagado FROM FacturaPagoCliente pg JOIN FacturaCliente fc ON fc.Id = pg.FacturaClienteId
                        WHERE fc.PresupuestoId = @PresupuestoId AND fc.Estado = 1 AND pg.Estado = 1) g
                WHERE p.Id = @PresupuestoId", new { PresupuestoId = presupuestoId }, t);
            // The condition EstadoPresupuestoId <> @estado makes the update touch no row when the
            // state is unchanged. PresupuestoBl.Historico therefore runs only on a real change.
            if (c.Execute("UPDATE Presupuesto SET EstadoPresupuestoId = @estado WHERE Id = @PresupuestoId AND EstadoPresupuestoId <> @estado", new { estado, PresupuestoId = presupuestoId }, t) > 0)
                c.Execute(PresupuestoBl.Historico, new { PresupuestoId = presupuestoId, UsuarioId = usuarioId }, t);
        }
    }
}
