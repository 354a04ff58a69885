/*
 * Maintains the ordered list of associated costs under one budget item and lists them by item,
 * supplier or order. Every write runs through PresupuestoItemBl.EnVersion, which hands over a
 * connection, a transaction and a version id, and each write first checks that the item belongs to
 * that version. Creating shifts later positions up and deleting shifts them down, which keeps
 * Orden contiguous within an item. Writes go to PresupuestoItemAsociado, while reads use
 * PresupuestoItemAsociadoValor, which also supplies SubTotal and Costo.
 */
using Dapper;
using PPE.Utils;
using System.Collections.Generic;
using System.Linq;

namespace BL.Produccion
{
    /// <summary>
    /// Costos asociados a un ítem de la versión vigente de un presupuesto.
    /// </summary>
    public class PresupuestoItemAsociadoBl : BaseBl
    {
        /// <summary>
        /// Returns the item's Id only when the item sits in the given version, so an item of
        /// another version or budget reads as missing.
        /// </summary>
        private const string Item = "SELECT Id FROM PresupuestoItem WHERE Id = @itemId AND PresupuestoVersionId = @versionId";

        private const string PorOrden = @"SELECT i.Orden AS ItemOrden, a.Orden, i.Grupo, a.Nombre, a.Descripcion, a.Dias, a.Cantidad, a.ValorUnitario, a.SubTotal, a.Volumen, a.Costo
            FROM PresupuestoItemAsociadoValor a JOIN PresupuestoItem i ON i.Id = a.PresupuestoItemId";

        /// <summary>
        /// Runs once, the first time this type is used. The PresupuestoItemBl instance is
        /// discarded, so the line's only effect is to construct that class before its static
        /// helpers are called here.
        /// </summary>
        static PresupuestoItemAsociadoBl()
        {
            new PresupuestoItemBl();
        }

        public PresupuestoItemAsociadoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Bloquear is true when the budget is blocked or the associate already belongs to a
        /// purchase or production order.
        /// </summary>
        public Transaction Listar<T>(long itemId, RequestDT request) =>
            Paginar<T>(request, @"SELECT a.Orden, a.Id, p.Bloqueo = 1 OR a.OrdenCompraId IS NOT NULL OR a.OrdenProduccionId IS NOT NULL AS Bloquear,
                    a.OrdenProduccionId, a.OrdenCompraId, a.Nombre, a.Descripcion, a.ProveedorId, a.Dias, a.Cantidad, a.ValorUnitario, a.SubTotal,
                    a.PorcentajeAnticipo, a.Impuestos, a.Volumen, a.Costo
                FROM PresupuestoItemAsociadoValor a JOIN PresupuestoItem i ON i.Id = a.PresupuestoItemId
                JOIN PresupuestoVersion v ON v.Id = i.PresupuestoVersionId JOIN Presupuesto p ON p.Id = v.PresupuestoId
                WHERE a.PresupuestoItemId = @itemId", new { itemId });

        /// <summary>Agrega un asociado vacío al ítem, después del seleccionado (o al final).</summary>
        public Transaction Crear(long presupuestoId, long itemId, long? itemAsociadoSeleccionadoId) =>
            PresupuestoItemBl.EnVersion(presupuestoId, (c, t, versionId) =>
            {
                if (c.ExecuteScalar<long?>(Item, new { itemId, versionId }, t) == null)
                    return new Transaction { Message = "El registro no existe." };
                // The new row goes right after the selected associate. If none is selected, or the
                // selected one belongs to another item, it goes after the last one, and on an
                // empty item COALESCE(..., 0) places it at 1. Example: with positions 1, 2, 3 and
                // the second selected, orden is 2, the old 3 moves to 4 and the new row takes 3.
                var orden = c.ExecuteScalar<int?>("SELECT Orden FROM PresupuestoItemAsociado WHERE Id = @itemAsociadoSeleccionadoId AND PresupuestoItemId = @itemId",
                    new { itemAsociadoSeleccionadoId, itemId }, t)
                    ?? c.ExecuteScalar<int>("SELECT COALESCE(MAX(Orden), 0) FROM PresupuestoItemAsociado WHERE PresupuestoItemId = @itemId", new { itemId }, t);
                // Shifting before the insert frees position orden + 1, so no two associates of the
                // item share a position.
                c.Execute("UPDATE PresupuestoItemAsociado SET Orden = Orden + 1 WHERE PresupuestoItemId = @itemId AND Orden > @orden", new { itemId, orden }, t);
                var id = c.ExecuteScalar<long>("INSERT INTO PresupuestoItemAsociado (PresupuestoItemId, Orden) VALUES (@itemId, @orden + 1) RETURNING Id", new { itemId, orden }, t);
                return new Transaction { State = TransactionState.Ok, Message = "Asociado creado correctamente.", Result = id };
            });

        public Transaction EditarListaAsociados<T>(long presupuestoId, long itemId, List<SelraVia.Areas.Produccion.Models.PresupuestoItemEditarAsociadoViewModel> listaAsociados) =>
            PresupuestoItemBl.EnVersion(presupuestoId, (c, t, versionId) =>
            {
                if (c.ExecuteScalar<long?>(Item, new { itemId, versionId }, t) == null)
                    return new Transaction { Message = "El registro no existe." };
                // A null list edits nothing and still reports success. An Id belonging to another
                // item matches no row and is skipped silently, and Orden is never changed here.
                foreach (var a in listaAsociados ?? new List<SelraVia.Areas.Produccion.Models.PresupuestoItemEditarAsociadoViewModel>())
                    c.Execute(@"UPDATE PresupuestoItemAsociado SET Nombre = @Nombre, Descripcion = @Descripcion, ProveedorId = @ProveedorId, Dias = @Dias,
                            Cantidad = @Cantidad, ValorUnitario = @ValorUnitario, Impuestos = @Impuestos, Volumen = @Volumen
                        WHERE Id = @Id AND PresupuestoItemId = @itemId",
                        new { a.Id, a.Nombre, a.Descripcion, a.ProveedorId, a.Dias, a.Cantidad, a.ValorUnitario, Impuestos = PresupuestoItemBl.Ids(a.Impuestos), a.Volumen, itemId }, t);
                return new Transaction { State = TransactionState.Ok, Message = "Asociados editados correctamente." };
            });

        public Transaction Eliminar(long itemAsociadoId, long itemId, long presupuestoId) =>
            PresupuestoItemBl.EnVersion(presupuestoId, (c, t, versionId) =>
            {
                // The subquery yields the item only if it is in the version and NULL otherwise. An
                // item from another version, or an associate of another item, therefore deletes
                // nothing and returns no Orden.
                var orden = c.ExecuteScalar<int?>(@"DELETE FROM PresupuestoItemAsociado WHERE Id = @itemAsociadoId AND PresupuestoItemId = (" + Item + ") RETURNING Orden",
                    new { itemAsociadoId, itemId, versionId }, t);
                if (orden == null)
                    return new Transaction { Message = "El registro no existe." };
                // Closes the gap left by the removed position: deleting position 2 of 1..4 turns 3
                // and 4 into 2 and 3.
                c.Execute("UPDATE PresupuestoItemAsociado SET Orden = Orden - 1 WHERE PresupuestoItemId = @itemId AND Orden > @orden", new { itemId, orden }, t);
                return new Transaction { State = TransactionState.Ok, Message = "Asociado eliminado correctamente." };
            });

        /// <summary>Asociados de la versión vigente de un proveedor que aún no están en una orden.</summary>
        public Transaction ListarItemsAsociadosPorProveedor<T>(long proveedorId, long presupuestoId, RequestDT request) =>
            Paginar<T>(request, @"SELECT a.Id, i.Id AS ItemId, i.Orden AS ItemOrden, a.Orden, i.Grupo, a.Nombre,
                    (SELECT string_agg(Nombre, ', ') FROM Impuesto WHERE Id = ANY (a.Impuestos)) AS Iva, a.Descripcion, a.Dias, a.Cantidad, a.ValorUnitario,
                    a.SubTotal, a.Volumen, a.Costo
                FROM PresupuestoItemAsociadoValor a JOIN PresupuestoItem i ON i.Id = a.PresupuestoItemId
                WHERE a.ProveedorId = @proveedorId AND a.OrdenCompraId IS NULL AND a.OrdenProduccionId IS NULL
                    AND i.PresupuestoVersionId = (SELECT MAX(Id) FROM PresupuestoVersion WHERE PresupuestoId = @presupuestoId)", new { proveedorId, presupuestoId });

        /// <summary>
        /// Lists the associates bound to one purchase order, whatever budget or version they belong
        /// to.
        /// </summary>
        public Transaction ListarPorOrdenCompra<T>(long ordenCompraId, RequestDT request) =>
            Paginar<T>(request, PorOrden + " WHERE a.OrdenCompraId = @ordenCompraId", new { ordenCompraId });

        public Transaction ListarPorOrdenProduccion<T>(long ordenProduccionId, RequestDT request) =>
            Paginar<T>(request, PorOrden + " WHERE a.OrdenProduccionId = @ordenProduccionId", new { ordenProduccionId });
    }
}
