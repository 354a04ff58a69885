/*
 * Manages the items of a budget's newest version and lists item rows for grids, order screens and
 * invoices. Every change goes through EnVersion, which opens a transaction, takes the budget's
 * highest version id, refuses locked budgets, runs the given change with that version id and
 * commits only when the change returns Ok. Items carry an Orden position inside their version,
 * starting at 1 in an empty version. Create, duplicate and delete shift the other rows, so a
 * gapless sequence stays gapless. CopiarItems does the copying for the three duplicate operations
 * and also copies each copied item's associate rows. Read methods pass a SQL string built from the
 * Columnas, Interno or ItemsOrden fragments to Paginar.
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
    /// Ítems de la versión vigente de un presupuesto: crear, editar, duplicar, eliminar y sus listas.
    /// </summary>
    public class PresupuestoItemBl : BaseBl
    {
        /// <summary>
        /// Message EnVersion returns, without running the change, when the budget's Bloqueo is 1.
        /// </summary>
        internal const string Bloqueado = "No se puede editar el presupuesto ya que esta bloqueado";

        /// <summary>
        /// Column list plus FROM clause without the leading SELECT; callers prepend "SELECT " and
        /// append a WHERE. Bloquear is true when the budget is locked or the item already belongs
        /// to a purchase or production order. CostoOC shows CostoInterno only for items in a
        /// purchase order, otherwise 0. RentabilidadParcial is SubTotalExterno minus
        /// SubTotalInterno minus SubTotalAsociados, and its percentage is taken over
        /// SubTotalExterno, forced to 0 when that is 0. Example: external 1000, internal 600 and
        /// associates 100 give 300 and 30.
        /// </summary>
        private const string Columnas = @"i.Orden, i.Id, p.Bloqueo = 1 OR i.OrdenCompraId IS NOT NULL OR i.OrdenProduccionId IS NOT NULL AS Bloquear,
                i.Comisionable, i.Mandato, i.OrdenProduccionId, i.OrdenCompraId, i.Grupo, i.Nombre, i.DescripcionInterna, i.ProveedorId, i.Dias, i.Cantidad,
                i.ValorUnitarioInterno, i.SubTotalInterno, i.PorcentajeAnticipo, i.ImpuestosInterno, i.Volumen,
                CASE WHEN i.OrdenCompraId IS NULL THEN 0 ELSE i.CostoInterno END AS CostoOC, i.CostoInterno, i.DescripcionExterna, i.ValorUnitarioExterno,
                i.ImpuestosExterno, i.SubTotalExterno, i.CostoExterno, i.SubTotalExterno - i.SubTotalInterno - i.SubTotalAsociados AS RentabilidadParcial,
                CASE WHEN i.SubTotalExterno = 0 THEN 0 ELSE (i.SubTotalExterno - i.SubTotalInterno - i.SubTotalAsociados) * 100 / i.SubTotalExterno END AS PorcentajeRentabilidadParcial,
                i.CantidadAsociados, i.SubTotalAsociados, i.TotalCostoAsociados, i.TarifarioId
            FROM PresupuestoItemValor i JOIN PresupuestoVersion v ON v.Id = i.PresupuestoVersionId JOIN Presupuesto p ON p.Id = v.PresupuestoId";

        /// <summary>
        /// Complete SELECT of the internal-side values with no WHERE; callers append one. Iva joins
        /// the names of the taxes whose ids are in the ImpuestosInterno array, separated by a comma
        /// and a space. When no tax matches, string_agg yields NULL.
        /// </summary>
        private const string Interno = @"SELECT i.Id, i.Orden, i.CantidadAsociados, i.Grupo, i.Nombre, i.DescripcionInterna AS Descripcion, i.Dias, i.Cantidad,
                (SELECT string_agg(Nombre, ', ') FROM Impuesto WHERE Id = ANY (i.ImpuestosInterno)) AS Iva,
                i.ValorUnitarioInterno AS ValorUnitario, i.SubTotalInterno AS SubTotal, i.Volumen, i.CostoInterno AS Costo FROM PresupuestoItemValor i";

        public PresupuestoItemBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Both ids must match, so a version id that belongs to another budget returns no rows.
        /// </summary>
        public Transaction Listar<T>(long presupuestoId, long presupuestoVersionId, RequestDT request) =>
            Paginar<T>(request, "SELECT " + Columnas + " WHERE p.Id = @presupuestoId AND v.Id = @presupuestoVersionId", new { presupuestoId, presupuestoVersionId });

        /// <summary>Ítems que ya están en una orden de compra o de producción.</summary>
        public Transaction ListarEjecutado<T>(long presupuestoId, long presupuestoVersionId, RequestDT request) =>
            Paginar<T>(request, "SELECT " + Columnas + " WHERE p.Id = @presupuestoId AND v.Id = @presupuestoVersionId AND (i.OrdenCompraId IS NOT NULL OR i.OrdenProduccionId IS NOT NULL)",
                new { presupuestoId, presupuestoVersionId });

        /// <summary>Agrega un ítem vacío después del seleccionado (o al final).</summary>
        public Transaction Crear(long presupuestoId, long? itemSeleccionadoId) =>
            EnVersion(presupuestoId, (c, t, versionId) =>
            {
                // Position of the selected item, looked up only inside the current version. No
                // selection, an unknown id or an item of another version all give null here.
                var orden = itemSeleccionadoId == null ? null
                    : c.ExecuteScalar<int?>("SELECT Orden FROM PresupuestoItem WHERE Id = @itemSeleccionadoId AND PresupuestoVersionId = @versionId", new { itemSeleccionadoId, versionId }, t);
                // Without a usable selection the new item goes after the last one. COALESCE makes
                // an empty version give 0, so its first item gets Orden 1.
                if (orden == null)
                    orden = c.ExecuteScalar<int>("SELECT COALESCE(MAX(Orden), 0) FROM PresupuestoItem WHERE PresupuestoVersionId = @versionId", new { versionId }, t);
                // Every later item moves down one place before the insert, so Orden values stay
                // unique. Example: with items at 1, 2 and 3 and the item at 2 selected, the item
                // at 3 moves to 4 and the new one takes 3.
                c.Execute("UPDATE PresupuestoItem SET Orden = Orden + 1 WHERE PresupuestoVersionId = @versionId AND Orden > @orden", new { versionId, orden }, t);
                // Only the version and the position are set; every other column takes its table
                // default. The new id is returned as Result.
                var id = c.ExecuteScalar<long>("INSERT INTO PresupuestoItem (PresupuestoVersionId, Orden) VALUES (@versionId, @orden + 1) RETURNING Id", new { versionId, orden }, t);
                return new Transaction { State = TransactionState.Ok, Message = "Ítem creado correctamente.", Result = id };
            });

        public Transaction Eliminar(long id, long presupuestoId) =>
            EnVersion(presupuestoId, (c, t, versionId) =>
            {
                // Deletes an item only when it is in the current version and in no order. An item
                // already in a purchase or production order gives null here and is reported as not
                // existing. RETURNING yields the freed position for the shift below.
                var orden = c.ExecuteScalar<int?>("DELETE FROM PresupuestoItem WHERE Id = @id AND PresupuestoVersionId = @versionId AND OrdenCompraId IS NULL AND OrdenProduccionId IS NULL RETURNING Orden", new { id, versionId }, t);
                if (orden == null)
                    return new Transaction { Message = "El registro no existe." };
                // Closes the gap: with items at 1 to 4 and the item at 2 deleted, items 3 and 4
                // become 2 and 3.
                c.Execute("UPDATE PresupuestoItem SET Orden = Orden - 1 WHERE PresupuestoVersionId = @versionId AND Orden > @orden", new { versionId, orden }, t);
                return new Transaction { State = TransactionState.Ok, Message = "Ítem eliminado correctamente." };
            });

        public Transaction EditarListaItems(long id, List<PresupuestoItemEditarViewModel> listaItems) =>
            EnVersion(id, (c, t, versionId) =>
            {
                // A null list edits nothing and still returns Ok. A row is updated only when it
                // belongs to the current version and is in no order; other ids are skipped without
                // a message. Dias and Cantidad keep their stored value when sent as null, while
                // every other listed field is overwritten, null included. Ids turns null tax lists
                // into empty arrays.
                foreach (var item in listaItems ?? new List<PresupuestoItemEditarViewModel>())
                    c.Execute(@"UPDATE PresupuestoItem SET Grupo = @Grupo, Nombre = @Nombre, DescripcionInterna = @DescripcionInterna, ProveedorId = @ProveedorId,
                            Dias = COALESCE(@Dias, Dias), Cantidad = COALESCE(@Cantidad, Cantidad), ValorUnitarioInterno = @ValorUnitarioInterno,
                            ImpuestosInterno = @ImpuestosInterno, Volumen = @Volumen, DescripcionExterna = @DescripcionExterna,
                            ValorUnitarioExterno = @ValorUnitarioExterno, ImpuestosExterno = @ImpuestosExterno
                        WHERE Id = @Id AND PresupuestoVersionId = @versionId AND OrdenCompraId IS NULL AND OrdenProduccionId IS NULL",
                        new { item.Id, item.Grupo, item.Nombre, item.DescripcionInterna, item.ProveedorId, item.Dias, item.Cantidad, item.ValorUnitarioInterno,
                            ImpuestosInterno = Ids(item.ImpuestosInterno), item.Volumen, item.DescripcionExterna, item.ValorUnitarioExterno,
                            ImpuestosExterno = Ids(item.ImpuestosExterno), versionId }, t);
                return new Transaction { State = TransactionState.Ok, Message = "Ítems editados correctamente." };
            });

        /// <summary>
        /// Changes Comisionable on an item of the current version whether or not the item is in an
        /// order. The only lock check is the one EnVersion makes.
        /// </summary>
        public Transaction EditarComision(long id, long itemId, bool comisionable) =>
            EnVersion(id, (c, t, versionId) => Actualizar(c, t, "Comisionable = @valor", versionId, itemId, comisionable));

        /// <summary>
        /// Works like EditarComision, but for the Mandato flag.
        /// </summary>
        public Transaction EditarMandato(long id, long itemId, bool mandato) =>
            EnVersion(id, (c, t, versionId) => Actualizar(c, t, "Mandato = @valor", versionId, itemId, mandato));

        /// <summary>Copia el ítem (con sus asociados) justo después de él.</summary>
        public Transaction Duplicar(long presupuestoId, long itemSeleccionadoId) =>
            EnVersion(presupuestoId, (c, t, versionId) =>
            {
                // The source item must be in the current version; otherwise nothing is shifted or
                // copied.
                var orden = c.ExecuteScalar<int?>("SELECT Orden FROM PresupuestoItem WHERE Id = @itemSeleccionadoId AND PresupuestoVersionId = @versionId", new { itemSeleccionadoId, versionId }, t);
                if (orden == null)
                    return new Transaction { Message = "El registro no existe." };
                // Opens the slot right after the source before copying. Example: with the source
                // at 2 of items 1 to 4, items 3 and 4 become 4 and 5, and CopiarItems puts the
                // copy at 2 + 1 = 3.
                c.Execute("UPDATE PresupuestoItem SET Orden = Orden + 1 WHERE PresupuestoVersionId = @versionId AND Orden > @orden", new { versionId, orden }, t);
                CopiarItems(c, t, versionId, "WHERE i.Id = ANY (@items)", new[] { itemSeleccionadoId }, orden);
                return new Transaction { State = TransactionState.Ok, Message = "Ítem duplicado correctamente." };
            });

        /// <summary>Copia al final todos los ítems del grupo del ítem seleccionado.</summary>
        public Transaction DuplicarPorGrupo(long presupuestoId, long itemSeleccionadoId) =>
            EnVersion(presupuestoId, (c, t, versionId) =>
            {
                // The self-join on s ties the selected item to the same version as the returned
                // rows, so an id from another version yields nothing. IS NOT DISTINCT FROM lets
                // items with a null Grupo match a selected item whose Grupo is also null. The
                // selected item is part of the result and is copied as well.
                var ids = c.Query<long>(@"SELECT i.Id FROM PresupuestoItem i JOIN PresupuestoItem s ON s.Id = @itemSeleccionadoId AND s.PresupuestoVersionId = i.PresupuestoVersionId
                    WHERE i.PresupuestoVersionId = @versionId AND i.Grupo IS NOT DISTINCT FROM s.Grupo", new { itemSeleccionadoId, versionId }, t).ToArray();
                // An empty result means the selected id is not in the current version.
                if (ids.Length == 0)
                    return new Transaction { Message = "El registro no existe." };
                // A null despuesDe appends the copies after the current highest Orden and keeps
                // the group's order. Example: a version ending at 6 with group items at 2 and 5
                // gets copies at 7 and 8.
                CopiarItems(c, t, versionId, "WHERE i.Id = ANY (@items)", ids, null);
                return new Transaction { State = TransactionState.Ok, Message = "Grupo duplicado correctamente." };
            });

        /// <summary>Copia al final de la versión vigente ítems de otros presupuestos.</summary>
        public Transaction DuplicarOtroPresupuesto(long presupuestoId, List<long> items) =>
            EnVersion(presupuestoId, (c, t, versionId) =>
            {
                // A null or empty selection returns before anything runs, and EnVersion then skips
                // the commit.
                if (items == null || items.Count == 0)
                    return new Transaction { Message = "Debe seleccionar los ítems a copiar." };
                // The filter limits the ids to no budget or version, so items of any version can
                // be copied into this one.
                CopiarItems(c, t, versionId, "WHERE i.Id = ANY (@items)", items.ToArray(), null);
                return new Transaction { State = TransactionState.Ok, Message = "Ítems copiados correctamente." };
            });

        /// <summary>Ítems de la versión vigente de un proveedor que aún no están en una orden.</summary>
        public Transaction ListarItemsInternosPorProveedor<T>(long proveedorId, long presupuestoId, RequestDT request) =>
            Paginar<T>(request, Interno + " WHERE i.ProveedorId = @proveedorId AND i.OrdenCompraId IS NULL AND i.OrdenProduccionId IS NULL" +
                " AND i.PresupuestoVersionId = (SELECT MAX(Id) FROM PresupuestoVersion WHERE PresupuestoId = @presupuestoId)", new { proveedorId, presupuestoId });

        /// <summary>
        /// Returns the order's items from any version, since only OrdenCompraId is filtered.
        /// </summary>
        public Transaction ListarItemsInternoPorOrdenCompra<T>(long ordenCompraId, RequestDT request) =>
            Paginar<T>(request, Interno + " WHERE i.OrdenCompraId = @ordenCompraId", new { ordenCompraId });

        /// <summary>
        /// Uses the same internal columns, for the items of a production order.
        /// </summary>
        public Transaction ListarItemsInternoPorOrdenProduccion<T>(long ordenProduccionId, RequestDT request) =>
            Paginar<T>(request, Interno + " WHERE i.OrdenProduccionId = @ordenProduccionId", new { ordenProduccionId });

        /// <summary>Ítems de una versión del presupuesto con lo que queda por ordenar.</summary>
        public Transaction ConsultarItemOrdenCompra<T>(long id, long versionId, RequestDT request) =>
            Paginar<T>(request, ItemsOrden + " WHERE v.PresupuestoId = @id AND v.Id = @versionId", new { id, versionId });

        /// <summary>
        /// Runs the same query as ConsultarItemOrdenCompra.
        /// </summary>
        public Transaction ConsultarItemOrdenProduccion<T>(long id, long versionId, RequestDT request) =>
            Paginar<T>(request, ItemsOrden + " WHERE v.PresupuestoId = @id AND v.Id = @versionId", new { id, versionId });

        /// <summary>
        /// Saldo and ValorDisponible hold CostoInterno while the item is in no order and 0 once it
        /// is; ValorAcumulado is the reverse. For each item, ValorAcumulado plus ValorDisponible
        /// therefore equals CostoInterno. ImpuestosInterno[1] and ImpuestosExterno[1] take only the
        /// first tax id, because PostgreSQL arrays start at 1, and they are null for an empty
        /// array. CantidadAsociadoProveedor counts the associates whose provider is the item's own.
        /// Missing order ids come back as 0.
        /// </summary>
        private const string ItemsOrden = @"SELECT i.Orden AS Posicion, i.Id, COALESCE(i.OrdenCompraId, 0) AS OrdenCompraId, COALESCE(i.OrdenProduccionId, 0) AS OrdenProduccionId,
                i.CantidadAsociados AS CantidadAsociado, (SELECT COUNT(*) FROM PresupuestoItemAsociado a WHERE a.PresupuestoItemId = i.Id AND a.ProveedorId = i.ProveedorId) AS CantidadAsociadoProveedor,
                CAST(i.Comisionable AS int) AS Comisionable, CAST(i.Mandato AS int) AS Mandato, i.Grupo AS GrupoItem, i.Nombre AS NombreItem, i.DescripcionInterna, i.ProveedorId,
                i.Dias, i.Cantidad, i.ValorUnitarioInterno, i.SubTotalInterno, i.PorcentajeAnticipo, i.ImpuestosInterno[1] AS ImpuestoInternoId, i.Volumen, i.CostoInterno,
                i.DescripcionExterna AS DescripcionExterno, i.ValorUnitarioExterno, i.SubTotalExterno, i.ImpuestosExterno[1] AS ImpuestoExternoId, i.CostoExterno AS TotalExterno,
                CASE WHEN i.SubTotalExterno = 0 THEN 0 ELSE (i.SubTotalExterno - i.SubTotalInterno - i.SubTotalAsociados) * 100 / i.SubTotalExterno END AS PorcentajeRentabilidad,
                i.SubTotalExterno - i.SubTotalInterno - i.SubTotalAsociados AS TotalRentabilidad, i.CantidadAsociados AS NumeroAsociado, i.TotalCostoAsociados AS TotalCostoAsociado,
                CASE WHEN i.OrdenCompraId IS NULL AND i.OrdenProduccionId IS NULL THEN i.CostoInterno ELSE 0 END AS Saldo, i.TarifarioId,
                CASE WHEN i.OrdenCompraId IS NULL AND i.OrdenProduccionId IS NULL THEN 0 ELSE i.CostoInterno END AS ValorAcumulado,
                CASE WHEN i.OrdenCompraId IS NULL AND i.OrdenProduccionId IS NULL THEN i.CostoInterno ELSE 0 END AS ValorDisponible
            FROM PresupuestoItemValor i JOIN PresupuestoVersion v ON v.Id = i.PresupuestoVersionId";

        /// <summary>Ítems de una orden de compra para su factura.</summary>
        public Transaction ConsultarItemOrdenCompraFactura<T>(long id, long volumen, RequestDT request) =>
            Paginar<T>(request, @"SELECT i.Orden AS Posicion, i.Id, i.OrdenCompraId, i.DescripcionInterna, i.Dias, i.Cantidad, i.ValorUnitarioInterno, i.SubTotalInterno,
                    i.CostoInterno - i.SubTotalInterno AS ValorImpuestoInterno, i.CostoInterno AS Total
                FROM PresupuestoItemValor i WHERE i.OrdenCompraId = @id", new { id });

        /// <summary>Asociados de una orden de compra para su factura.</summary>
        public Transaction ConsultarAsociacionOrdenCompraFactura<T>(long id, long volumen, RequestDT request) =>
            Paginar<T>(request, @"SELECT a.Orden AS Posicion, a.Id, a.OrdenCompraId, a.Descripcion, a.Dias, a.Cantidad, a.ValorUnitario, a.SubTotal,
                    a.Costo - a.SubTotal AS ValorImpuesto, a.Costo AS Total
                FROM PresupuestoItemAsociadoValor a WHERE a.OrdenCompraId = @id", new { id });

        private static Transaction Actualizar(IDbConnection c, IDbTransaction t, string asignacion, long versionId, long itemId, bool valor) =>
            c.Execute("UPDATE PresupuestoItem SET " + asignacion + " WHERE Id = @itemId AND PresupuestoVersionId = @versionId", new { itemId, versionId, valor }, t) == 0
                ? new Transaction { Message = "El registro no existe." }
                : new Transaction { State = TransactionState.Ok, Message = "Ítem editado correctamente." };

        /// <summary>Copia ítems (y sus asociados) a la versión, al final o después del orden dado.</summary>
        internal static void CopiarItems(IDbConnection c, IDbTransaction t, long versionId, string filtro, long[] items, int? despuesDe, long? versionOrigen = null)
        {
            // origen numbers the source rows 1..n by Orden. Each copy gets Orden = base + Fila,
            // where base is despuesDe or else the target version's highest Orden (0 if empty). The
            // final SELECT pairs new and original ids by recomputing the same base + Fila. In
            // PostgreSQL the rows inserted by nuevos are not visible to the rest of the statement,
            // so MAX(Orden) is unchanged there. Example: target max 5 and sources at 2, 7 and 9
            // give copies at 6, 7 and 8. Order ids are not copied, so the copies start free.
            var nuevos = c.Query<(long Nuevo, long Original)>(
                "WITH origen AS (SELECT i.*, ROW_NUMBER() OVER (ORDER BY i.Orden) AS Fila FROM PresupuestoItem i " + filtro + @"),
                 nuevos AS (INSERT INTO PresupuestoItem (PresupuestoVersionId, Orden, TarifarioId, Grupo, Nombre, DescripcionInterna, ProveedorId, Dias, Cantidad,
                        ValorUnitarioInterno, ImpuestosInterno, Volumen, DescripcionExterna, ValorUnitarioExterno, ImpuestosExterno, Comisionable, Mandato, PorcentajeAnticipo)
                    SELECT @versionId, COALESCE(@despuesDe, (SELECT COALESCE(MAX(Orden), 0) FROM PresupuestoItem WHERE PresupuestoVersionId = @versionId)) + o.Fila,
                        o.TarifarioId, o.Grupo, o.Nombre, o.DescripcionInterna, o.ProveedorId, o.Dias, o.Cantidad, o.ValorUnitarioInterno, o.ImpuestosInterno, o.Volumen,
                        o.DescripcionExterna, o.ValorUnitarioExterno, o.ImpuestosExterno, o.Comisionable, o.Mandato, o.PorcentajeAnticipo
                    FROM origen o ORDER BY o.Fila RETURNING Id, Orden)
                 SELECT n.Id AS Nuevo, o.Id AS Original FROM nuevos n
                 JOIN origen o ON COALESCE(@despuesDe, (SELECT COALESCE(MAX(Orden), 0) FROM PresupuestoItem WHERE PresupuestoVersionId = @versionId)) + o.Fila = n.Orden",
                new { versionId, items, despuesDe, versionOrigen }, t).ToList();
            // Each copied item gets its associate rows copied under the new id, keeping their
            // Orden. This runs one statement per item inside the same transaction.
            foreach (var n in nuevos)
                c.Execute(@"INSERT INTO PresupuestoItemAsociado (PresupuestoItemId, Orden, Nombre, Descripcion, ProveedorId, Dias, Cantidad, ValorUnitario, Impuestos, Volumen, PorcentajeAnticipo)
                    SELECT @Nuevo, Orden, Nombre, Descripcion, ProveedorId, Dias, Cantidad, ValorUnitario, Impuestos, Volumen, PorcentajeAnticipo
                    FROM PresupuestoItemAsociado WHERE PresupuestoItemId = @Original", new { n.Nuevo, n.Original }, t);
        }

        /// <summary>Ejecuta el cambio en la versión vigente del presupuesto, si no está bloqueado.</summary>
        internal static Transaction EnVersion(long presupuestoId, System.Func<IDbConnection, IDbTransaction, long, Transaction> cambio) =>
            Ejecutar(c =>
            {
                // Every statement of the change runs in this transaction. Leaving the block
                // without Commit disposes the transaction, which rolls those statements back.
                using (var t = c.BeginTransaction())
                {
                    // MAX(v.Id) is taken as the current version. A budget that does not exist or
                    // has no versions gives no row, and QueryFirstOrDefault then returns the
                    // default tuple with VersionId 0.
                    var presupuesto = c.QueryFirstOrDefault<(int Bloqueo, long VersionId)>(@"SELECT p.Bloqueo, MAX(v.Id) FROM Presupuesto p
                        JOIN PresupuestoVersion v ON v.PresupuestoId = p.Id WHERE p.Id = @presupuestoId GROUP BY p.Id", new { presupuestoId }, t);
                    if (presupuesto.VersionId == 0)
                        return new Transaction { Message = "El registro no existe." };
                    // Bloqueo is compared only with 1; any other value lets the change run.
                    if (presupuesto.Bloqueo == 1)
                        return new Transaction { Message = Bloqueado };
                    // The change receives this connection and transaction, and it must use them
                    // for its statements to be covered by the commit or the rollback.
                    var resultado = cambio(c, t, presupuesto.VersionId);
                    // Any result other than Ok, including the not-exist and validation messages,
                    // leaves all work of the change rolled back.
                    if (resultado.State == TransactionState.Ok)
                        t.Commit();
                    return resultado;
                }
            });

        /// <summary>
        /// Null becomes an empty array, so ANY (@...) always receives an array. The list's order
        /// and any duplicates are kept.
        /// </summary>
        internal static long[] Ids(List<long> ids) => (ids ?? new List<long>()).ToArray();
    }
}
