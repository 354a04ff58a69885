/*
 * Keeps the legalizations of disbursed advances: each one belongs to one Anticipo, has a version
 * number, and holds invoice rows whose taxes, withholding and total are computed in SQL on insert
 * and on edit. Reads share the Legalizaciones and Items query texts, which callers extend with a
 * WHERE clause and pass to the base helpers for paging, single rows or lists. Multi-statement
 * writes run in one transaction on the connection Ejecutar supplies, while single updates go
 * through Guardar and replace its message on failure. State ids guard every change: 5 is a
 * cancelled legalization, 1 a registered one that still accepts invoice changes, and an advance
 * must be in state 5 to be legalized.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;
using System.Data;
using System.Linq;

namespace BL.Produccion
{
    /// <summary>
    /// Legalizaciones de anticipos desembolsados: sus facturas (ítems) con impuestos y retenciones, versiones y cancelación.
    /// </summary>
    public class LegalizacionBl : BaseBl
    {
        /// <summary>Total activo (ítems vigentes) de una legalización @id.</summary>
        private const string TotalActivo = "(SELECT COALESCE(SUM(Total), 0) FROM LegalizacionItem WHERE LegalizacionId = l.Id AND Estado)";

        /// <summary>
        /// Lists each legalization with its advance, budget version, state name, creator and the
        /// sums of its active invoices. The text stops at the joins so callers append a WHERE
        /// clause, and TotalActivo needs the alias l that this FROM supplies. TotalLegalizado
        /// repeats Total, and TotalAnticipo is the advance's disbursed total.
        /// </summary>
        internal const string Legalizaciones = @"SELECT l.Id, l.Id AS LegalizacionId, l.Version, an.PresupuestoId, an.PresupuestoVersionId AS VersionPresupuesto, l.AnticipoId AS Anticipo,
                l.AnticipoId, " + TotalActivo + @" AS TotalLegalizado, an.TotalDesembolsado AS TotalAnticipo, e.Nombre AS Estado,
                to_char(l.FechaHoraCreacion, 'DD/MM/YYYY HH24:MI') AS FechaRegistro, u.UserName AS UsuarioRegistro,
                (SELECT COALESCE(SUM(ValorItem), 0) FROM LegalizacionItem WHERE LegalizacionId = l.Id AND Estado) AS Valor,
                (SELECT COALESCE(SUM(TotalImpuestos), 0) FROM LegalizacionItem WHERE LegalizacionId = l.Id AND Estado) AS Impuestos, " + TotalActivo + @" AS Total
            FROM Legalizacion l JOIN Anticipo an ON an.Id = l.AnticipoId JOIN EstadoLegalizacion e ON e.Id = l.EstadoLegalizacionId JOIN Usuario u ON u.Id = l.UsuarioId";

        /// <summary>
        /// Joins through city and department to country so an edit form can refill its cascading
        /// selects; the LEFT JOINs keep invoices with no city. Value and taxes appear under two
        /// names each so models with either field name can be filled.
        /// </summary>
        private const string Items = @"SELECT li.Id, li.LegalizacionId, li.NumeroFactura, li.Concepto, li.ValorItem AS Valor, li.ValorItem, li.TotalImpuestos AS Impuestos, li.TotalImpuestos,
                li.Retencion, li.Total, to_char(li.FechaFactura, 'DD/MM/YYYY') AS FechaFactura, li.Nit, li.Beneficiario, li.Direccion, li.Telefono, c.Nombre AS Ciudad, li.CiudadId,
                c.DepartamentoId, d.PaisId, li.Adjunto, CAST(li.Estado AS int) AS Estado, li.ImpuestoId, li.Manual, l.AnticipoId
            FROM LegalizacionItem li JOIN Legalizacion l ON l.Id = li.LegalizacionId LEFT JOIN Ciudad c ON c.Id = li.CiudadId LEFT JOIN Departamento d ON d.Id = c.DepartamentoId";

        public LegalizacionBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Impuestos de la empresa del presupuesto del anticipo, con su porcentaje.</summary>
        public Transaction ListarOpcionesPorEmpresa<T>(long idAnticipo) =>
            ConsultarLista<T>(@"SELECT CAST(i.Id AS text) AS Value, i.Nombre AS Text, i.Porcentaje FROM Anticipo an JOIN Presupuesto p ON p.Id = an.PresupuestoId
                JOIN EmpresaImpuesto ei ON ei.EmpresaId = p.EmpresaId AND ei.Estado JOIN Impuesto i ON i.Id = ei.ImpuestoId WHERE an.Id = @idAnticipo ORDER BY i.Nombre", new { idAnticipo });

        /// <summary>Anticipos desembolsados (por legalizar), del presupuesto si se da.</summary>
        public Transaction ListarAnticipos<T>(RequestDT request, long? presupuestoId) =>
            Paginar<T>(request, PresupuestoItemAnticipoBl.Anticipos + @" WHERE an.EstadoAnticipoId IN (5, 7)
                AND (CAST(@presupuestoId AS bigint) IS NULL OR an.PresupuestoId = @presupuestoId)", new { presupuestoId });

        /// <summary>Crea la legalización (versión 1) del anticipo desembolsado con su primera factura.</summary>
        public Transaction Crear<T>(LegalizacionViewModel model) =>
            Ejecutar(c =>
            {
                // Both checks and both inserts share this transaction, so the header and its first
                // invoice are committed together or not at all.
                using (var t = c.BeginTransaction())
                {
                    // A missing advance yields null, which also differs from 5, so it gets the
                    // same message as an advance not yet disbursed.
                    if (c.ExecuteScalar<long?>("SELECT EstadoAnticipoId FROM Anticipo WHERE Id = @AnticipoId", model, t) != 5)
                        return new Transaction { Message = "Solo se puede legalizar un anticipo desembolsado." };
                    // Allows one non-cancelled legalization per advance; a cancelled one (state 5)
                    // does not block a new one, and any other must receive further invoices
                    // through CrearItem.
                    if (c.ExecuteScalar<bool>("SELECT EXISTS (SELECT 1 FROM Legalizacion WHERE AnticipoId = @AnticipoId AND EstadoLegalizacionId <> 5)", model, t))
                        return new Transaction { Message = "El anticipo ya tiene una legalización: agregue las facturas a ella." };
                    // The version continues the advance's sequence across cancelled legalizations:
                    // if versions 1 and 2 exist, the new row gets 3, and the first one gets
                    // COALESCE(NULL, 0) + 1 = 1.
                    var id = c.ExecuteScalar<long>(@"INSERT INTO Legalizacion (AnticipoId, Version, UsuarioId)
                        VALUES (@AnticipoId, COALESCE((SELECT MAX(Version) FROM Legalizacion WHERE AnticipoId = @AnticipoId), 0) + 1, @UsuarioId) RETURNING Id",
                        new { model.AnticipoId, UsuarioId = _sesion.Id }, t);
                    // InsertarItem reads LegalizacionId from the model, so the new id must be set
                    // before the call.
                    model.LegalizacionId = id;
                    InsertarItem(c, t, model);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Legalización creada correctamente.", Result = id };
                }
            });

        /// <summary>Agrega una factura a la legalización registrada.</summary>
        public Transaction CrearItem<T>(LegalizacionViewModel model) =>
            Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // Invoices are added only while the legalization is in state 1; a missing
                    // legalization yields null and gets the same message.
                    if (c.ExecuteScalar<long?>("SELECT EstadoLegalizacionId FROM Legalizacion WHERE Id = @LegalizacionId", model, t) != 1)
                        return new Transaction { Message = "Solo se pueden agregar facturas a una legalización registrada." };
                    InsertarItem(c, t, model);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Factura agregada a la legalización.", Result = model.LegalizacionId };
                }
            });

        /// <summary>
        /// Impuesto: el escrito si es manual, si no el porcentaje del impuesto elegido; retención: la suma de los porcentajes de las retenciones elegidas
        /// (o la escrita); total = valor + impuestos - retención.
        /// </summary>
        private static void InsertarItem(IDbConnection c, IDbTransaction t, LegalizacionViewModel model)
        {
            // Withholding ids arrive as strings, and entries that don't parse as long are dropped,
            // so ["3", "x", "7"] becomes {3, 7}. A null list becomes empty, which makes the SQL
            // use the typed Retencion instead.
            var retenciones = (model.Retenciones ?? new System.Collections.Generic.List<string>()).Where(r => long.TryParse(r, out _)).Select(long.Parse).ToArray();
            // The derived table x computes value, taxes and withholding once so the total can
            // reuse them. Example: ValorItem 1000, not manual, a tax with Porcentaje 19, and
            // withholdings whose percentages sum to 2.5 give taxes ROUND(1000*19/100, 2) = 190.00,
            // withholding 25.00 and Total 1165.00. If Manual is set, the typed TotalImpuestos is
            // used (null becomes 0), and an unknown tax id gives 0. CiudadId 0 is stored as NULL,
            // and the date must be DD/MM/YYYY.
            c.Execute(@"INSERT INTO LegalizacionItem (LegalizacionId, Concepto, ValorItem, ImpuestoId, Manual, TotalImpuestos, Retencion, Total, FechaFactura, NumeroFactura,
                    Nit, Beneficiario, Telefono, CiudadId, Direccion, Adjunto)
                SELECT @LegalizacionId, @Concepto, x.Valor, @ImpuestoId, @Manual, x.Impuestos, x.Retencion, x.Valor + x.Impuestos - x.Retencion,
                    to_date(@FechaFactura, 'DD/MM/YYYY'), @NumeroFactura, @Nit, @Beneficiario, @Telefono, NULLIF(@CiudadId, 0), @Direccion, @AdjuntoComprimido
                FROM (SELECT CAST(@ValorItem AS numeric) AS Valor,
                    CASE WHEN @Manual THEN COALESCE(@TotalImpuestos, 0)
                        ELSE ROUND(COALESCE(@ValorItem, 0) * COALESCE((SELECT CAST(Porcentaje AS numeric) FROM Impuesto WHERE Id = @ImpuestoId), 0) / 100, 2) END AS Impuestos,
                    CASE WHEN cardinality(@retenciones) > 0
                        THEN ROUND(COALESCE(@ValorItem, 0) * (SELECT CAST(SUM(Porcentaje) AS numeric) FROM Impuesto WHERE Id = ANY (@retenciones)) / 100, 2)
                        ELSE COALESCE(@Retencion, 0) END AS Retencion) x",
                new { model.LegalizacionId, model.Concepto, model.ValorItem, model.ImpuestoId, model.Manual, model.TotalImpuestos, model.Retencion, retenciones,
                    model.FechaFactura, model.NumeroFactura, model.Nit, model.Beneficiario, model.Telefono, model.CiudadId, model.Direccion, model.AdjuntoComprimido }, t);
        }

        /// <summary>El porcentaje del impuesto en la empresa del presupuesto del anticipo.</summary>
        public Transaction ConsultarImpuestosEmpresa<T>(long anticipoId, long impuestoId) =>
            ConsultarLista<T>(@"SELECT i.Id, i.Porcentaje FROM Anticipo an JOIN Presupuesto p ON p.Id = an.PresupuestoId
                JOIN EmpresaImpuesto ei ON ei.EmpresaId = p.EmpresaId AND ei.Estado JOIN Impuesto i ON i.Id = ei.ImpuestoId
                WHERE an.Id = @anticipoId AND i.Id = @impuestoId", new { anticipoId, impuestoId });

        /// <summary>Legalizaciones (del presupuesto Id, si se da).</summary>
        public Transaction Listar<T>(long? id, RequestDT request) =>
            Paginar<T>(request, Legalizaciones + " WHERE CAST(@id AS bigint) IS NULL OR an.PresupuestoId = @id", new { id });

        public Transaction ConsultarDetalle<T>(long legalizacionId) =>
            ConsultarUno<T>(Legalizaciones + " WHERE l.Id = @legalizacionId", new { legalizacionId });

        /// <summary>
        /// Lists every invoice of the legalization, cancelled ones included; the Estado column
        /// tells them apart.
        /// </summary>
        public Transaction ListarItemDetalle<T>(long legalizacionId, RequestDT request) =>
            Paginar<T>(request, Items + " WHERE li.LegalizacionId = @legalizacionId", new { legalizacionId });

        /// <summary>Anula una factura de una legalización registrada.</summary>
        public Transaction CancelarItem(long legalizacionId, long legaliacionItemId)
        {
            // The FROM join lets the update test the parent: the row changes only if the invoice
            // belongs to the given legalization, that legalization is in state 1 and the invoice
            // is still active, so a second cancel matches nothing. Invoices are deactivated rather
            // than deleted.
            var t = Guardar(@"UPDATE LegalizacionItem li SET Estado = false FROM Legalizacion l
                WHERE li.Id = @legaliacionItemId AND li.LegalizacionId = @legalizacionId AND l.Id = li.LegalizacionId AND l.EstadoLegalizacionId = 1 AND li.Estado",
                new { legalizacionId, legaliacionItemId }, "Factura cancelada correctamente.");
            // Every result other than Ok gets this one message, which names the update's guard
            // conditions.
            if (t.State != TransactionState.Ok)
                t.Message = "Solo se pueden cancelar facturas vigentes de una legalización registrada.";
            return t;
        }

        /// <summary>Cancela (estado true) la legalización que aún no está aprobada, o la vuelve a registrar (false) si estaba cancelada.</summary>
        public Transaction Cancelar(long legalizacionId, bool estado)
        {
            // True moves states 1, 2 or 4 to 5. False moves 5 back to 1. A legalization in any
            // other state, such as 3, matches neither update.
            var t = estado
                ? Guardar("UPDATE Legalizacion SET EstadoLegalizacionId = 5 WHERE Id = @legalizacionId AND EstadoLegalizacionId IN (1, 2, 4)", new { legalizacionId }, "Legalización cancelada correctamente.")
                : Guardar("UPDATE Legalizacion SET EstadoLegalizacionId = 1 WHERE Id = @legalizacionId AND EstadoLegalizacionId = 5", new { legalizacionId }, "Legalización registrada de nuevo.");
            if (t.State != TransactionState.Ok)
                t.Message = estado ? "Solo se puede cancelar una legalización que no está aprobada." : "La legalización no está cancelada.";
            return t;
        }

        /// <summary>Una factura (Id) para editarla.</summary>
        public Transaction Consultar<T>(long id) => ConsultarUno<T>(Items + " WHERE li.Id = @id", new { id });

        /// <summary>Impuestos de la empresa del anticipo de la factura.</summary>
        public Transaction ListarOpcionesImpuestos<T>(long id) =>
            ConsultarLista<T>(@"SELECT CAST(i.Id AS text) AS Value, i.Nombre AS Text FROM LegalizacionItem li JOIN Legalizacion l ON l.Id = li.LegalizacionId
                JOIN Anticipo an ON an.Id = l.AnticipoId JOIN Presupuesto p ON p.Id = an.PresupuestoId
                JOIN EmpresaImpuesto ei ON ei.EmpresaId = p.EmpresaId AND ei.Estado JOIN Impuesto i ON i.Id = ei.ImpuestoId WHERE li.Id = @id ORDER BY i.Nombre", new { id });

        /// <summary>Edita una factura de una legalización registrada; el total se recalcula.</summary>
        public Transaction Editar(EditarLegalizacionViewModel model)
        {
            // Uses the same arithmetic as InsertarItem, except that Retencion is taken as typed,
            // with no withholding list, and manual taxes are cast as given. It keeps
            // CancelarItem's guards of state 1 and an active invoice, and COALESCE keeps the
            // stored attachment when no new one is sent.
            var t = Guardar(@"UPDATE LegalizacionItem li SET Concepto = @Concepto, ValorItem = x.Valor, ImpuestoId = @ImpuestoId, Manual = @Manual, TotalImpuestos = x.Impuestos,
                    Retencion = x.Retencion, Total = x.Valor + x.Impuestos - x.Retencion, FechaFactura = to_date(@FechaFactura, 'DD/MM/YYYY'), NumeroFactura = @NumeroFactura,
                    Nit = @Nit, Beneficiario = @Beneficiario, Telefono = @Telefono, CiudadId = NULLIF(@CiudadId, 0), Direccion = @Direccion,
                    Adjunto = COALESCE(@AdjuntoComprimido, li.Adjunto)
                FROM Legalizacion l, (SELECT CAST(@ValorItem AS numeric) AS Valor, CAST(@Retencion AS numeric) AS Retencion,
                    CASE WHEN @Manual THEN CAST(@TotalImpuestos AS numeric)
                        ELSE ROUND(CAST(@ValorItem AS numeric) * COALESCE((SELECT CAST(Porcentaje AS numeric) FROM Impuesto WHERE Id = @ImpuestoId), 0) / 100, 2) END AS Impuestos) x
                WHERE li.Id = @Id AND l.Id = li.LegalizacionId AND l.EstadoLegalizacionId = 1 AND li.Estado", model, "Factura editada correctamente.");
            // Only Guardar's not-found text is replaced, because a row that fails the state guards
            // matches nothing, just like a missing id; other messages pass through.
            if (t.State != TransactionState.Ok && t.Message == "El registro no existe.")
                t.Message = "Solo se pueden editar facturas vigentes de una legalización registrada.";
            return t;
        }

        /// <summary>Total de la legalización vigente (la última versión no cancelada) del anticipo.</summary>
        public static decimal ConsultarTotalLegalizacionActivas(long anticipoId)
        {
            // Opens its own connection and disposes it. Of the advance's non-cancelled
            // legalizations it takes the highest version and returns its active total; if there is
            // none, the null result becomes 0.
            using (var c = Conexion())
                return c.ExecuteScalar<decimal?>("SELECT " + TotalActivo + @" FROM Legalizacion l WHERE l.AnticipoId = @anticipoId AND l.EstadoLegalizacionId <> 5
                    ORDER BY l.Version DESC LIMIT 1", new { anticipoId }) ?? 0;
        }

        /// <summary>Nueva versión de la legalización: copia sus facturas vigentes; la anterior queda cancelada.</summary>
        public Transaction CrearVersionLegalizacion<T>(long legalizacionId) =>
            Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // INSERT ... SELECT copies the advance and takes the current maximum version
                    // plus one, so 3 when versions 1 and 2 exist. A cancelled or missing source
                    // yields no row, so RETURNING gives null and nothing is written.
                    var id = c.ExecuteScalar<long?>(@"INSERT INTO Legalizacion (AnticipoId, Version, UsuarioId)
                        SELECT l.AnticipoId, (SELECT MAX(Version) FROM Legalizacion WHERE AnticipoId = l.AnticipoId) + 1, @UsuarioId FROM Legalizacion l
                        WHERE l.Id = @legalizacionId AND l.EstadoLegalizacionId <> 5 RETURNING Id", new { legalizacionId, UsuarioId = _sesion.Id }, t);
                    if (id == null)
                        return new Transaction { Message = "No se puede versionar una legalización cancelada." };
                    // Only active invoices are copied, with their stored taxes and totals rather
                    // than recalculated ones. Estado isn't listed, so the copies take the column
                    // default.
                    c.Execute(@"INSERT INTO LegalizacionItem (LegalizacionId, Concepto, ValorItem, ImpuestoId, Manual, TotalImpuestos, Retencion, Total, FechaFactura, NumeroFactura,
                            Nit, Beneficiario, Telefono, CiudadId, Direccion, Adjunto)
                        SELECT @id, Concepto, ValorItem, ImpuestoId, Manual, TotalImpuestos, Retencion, Total, FechaFactura, NumeroFactura, Nit, Beneficiario, Telefono,
                            CiudadId, Direccion, Adjunto FROM LegalizacionItem WHERE LegalizacionId = @legalizacionId AND Estado ORDER BY Id", new { id, legalizacionId }, t);
                    // Cancelling the source keeps one non-cancelled legalization per advance, the
                    // rule Crear checks. It runs in the same transaction as the copy, so the two
                    // commit together.
                    c.Execute("UPDATE Legalizacion SET EstadoLegalizacionId = 5 WHERE Id = @legalizacionId", new { legalizacionId }, t);
                    // Reads the copies back inside the transaction so the caller gets their new
                    // ids; the aliases fit a different model than Items.
                    var items = c.Query<T>(@"SELECT li.Id, l.AnticipoId AS ProPresupuestoAnticipoId, li.NumeroFactura, li.Concepto, li.ValorItem AS Valor, li.TotalImpuestos AS Impuestos,
                            li.Total AS TotalLegalizacion, to_char(li.FechaFactura, 'DD/MM/YYYY') AS FechaFactura, li.Nit, li.Beneficiario, li.Direccion, li.Telefono, li.Adjunto
                        FROM LegalizacionItem li JOIN Legalizacion l ON l.Id = li.LegalizacionId WHERE li.LegalizacionId = @id ORDER BY li.Id", new { id }, t).ToList();
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Versión de la legalización creada.", Result = new { Id = id, Items = items } };
                }
            });
    }
}
