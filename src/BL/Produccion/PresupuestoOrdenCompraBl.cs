/*
 * Creates, edits, cancels and lists a budget's purchase orders, builds the figures their invoices
 * need, and turns a registered production order into a purchase order. The shared Ordenes class
 * takes a table name, OrdenCompra or OrdenProduccion, and derives from it the item column name,
 * the state column and the state table, so both kinds of order go through one SQL path. An order
 * claims items and associates by writing its id into their OrdenCompraId or OrdenProduccionId
 * column, and a row with either column set counts as taken. Cancelling clears those columns again.
 * The invoice queries total the Valores fragment, and ConItems fills each listed order's item and
 * associate lists through reflection after paging.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BL.Produccion
{
    /// <summary>
    /// Órdenes de compra de un presupuesto: toman ítems y asociados de un proveedor en la versión vigente.
    /// </summary>
    public class PresupuestoOrdenCompraBl : BaseBl
    {
        public PresupuestoOrdenCompraBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// _sesion.Id is stored as the creating user; everything else comes from the model and its
        /// two id lists.
        /// </summary>
        public Transaction Crear(CrearPresupuestoOrdenCompraViewModel model) =>
            Ordenes.Crear("OrdenCompra", _sesion.Id, model.PresupuestoId, model.ProveedorId, model, model.ListaItems, model.ListaItemsAsociados, "Orden de compra creada correctamente.");

        /// <summary>
        /// Filters only by budget, so orders from every version of the budget are listed.
        /// </summary>
        public Transaction Listar<T>(long presupuestoId, RequestDT request) => Ordenes.Listar<T>("OrdenCompra", presupuestoId, request);

        public Transaction Consultar<T>(long id) => Ordenes.Consultar<T>("OrdenCompra", id);

        /// <summary>
        /// Loads the same data as Consultar.
        /// </summary>
        public Transaction Editar<T>(long id) => Ordenes.Consultar<T>("OrdenCompra", id);

        /// <summary>
        /// Only an order still in state 1 can be cancelled; its items and associates become free
        /// again.
        /// </summary>
        public Transaction Cancelar(CancelarPresupuestoOrdenCompraViewModel model) =>
            Ordenes.Cancelar("OrdenCompra", model.OrdenCompraId, model.ObservacionesCancelacion, "Orden de compra cancelada correctamente.");

        public Transaction Editar(EditarPresupuestoOrdenCompraViewModel model)
        {
            // Updates the order only while it is in state 1. The dates arrive as DD/MM/YYYY text
            // and are always overwritten, null included. LugarEntrega and Observacion keep their
            // stored value when sent as null; NotaLegal does not.
            var editada = Guardar(@"UPDATE OrdenCompra SET FechaEntrega = to_date(@FechaEntrega, 'DD/MM/YYYY'), FechaRadicacion = to_date(@FechaRadicacion, 'DD/MM/YYYY'),
                    FechaVigenciaInicial = to_date(@FechaVigenciaInicial, 'DD/MM/YYYY'), FechaVigenciaFinal = to_date(@FechaVigenciaFinal, 'DD/MM/YYYY'),
                    LugarEntrega = COALESCE(@LugarEntrega, LugarEntrega), Observacion = COALESCE(@Observacion, Observacion), NotaLegal = @NotaLegal
                WHERE Id = @OrdenCompraId AND EstadoOrdenCompraId = 1", model, "Orden de compra editada correctamente.");
            // A failure carrying the not-exist text is reworded, because the WHERE also excludes
            // orders outside state 1. Other failures pass through unchanged.
            if (editada.State != TransactionState.Ok && editada.Message == "El registro no existe.")
                editada.Message = "Solo se puede editar una orden de compra registrada.";
            return editada;
        }

        /// <summary>Órdenes de compra y de producción del presupuesto, con sus ítems y asociados.</summary>
        public Transaction ListarPorId<T, TItem>(long id, RequestDT request) =>
            ConItems(Paginar<T>(request, Documentos + " WHERE d.PresupuestoId = @id", new { id }));

        /// <summary>Órdenes de un proveedor en el presupuesto de la versión, con sus ítems y asociados.</summary>
        public Transaction ListarPorProveedor<T, TItem>(long id, long versionId, RequestDT request) =>
            ConItems(Paginar<T>(request, Documentos + " WHERE d.ProveedorId = @id AND d.PresupuestoId = (SELECT PresupuestoId FROM PresupuestoVersion WHERE Id = @versionId)",
                new { id, versionId }));

        /// <summary>Datos de la orden de compra para su factura: presupuesto, proveedor y valores.</summary>
        public Transaction ListarPorIdFactura<T>(long id) =>
            ConsultarLista<T>(@"SELECT o.Id AS OrdenCompraId, e.NombreComercial AS Empresa, c.NombreComercial AS Cliente, ot.Codigo AS OrdenTrabajo,
                    ot.Descripcion AS DescripcionOrdenTrabajo, v.Referencia, p.Id AS NumeroPresupuesto, p.Id AS NumeroPresupuestoCliente,
                    to_char(o.FechaRadicacion, 'DD/MM/YYYY') AS FechaRadicacion, o.Id AS NumeroOrdenCompra, pr.NombreComercial AS Proveedor, pr.Nit AS NitProveedor,
                    pr.Telefono AS TelefonoProveedor, to_char(x.SubTotal, 'FM999999999990.00') AS Subtotal, ROUND(x.Costo - x.SubTotal) AS Impuesto,
                    to_char(x.Costo, 'FM999999999990.00') AS Total, o.Volumen, 0 AS FacturaId
                FROM OrdenCompra o JOIN Presupuesto p ON p.Id = o.PresupuestoId JOIN PresupuestoVersion v ON v.Id = o.PresupuestoVersionId
                JOIN Proveedor pr ON pr.Id = o.ProveedorId LEFT JOIN Empresa e ON e.Id = p.EmpresaId LEFT JOIN Cliente c ON c.Id = p.ClienteId
                LEFT JOIN OrdenTrabajo ot ON ot.Id = p.OrdenTrabajoId,
                LATERAL (SELECT COALESCE(SUM(SubTotal), 0) AS SubTotal, COALESCE(SUM(Costo), 0) AS Costo FROM (" + Valores + @") x) x
                WHERE o.Id = @id", new { id });

        /// <summary>Valores de la orden de compra (subtotal, impuestos, total y volumen) para registrar su factura.</summary>
        public Transaction ConsultarValorDocumento<T>(long id) =>
            ConsultarUno<T>(@"SELECT o.Id AS OrdenCompra, CAST(x.SubTotal AS float8) AS ValorDocumento, CAST(x.Costo - x.SubTotal AS float8) AS ImpuestoDocumento,
                    CAST(x.Costo AS float8) AS ValorTotalDocumento, CAST(o.Volumen AS float8) AS Volumen
                FROM OrdenCompra o, LATERAL (SELECT COALESCE(SUM(SubTotal), 0) AS SubTotal, COALESCE(SUM(Costo), 0) AS Costo FROM (" + Valores + @") x) x
                WHERE o.Id = @id", new { id });

        /// <summary>Total de cada impuesto sobre los ítems y asociados de la orden de compra.</summary>
        public Transaction ListarImpuestoOrdenCompraFactura<T>(long id) =>
            Ejecutar(c =>
            {
                // Each item or associate row is joined to every tax in its Impuestos array and
                // adds SubTotal * Porcentaje / 100 to that tax; rows with no taxes drop out.
                // Example: a subtotal of 1000 with taxes of 19 and 4 adds 190 to the first and 40
                // to the second. Valores combines items and associates with UNION ALL, so
                // identical rows are each counted, and both of its @id uses take the order id.
                var impuestos = c.Query<T>(@"SELECT imp.Id AS ImpuestoId, imp.Nombre AS NombreImpuesto, SUM(x.SubTotal * imp.Porcentaje / 100) AS TotalImpuesto
                    FROM (" + Valores + @") x JOIN Impuesto imp ON imp.Id = ANY (x.Impuestos) GROUP BY imp.Id, imp.Nombre ORDER BY imp.Nombre", new { id }).ToList();
                // The list is not paged; RecordsTotal is the number of taxes found.
                return new Transaction { State = TransactionState.Ok, Result = impuestos, RecordsTotal = impuestos.Count };
            });

        /// <summary>Traslada una orden de producción registrada a una orden de compra con sus datos y sus ítems.</summary>
        public Transaction CrearApartirOrdenProduccion(CrearApartirOrdenProduccionViewModel model) =>
            Ejecutar(c =>
            {
                // The new purchase order, the moved items and the production order's state change
                // commit together or not at all.
                using (var t = c.BeginTransaction())
                {
                    // The purchase order copies the production order's header fields and keeps
                    // that order's id in OrdenProduccionId. When the production order is not in
                    // state 1, the SELECT inserts nothing and the returned id is null.
                    var id = c.ExecuteScalar<long?>(@"INSERT INTO OrdenCompra (PresupuestoId, PresupuestoVersionId, ProveedorId, FormaPagoOrdenId, FechaEntrega, FechaRadicacion,
                            FechaVigenciaInicial, FechaVigenciaFinal, LugarEntrega, Observacion, NotaLegal, Volumen, OrdenProduccionId, UsuarioId)
                        SELECT PresupuestoId, PresupuestoVersionId, ProveedorId, FormaPagoOrdenId, FechaEntrega, FechaRadicacion, FechaVigenciaInicial, FechaVigenciaFinal,
                            LugarEntrega, Observacion, NotaLegal, Volumen, Id, @UsuarioId
                        FROM OrdenProduccion WHERE Id = @OrdenProduccionId AND EstadoOrdenProduccionId = 1 RETURNING Id",
                        new { model.OrdenProduccionId, UsuarioId = _sesion.Id }, t);
                    // Returning here disposes the transaction uncommitted, so nothing is changed.
                    if (id == null)
                        return new Transaction { Message = "Solo se puede trasladar una orden de producción registrada." };
                    // Items keep their OrdenProduccionId and gain the new OrdenCompraId, so they
                    // stay taken. Associates get the same treatment on the next line.
                    c.Execute("UPDATE PresupuestoItem SET OrdenCompraId = @id WHERE OrdenProduccionId = @OrdenProduccionId", new { id, model.OrdenProduccionId }, t);
                    c.Execute("UPDATE PresupuestoItemAsociado SET OrdenCompraId = @id WHERE OrdenProduccionId = @OrdenProduccionId", new { id, model.OrdenProduccionId }, t);
                    // Moving the production order to state 3 takes it out of state 1, so a second
                    // transfer of the same order is refused by the insert above.
                    c.Execute("UPDATE OrdenProduccion SET EstadoOrdenProduccionId = 3 WHERE Id = @OrdenProduccionId", model, t);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Orden de compra creada a partir de la orden de producción.", Result = id };
                }
            });

        /// <summary>Subtotal, costo e impuestos de cada ítem y asociado de la orden de compra @id.</summary>
        private const string Valores = @"SELECT SubTotalInterno AS SubTotal, CostoInterno AS Costo, ImpuestosInterno AS Impuestos FROM PresupuestoItemValor WHERE OrdenCompraId = @id
            UNION ALL SELECT SubTotal, Costo, Impuestos FROM PresupuestoItemAsociadoValor WHERE OrdenCompraId = @id";

        /// <summary>Órdenes de compra (OC) y de producción (OP) en una sola lista.</summary>
        private const string Documentos = @"SELECT d.Id AS OrdenCompraId, pr.NombreComercial AS Proveedor, to_char(d.FechaHoraCreacion, 'DD/MM/YYYY') AS FechaCreacion,
                to_char(d.FechaHoraCreacion, 'HH24:MI') AS HoraCreacion, u.UserName AS UsuarioCreador, d.TipoDocumento, d.Id AS NumeroDocumento,
                to_char(d.FechaRadicacion, 'DD/MM/YYYY') AS FechaRadicacion, '00:00' AS HoraRadicacion, d.Estado,
                (SELECT COUNT(*) FROM PresupuestoItem i WHERE CASE WHEN d.TipoDocumento = 'OP' THEN i.OrdenProduccionId ELSE i.OrdenCompraId END = d.Id) AS CantidadItem
            FROM (SELECT 'OC' AS TipoDocumento, o.*, e.Nombre AS Estado FROM OrdenCompra o JOIN EstadoOrdenCompra e ON e.Id = o.EstadoOrdenCompraId
                  UNION ALL
                  SELECT 'OP', o.Id, o.PresupuestoId, o.PresupuestoVersionId, o.ProveedorId, o.FormaPagoOrdenId, o.FechaEntrega, o.FechaRadicacion, o.FechaVigenciaInicial,
                      o.FechaVigenciaFinal, o.LugarEntrega, o.Observacion, o.NotaLegal, o.Volumen, o.EstadoOrdenProduccionId, o.ObservacionesCancelacion, NULL, o.UsuarioId,
                      o.FechaHoraCreacion, e.Nombre FROM OrdenProduccion o JOIN EstadoOrdenProduccion e ON e.Id = o.EstadoOrdenProduccionId) d
            JOIN Proveedor pr ON pr.Id = d.ProveedorId JOIN Usuario u ON u.Id = d.UsuarioId";

        /// <summary>Llena ListaItem y ListaAsociado de cada orden de la página (cada una con el tipo de ítem de su modelo).</summary>
        private static Transaction ConItems(Transaction pagina)
        {
            // A failed page is returned as is, without running the item queries.
            if (pagina.State != TransactionState.Ok)
                return pagina;
            return Ejecutar(c =>
            {
                // Result must be an IEnumerable of row objects. Each row costs two more queries,
                // one for its items and one for its associates.
                foreach (var fila in (IEnumerable)pagina.Result)
                {
                    var tipo = fila.GetType();
                    // The Documentos query exposes the order id as OrdenCompraId for both kinds of
                    // order, and TipoDocumento ('OC' or 'OP') decides which item column is
                    // matched. The row type must have both properties.
                    var p = new { Id = tipo.GetProperty("OrdenCompraId").GetValue(fila), TipoDocumento = tipo.GetProperty("TipoDocumento").GetValue(fila) };
                    // Matches OrdenProduccionId for 'OP' rows and OrdenCompraId otherwise, and
                    // returns the items in their Orden order.
                    Llenar(c, fila, "ListaItem", @"SELECT Nombre AS NombreItem, Dias, Cantidad, ValorUnitarioInterno AS ValorUnitario FROM PresupuestoItem
                        WHERE CASE WHEN @TipoDocumento = 'OP' THEN OrdenProduccionId ELSE OrdenCompraId END = @Id ORDER BY Orden", p);
                    // Associates are sorted by parent item and then by their own Orden.
                    Llenar(c, fila, "ListaAsociado", @"SELECT Nombre AS NombreItem, Dias, Cantidad, ValorUnitario FROM PresupuestoItemAsociado
                        WHERE CASE WHEN @TipoDocumento = 'OP' THEN OrdenProduccionId ELSE OrdenCompraId END = @Id ORDER BY PresupuestoItemId, Orden", p);
                }
                // The same page object is returned, now with the lists set on its rows.
                return pagina;
            });
        }

        private static void Llenar(IDbConnection c, object fila, string propiedad, string sql, object parametros)
        {
            // The row type must have a property with this name whose type is a concrete generic
            // list. The list is created with Activator and filled through IList, and its single
            // type argument is the element type that Dapper maps each result row to.
            var lista = fila.GetType().GetProperty(propiedad);
            var valores = (IList)Activator.CreateInstance(lista.PropertyType);
            foreach (var item in c.Query(lista.PropertyType.GetGenericArguments()[0], sql, parametros))
                valores.Add(item);
            // The property always receives a new list, which stays empty when the query returns no
            // rows.
            lista.SetValue(fila, valores);
        }
    }

    /// <summary>
    /// Lo común de las órdenes de compra (tabla OrdenCompra) y de producción (OrdenProduccion).
    /// </summary>
    internal sealed class Ordenes : BaseBl
    {
        /// <summary>
        /// Builds the state column name; "OrdenCompra" gives EstadoOrdenCompraId.
        /// </summary>
        private static string Estado(string tabla) => "Estado" + tabla + "Id";

        /// <summary>Crea la orden con los ítems y asociados elegidos: del proveedor, de la versión vigente y sin otra orden.</summary>
        public static Transaction Crear(string tabla, long usuarioId, long presupuestoId, long proveedorId, object model, List<long> items, List<long> asociados, string mensaje)
        {
            // Null lists become empty arrays. The number of requested ids is later compared with
            // the number of rows actually claimed.
            var listaItems = PresupuestoItemBl.Ids(items);
            var listaAsociados = PresupuestoItemBl.Ids(asociados);
            // Returns before touching the database when nothing is selected.
            if (listaItems.Length + listaAsociados.Length == 0)
                return new Transaction { Message = "Debe seleccionar al menos un ítem o asociado del proveedor." };
            return Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // The order is attached to the budget's highest version id. MAX over no rows
                    // gives null, which means the budget or its versions are missing.
                    var versionId = c.ExecuteScalar<long?>("SELECT MAX(Id) FROM PresupuestoVersion WHERE PresupuestoId = @presupuestoId", new { presupuestoId }, t);
                    if (versionId == null)
                        return new Transaction { Message = "El presupuesto no existe." };
                    // The model supplies PresupuestoId, ProveedorId, FormaPagoId, the DD/MM/YYYY
                    // date strings and the other header fields by name, and the extra values are
                    // added alongside. The claim checks below use the model's ProveedorId.
                    var p = new DynamicParameters(model);
                    p.AddDynamicParams(new { versionId, UsuarioId = usuarioId, items = listaItems, asociados = listaAsociados });
                    var id = c.ExecuteScalar<long>("INSERT INTO " + tabla + @" (PresupuestoId, PresupuestoVersionId, ProveedorId, FormaPagoOrdenId, FechaEntrega, FechaRadicacion,
                            FechaVigenciaInicial, FechaVigenciaFinal, LugarEntrega, Observacion, NotaLegal, Volumen, UsuarioId)
                        VALUES (@PresupuestoId, @versionId, @ProveedorId, @FormaPagoId, to_date(@FechaEntrega, 'DD/MM/YYYY'), to_date(@FechaRadicacion, 'DD/MM/YYYY'),
                            to_date(@FechaVigenciaInicial, 'DD/MM/YYYY'), to_date(@FechaVigenciaFinal, 'DD/MM/YYYY'), @LugarEntrega, @Observacion, @NotaLegal, @Volumen, @UsuarioId)
                        RETURNING Id", p, t);
                    // The new order id is bound as @id for the claiming updates.
                    p.Add("id", id);
                    // An item is claimed only when it is in the current version, belongs to the
                    // model's provider and is free of both kinds of order. An associate is claimed
                    // only when its parent item is in that version, its own provider matches and
                    // it is free. tabla chooses which order column is written.
                    var tomados = c.Execute("UPDATE PresupuestoItem SET " + tabla + @"Id = @id WHERE Id = ANY (@items) AND PresupuestoVersionId = @versionId
                            AND ProveedorId = @ProveedorId AND OrdenCompraId IS NULL AND OrdenProduccionId IS NULL", p, t)
                        + c.Execute("UPDATE PresupuestoItemAsociado a SET " + tabla + @"Id = @id FROM PresupuestoItem i WHERE a.Id = ANY (@asociados)
                            AND i.Id = a.PresupuestoItemId AND i.PresupuestoVersionId = @versionId AND a.ProveedorId = @ProveedorId
                            AND a.OrdenCompraId IS NULL AND a.OrdenProduccionId IS NULL", p, t);
                    // Any shortfall returns without Commit, which also undoes the inserted order.
                    // A shortfall comes from an id of another provider or version, a taken row, an
                    // unknown id, or an id sent twice, because ANY matches that row once. Example:
                    // sending 3 items and 1 associate when only 3 rows get claimed fails.
                    if (tomados != listaItems.Length + listaAsociados.Length)
                        return new Transaction { Message = "Los ítems seleccionados deben ser del proveedor, de la versión vigente y no estar en otra orden." };
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = mensaje, Result = id };
                }
            });
        }

        /// <summary>
        /// Header query for either table. o.Id is also exposed under the table's own id name, and
        /// the dates are formatted as DD/MM/YYYY. The version, provider, payment form, user and
        /// state are inner joins, so an order lacking any of them is not returned.
        /// </summary>
        private static string Datos(string tabla) => @"SELECT o.Id, o.Id AS " + tabla + @"Id, o.PresupuestoId, v.VersionInterna AS PresupuestoVersionInterna,
                v.VersionExterna AS PresupuestoVersionExterna, pr.NombreComercial AS Proveedor, f.Nombre AS FormaPago,
                to_char(o.FechaEntrega, 'DD/MM/YYYY') AS FechaEntrega, to_char(o.FechaRadicacion, 'DD/MM/YYYY') AS FechaRadicacion,
                to_char(o.FechaVigenciaInicial, 'DD/MM/YYYY') AS FechaVigenciaInicial, to_char(o.FechaVigenciaFinal, 'DD/MM/YYYY') AS FechaVigenciaFinal,
                o.LugarEntrega, o.Observacion, o.NotaLegal, u.UserName AS Usuario, to_char(o.FechaHoraCreacion, 'DD/MM/YYYY HH24:MI') AS FechaHoraCreacion,
                e.Nombre AS Estado, e.Id AS EstadoId
            FROM " + tabla + @" o JOIN PresupuestoVersion v ON v.Id = o.PresupuestoVersionId JOIN Proveedor pr ON pr.Id = o.ProveedorId
            JOIN FormaPagoOrden f ON f.Id = o.FormaPagoOrdenId JOIN Usuario u ON u.Id = o.UsuarioId JOIN Estado" + tabla + " e ON e.Id = o." + Estado(tabla);

        public static Transaction Listar<T>(string tabla, long presupuestoId, RequestDT request) =>
            Paginar<T>(request, Datos(tabla) + " WHERE o.PresupuestoId = @presupuestoId", new { presupuestoId });

        public static Transaction Consultar<T>(string tabla, long id) =>
            ConsultarUno<T>(Datos(tabla) + " WHERE o.Id = @id", new { id });

        /// <summary>Cancela una orden registrada y libera sus ítems y asociados para otra orden.</summary>
        public static Transaction Cancelar(string tabla, long id, string observaciones, string mensaje) =>
            Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // Only an order in state 1 moves to state 2, together with its cancellation
                    // notes. Zero rows means the order does not exist or is not in state 1.
                    if (c.Execute("UPDATE " + tabla + " SET " + Estado(tabla) + " = 2, ObservacionesCancelacion = @observaciones WHERE Id = @id AND " + Estado(tabla) + " = 1",
                            new { id, observaciones }, t) == 0)
                        return new Transaction { Message = "Solo se puede cancelar una orden registrada." };
                    // Frees the items and associates whose column for this table holds the id.
                    // Both order columns are cleared, so a row linked to both kinds of order
                    // becomes free of both.
                    c.Execute("UPDATE PresupuestoItem SET OrdenCompraId = NULL, OrdenProduccionId = NULL WHERE " + tabla + "Id = @id", new { id }, t);
                    c.Execute("UPDATE PresupuestoItemAsociado SET OrdenCompraId = NULL, OrdenProduccionId = NULL WHERE " + tabla + "Id = @id", new { id }, t);
                    // The state change and the releases commit together.
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = mensaje };
                }
            });
    }
}
