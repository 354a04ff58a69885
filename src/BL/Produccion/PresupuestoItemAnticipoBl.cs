/*
 * Handles advances requested against a budget version's items and their associated items: an
 * Anticipo row holds dates, payment type and creator, and AnticipoDetalle rows hold the amount and
 * taxes requested per item. The Lineas query derives, for each item and associate, how much is
 * still available after other live advances. Crear checks every requested amount against that
 * inside one transaction, and restoring a cancelled advance checks it again. The Anticipos query
 * text is shared with LegalizacionBl to list advances with their legalized totals.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;
using System.Linq;

namespace BL.Produccion
{
    /// <summary>
    /// Anticipos sobre los ítems (o asociados) de un presupuesto: solicitud, listas, detalle y cancelación.
    /// </summary>
    public class PresupuestoItemAnticipoBl : BaseBl
    {
        /// <summary>Ítems y asociados con su costo, lo ya pedido en anticipos vigentes y lo disponible (el porcentaje de anticipo del costo, o todo si no lo tiene).</summary>
        private const string Lineas = @"SELECT x.*, s.TotalSolicitado,
                x.Total * (CASE WHEN x.PorcentajeAnticipo > 0 THEN CAST(x.PorcentajeAnticipo AS numeric) ELSE 100 END) / 100 - s.TotalSolicitado AS Disponible
            FROM (SELECT i.Id, i.Orden, i.Grupo, i.Nombre, i.DescripcionInterna AS Descripcion, i.Dias, i.Cantidad, i.ValorUnitarioInterno AS ValorUnitario,
                    i.CostoInterno AS Total, i.PorcentajeAnticipo, i.PresupuestoVersionId, false AS EsAsociado FROM PresupuestoItemValor i
                UNION ALL
                SELECT a.Id, a.Orden, i.Grupo, a.Nombre, a.Descripcion, a.Dias, a.Cantidad, a.ValorUnitario, a.Costo, a.PorcentajeAnticipo, i.PresupuestoVersionId, true
                FROM PresupuestoItemAsociadoValor a JOIN PresupuestoItem i ON i.Id = a.PresupuestoItemId) x,
            LATERAL (SELECT COALESCE(SUM(d.ValorAnticipo), 0) AS TotalSolicitado FROM AnticipoDetalle d JOIN Anticipo an ON an.Id = d.AnticipoId
                WHERE an.EstadoAnticipoId NOT IN (4, 6) AND CASE WHEN x.EsAsociado THEN d.PresupuestoItemAsociadoId ELSE d.PresupuestoItemId END = x.Id) s";

        /// <summary>Anticipos con sus totales (pedido con impuestos, desembolsado).</summary>
        internal const string Anticipos = @"SELECT an.Id, an.PresupuestoId, an.PresupuestoVersionId AS VersionPresupuesto, u.UserName AS UsuarioRegistro, an.Razones AS RazonSolicitud,
                to_char(an.FechaHoraCreacion, 'DD/MM/YYYY HH24:MI') AS FechaRegistro, to_char(an.FechaAnticipo, 'DD/MM/YYYY') AS FechaAnticipo,
                to_char(an.FechaLegalizacionAnticipo, 'DD/MM/YYYY') AS FechaLegalizacionAnticipo, tp.Nombre AS FormaPago, e.Nombre AS Estado, an.EstadoAnticipoId,
                (SELECT COALESCE(SUM(d.ValorAnticipo + d.ValorImpuestos), 0) FROM AnticipoDetalle d WHERE d.AnticipoId = an.Id) AS TotalAnticipo,
                COALESCE((SELECT string_agg(CAST(l.Id AS text), ', ' ORDER BY l.Id) FROM Legalizacion l WHERE l.AnticipoId = an.Id AND l.EstadoLegalizacionId <> 5), '') AS NumerosLegalizacion,
                to_char(an.FechaDesembolso, 'DD/MM/YYYY') AS FechaDesembolso, to_char(an.FechaDesembolso, 'DD/MM/YYYY') AS FechaDesembolsoAnticipo,
                COALESCE((SELECT SUM(li.Total) FROM Legalizacion l JOIN LegalizacionItem li ON li.LegalizacionId = l.Id AND li.Estado
                    WHERE l.AnticipoId = an.Id AND l.EstadoLegalizacionId <> 5), 0) AS TotalLegalizado,
                COALESCE((SELECT SUM(li.Total) FROM Legalizacion l JOIN LegalizacionItem li ON li.LegalizacionId = l.Id AND li.Estado
                    WHERE l.AnticipoId = an.Id AND l.EstadoLegalizacionId = 3), 0) AS TotalLegalizadoAprobado, an.TotalDesembolsado, an.Adjunto
            FROM Anticipo an JOIN PresupuestoVersion v ON v.Id = an.PresupuestoVersionId JOIN Usuario u ON u.Id = an.UsuarioId
            JOIN TipoPago tp ON tp.Id = an.TipoPagoId JOIN EstadoAnticipo e ON e.Id = an.EstadoAnticipoId";

        public PresupuestoItemAnticipoBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpcionesTipoAnticipos<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM TipoAnticipo WHERE Estado ORDER BY Nombre");

        public Transaction ListarOpcionesFormasPago<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM TipoPago WHERE Estado ORDER BY Nombre");

        /// <summary>Registra el anticipo con el valor pedido de cada ítem (o asociado), que no puede pasar de lo disponible.</summary>
        public Transaction Crear<T>(PresupuestoItemAnticipoViewModel model)
        {
            // Null entries are dropped before counting, so a list holding only nulls is refused
            // here without opening a connection.
            var lineas = (model.Anticipos ?? new System.Collections.Generic.List<PresupuestoDetalleAnticipoViewModel>()).Where(l => l != null).ToList();
            if (lineas.Count == 0)
                return new Transaction { Message = "Debe indicar el valor del anticipo de al menos un ítem." };
            return Ejecutar(c =>
            {
                // The header and every detail row share this transaction. An early return inside
                // the loop disposes it uncommitted, which rolls back the header and any lines
                // already inserted, so one invalid line stores nothing.
                using (var t = c.BeginTransaction())
                {
                    // Dates must be DD/MM/YYYY. The state isn't set here, so the advance takes the
                    // column default.
                    var id = c.ExecuteScalar<long>(@"INSERT INTO Anticipo (PresupuestoId, PresupuestoVersionId, TipoAnticipoId, TipoPagoId, FechaAnticipo, FechaLegalizacionAnticipo,
                            Razones, Adjunto, UsuarioId)
                        VALUES (@PresupuestoId, @VersionPresupuestoId, @TipoAnticipoId, @FormaPagoId, to_date(@FechaAnticipo, 'DD/MM/YYYY'),
                            to_date(@FechaLegalizacionAnticipo, 'DD/MM/YYYY'), @Razones, @AdjuntoComprimido, @UsuarioId) RETURNING Id",
                        new { model.PresupuestoId, model.VersionPresupuestoId, model.TipoAnticipoId, model.FormaPagoId, model.FechaAnticipo,
                            model.FechaLegalizacionAnticipo, model.Razones, model.AdjuntoComprimido, UsuarioId = _sesion.Id }, t);
                    // One flag covers the whole request: every line is treated either as an item
                    // or as an associated item, and any non-zero value means associated.
                    var asociado = model.Asociado != 0;
                    foreach (var l in lineas)
                    {
                        // Disponible comes from Lineas: the item's internal cost times its advance
                        // percentage (the whole cost when the percentage is null or not above 0),
                        // minus the ValorAnticipo already requested in advances outside states 4
                        // and 6. Example: cost 1000, percentage 40 and 150 requested elsewhere
                        // give 1000 * 40 / 100 - 150 = 250. The flag and the version must also
                        // match, since item and associate ids come from different tables and can
                        // coincide.
                        var disponible = c.ExecuteScalar<decimal?>("SELECT Disponible FROM (" + Lineas + @") l
                            WHERE l.Id = @Id AND l.EsAsociado = @asociado AND l.PresupuestoVersionId = @VersionPresupuestoId", new { l.Id, asociado, model.VersionPresupuestoId }, t);
                        // Null means no row matched: the id is not an item, or an associate under
                        // the flag, of this version.
                        if (disponible == null)
                            return new Transaction { Message = "El ítem no es de la versión del presupuesto." };
                        if (l.ValorAnticipo <= 0)
                            return new Transaction { Message = "El valor del anticipo debe ser mayor que cero." };
                        // The limit is checked on the amount without taxes, the same column Lineas
                        // sums; Impuestos is stored beside it unchecked.
                        if (l.ValorAnticipo > disponible)
                            return new Transaction { Message = "El valor del anticipo supera el disponible del ítem (" + disponible.Value.ToString("N2") + ")." };
                        // Exactly one of the two reference columns is filled, chosen by the flag.
                        // Later queries tell the kinds apart by PresupuestoItemId IS NULL.
                        c.Execute(@"INSERT INTO AnticipoDetalle (AnticipoId, PresupuestoItemId, PresupuestoItemAsociadoId, ValorAnticipo, ValorImpuestos)
                            VALUES (@id, CASE WHEN @asociado THEN NULL ELSE @Id END, CASE WHEN @asociado THEN @Id END, @ValorAnticipo, @Impuestos)",
                            new { id, asociado, l.Id, l.ValorAnticipo, l.Impuestos }, t);
                    }
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Anticipo registrado correctamente.", Result = id };
                }
            });
        }

        /// <summary>
        /// Filters by budget only, so advances from every version of the budget are listed.
        /// </summary>
        public Transaction Listar<T>(long presupuestoId, long versionPresupuestoId, RequestDT request) =>
            Paginar<T>(request, Anticipos + " WHERE an.PresupuestoId = @presupuestoId", new { presupuestoId });

        /// <summary>El ítem (o asociado) con lo pedido y lo disponible para un anticipo.</summary>
        public Transaction ListarItemAnticipos<T>(long presupuestoId, long versionPresupuestoId, long itemId, long asociado, RequestDT request) =>
            Paginar<T>(request, "SELECT l.Id, l.Orden, l.Grupo, l.Nombre, l.Dias, l.Cantidad, l.ValorUnitario, l.Total, l.TotalSolicitado, l.Disponible, l.PorcentajeAnticipo FROM (" +
                Lineas + ") l WHERE l.Id = @itemId AND l.EsAsociado = @esAsociado AND l.PresupuestoVersionId = @versionPresupuestoId",
                new { itemId, esAsociado = asociado != 0, versionPresupuestoId });

        /// <summary>El porcentaje del impuesto si la empresa lo tiene.</summary>
        public Transaction ConsultarImpuestosEmpresa<T>(long id, long impuestoId) =>
            ConsultarLista<T>(@"SELECT i.Id, i.Porcentaje FROM EmpresaImpuesto ei JOIN Impuesto i ON i.Id = ei.ImpuestoId
                WHERE ei.EmpresaId = @id AND i.Id = @impuestoId AND ei.Estado", new { id, impuestoId });

        /// <summary>Un anticipo (itemId es su Id, como en las filas de la lista).</summary>
        public Transaction ConsultarDetalleAnticipo<T>(long presupuestoId, long versionPresupuestoId, long itemId) =>
            ConsultarUno<T>(Anticipos + " WHERE an.Id = @itemId AND an.PresupuestoId = @presupuestoId", new { itemId, presupuestoId });

        /// <summary>Los ítems y asociados del anticipo itemId con sus valores.</summary>
        public Transaction ListarItemAnticiposDetalle<T>(long presupuestoId, long versionPresupuestoId, long itemId, RequestDT request) =>
            Paginar<T>(request, @"SELECT d.AnticipoId AS Anticipo, l.Id AS Item, l.Grupo, l.Nombre, l.Descripcion, l.Dias, l.Cantidad, l.ValorUnitario, l.Total AS ValorItem,
                    d.ValorAnticipo, d.ValorImpuestos, d.ValorAnticipo + d.ValorImpuestos AS ValorTotal, to_char(an.FechaDesembolso, 'DD/MM/YYYY') AS FechaDesembolso, e.Nombre AS Estado
                FROM AnticipoDetalle d JOIN Anticipo an ON an.Id = d.AnticipoId JOIN EstadoAnticipo e ON e.Id = an.EstadoAnticipoId
                JOIN (" + Lineas + @") l ON l.Id = COALESCE(d.PresupuestoItemId, d.PresupuestoItemAsociadoId) AND l.EsAsociado = (d.PresupuestoItemId IS NULL)
                WHERE d.AnticipoId = @itemId AND an.PresupuestoId = @presupuestoId", new { itemId, presupuestoId });

        /// <summary>Cuántos anticipos vigentes (ni rechazados ni cancelados) tiene el ítem.</summary>
        public Transaction ValidarAnticiposItem<T>(long itemId, long presupuestoId, long versionPresupuestoId) =>
            Ejecutar(c =>
            {
                // COUNT(DISTINCT) counts advances, not detail rows, since one advance can hold
                // several lines. Only PresupuestoItemId is tested, so associates aren't counted,
                // and states 4 and 6 are left out as in Lineas.
                var cantidad = c.ExecuteScalar<long>(@"SELECT COUNT(DISTINCT an.Id) FROM AnticipoDetalle d JOIN Anticipo an ON an.Id = d.AnticipoId
                    WHERE d.PresupuestoItemId = @itemId AND an.PresupuestoId = @presupuestoId AND an.EstadoAnticipoId NOT IN (4, 6)", new { itemId, presupuestoId });
                // The result is Ok either way; callers read the count from Result.
                return new Transaction { State = TransactionState.Ok, Result = cantidad, Message = cantidad > 0 ? "El ítem tiene anticipos." : "El ítem no tiene anticipos." };
            });

        /// <summary>Cancela (estado true) el anticipo ItemId que aún no se desembolsa, o lo vuelve a registrar (false) si estaba cancelado; devuelve los valores de sus ítems.</summary>
        public Transaction Cancelar<T>(long presupuestoId, long versionPresupuestoId, long itemId, bool estado) =>
            Ejecutar(c =>
            {
                // True moves an advance in states 1 to 4 to state 6. False moves 6 back to 1 only
                // if no detail line exceeds its item's Disponible. While cancelled, the advance's
                // own amounts are outside TotalSolicitado, so the check is against what others
                // requested since: with a limit of 1000 and 700 requested elsewhere, a line of 400
                // is over 300 and blocks the restore.
                var filas = estado
                    ? c.Execute("UPDATE Anticipo SET EstadoAnticipoId = 6 WHERE Id = @itemId AND PresupuestoId = @presupuestoId AND EstadoAnticipoId IN (1, 2, 3, 4)", new { itemId, presupuestoId })
                    : c.Execute("UPDATE Anticipo SET EstadoAnticipoId = 1 WHERE Id = @itemId AND PresupuestoId = @presupuestoId AND EstadoAnticipoId = 6 AND NOT EXISTS (SELECT 1 FROM AnticipoDetalle d JOIN (" + Lineas + @") l
                        ON l.Id = COALESCE(d.PresupuestoItemId, d.PresupuestoItemAsociadoId) AND l.EsAsociado = (d.PresupuestoItemId IS NULL) WHERE d.AnticipoId = @itemId AND d.ValorAnticipo > l.Disponible)", new { itemId, presupuestoId });
                // Zero rows covers a wrong id, a wrong budget, a wrong state and, when restoring,
                // a line over the limit; the update cannot tell these apart.
                if (filas == 0)
                    return new Transaction { Message = estado ? "Solo se puede cancelar un anticipo que no se ha desembolsado." : "El anticipo no está cancelado o sus valores superan el disponible de los ítems." };
                // Read after the change, so AcumuladoAnticipo already excludes this advance after
                // a cancel and includes it after a restore.
                var valores = c.Query<T>(@"SELECT l.Id AS PresupuestoItemId, l.Total AS TotalItem, d.ValorAnticipo AS ValorTotalBruto, d.ValorImpuestos, l.TotalSolicitado AS AcumuladoAnticipo,
                        d.ValorImpuestos AS TotalImpuestoAnticipo FROM AnticipoDetalle d
                    JOIN (" + Lineas + ") l ON l.Id = COALESCE(d.PresupuestoItemId, d.PresupuestoItemAsociadoId) AND l.EsAsociado = (d.PresupuestoItemId IS NULL) WHERE d.AnticipoId = @itemId",
                    new { itemId }).ToList();
                return new Transaction { State = TransactionState.Ok, Message = estado ? "Anticipo cancelado correctamente." : "Anticipo registrado de nuevo.", Result = valores };
            });

        /// <summary>Deshace el desembolso: el anticipo vuelve a aprobado.</summary>
        public Transaction CancelarDesembolsar<T>(long anticipoId)
        {
            // Only a disbursed advance (state 5) matches: its disbursement date, payment type,
            // notes and total are cleared, and it returns to state 3.
            var t = Guardar(@"UPDATE Anticipo SET EstadoAnticipoId = 3, FechaDesembolso = NULL, TipoPagoDesembolsoId = NULL, ObservacionesDesembolso = NULL, TotalDesembolsado = 0
                WHERE Id = @anticipoId AND EstadoAnticipoId = 5", new { anticipoId }, "Desembolso cancelado correctamente.");
            if (t.State != TransactionState.Ok)
                t.Message = "Solo se puede cancelar el desembolso de un anticipo desembolsado.";
            return t;
        }
    }
}
