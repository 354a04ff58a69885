/*
 * Reads and writes a company's yearly general budget through Dapper, on the connection that
 * Ejecutar hands to each lambda. The data is a header row, one detail row per item with its
 * monthly value, percentage rows per item for companies and business units, and monthly fed values
 * kept apart by a real-versus-goal flag. Multi-row writes open a transaction on that connection
 * and commit only after every statement has run, so a failure part way leaves nothing written. The
 * grouped listings share Agrupar, which loads groups and their items and hands each item to a
 * callback that attaches either its percentages or its fed months. Consultar fills its result
 * lists by reflection through Llenar, so the caller's model type sets the shape of the rows.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BL.Gestion
{
    /// <summary>
    /// Presupuesto general de una empresa por año: sus ítems con el valor mes, el porcentaje de cada ítem por empresa
    /// y unidad de negocio, y los valores y metas alimentados mes a mes.
    /// </summary>
    public class PresupuestoGeneralBL : BaseBl
    {
        public PresupuestoGeneralBL(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Lists budgets with the company's commercial name in place of its id, and leaves paging
        /// to Paginar with this base query.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT p.Id, e.NombreComercial AS Empresa, p.Anio FROM PresupuestoGeneral p JOIN Empresa e ON e.Id = p.EmpresaId");

        /// <summary>
        /// Crea el presupuesto de la empresa para el año con los ítems y su valor mes.
        /// </summary>
        public Transaction Crear(CrearPresupuestoGeneralViewModel model) =>
            Ejecutar(c =>
            {
                // Header and details share one transaction. If any insert throws before Commit,
                // disposing the transaction drops the header as well.
                using (var t = c.BeginTransaction())
                {
                    // RETURNING Id yields the new header key, and every detail row then references
                    // it.
                    var id = c.ExecuteScalar<long>("INSERT INTO PresupuestoGeneral (EmpresaId, Anio) VALUES (@EmpresaId, @Anio) RETURNING Id",
                        new { model.EmpresaId, model.Anio }, t);
                    // A null Items list creates a header with no details.
                    foreach (var item in model.Items ?? new List<CrearPresupuestoGeneralViewModel.Item>())
                        c.Execute("INSERT INTO PresupuestoGeneralDetalle (PresupuestoGeneralId, ItemId, ValorMes) VALUES (@id, @Id, @ValorMes)",
                            new { id, item.Id, item.ValorMes }, t);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Presupuesto general creado correctamente.", Result = id };
                }
            }, "Ya existe un presupuesto general de la empresa para ese año.");

        public Transaction ExistePresupuestoPorAnio(int anio, int? empresaId) =>
            Ejecutar(c =>
            {
                // When empresaId is null the first condition holds for every row, so the check
                // asks whether any company has a budget that year. The CAST gives the null
                // parameter a type for that test.
                var existe = c.ExecuteScalar<bool>(@"SELECT EXISTS (SELECT 1 FROM PresupuestoGeneral
                    WHERE Anio = @anio AND (CAST(@empresaId AS integer) IS NULL OR EmpresaId = @empresaId))", new { anio, empresaId });
                // The message is set only when a budget exists; Result carries the bare flag
                // either way.
                return new Transaction { State = TransactionState.Ok, Result = existe, Message = existe ? "Ya existe un presupuesto general para ese año." : null };
            });

        /// <summary>
        /// El presupuesto (Id y año) con los porcentajes guardados por empresa y por unidad de negocio; si no existe, un modelo vacío (Id 0).
        /// </summary>
        public Transaction Consultar<T>(long id) where T : new() =>
            Ejecutar(c =>
            {
                // Id is aliased to PresupuestoGeneralId so it maps onto that property of T.
                var model = c.QueryFirstOrDefault<T>("SELECT Id AS PresupuestoGeneralId, Anio FROM PresupuestoGeneral WHERE Id = @id", new { id });
                // A missing budget is still a successful result, carried as a new T.
                if (model == null)
                    return new Transaction { State = TransactionState.Ok, Result = new T() };
                // Company-level percentages are the rows with no business unit. The reflection
                // fill needs T to expose a generic list property named Empresas.
                Llenar(c, model, "Empresas", @"SELECT EmpresaId AS Id, ItemId, CAST(Porcentaje AS integer) AS Porcentaje FROM PresupuestoGeneralPorcentaje
                    WHERE PresupuestoGeneralId = @id AND UnidadNegocioId IS NULL ORDER BY ItemId, EmpresaId", new { id });
                // Rows that have a business unit go to UnidadesNegocio, where each is keyed by the
                // unit rather than the company.
                Llenar(c, model, "UnidadesNegocio", @"SELECT UnidadNegocioId AS Id, ItemId, CAST(Porcentaje AS integer) AS Porcentaje FROM PresupuestoGeneralPorcentaje
                    WHERE PresupuestoGeneralId = @id AND UnidadNegocioId IS NOT NULL ORDER BY ItemId, UnidadNegocioId", new { id });
                return new Transaction { State = TransactionState.Ok, Result = model };
            });

        /// <summary>
        /// Guarda los porcentajes de cada ítem por empresa y por unidad de negocio (reemplaza los anteriores).
        /// Lo repartido entre las empresas de un ítem no pasa del 100%.
        /// </summary>
        public Transaction Parametrizar(ParametrizarPresupuestoGeneralViewModel model) =>
            Ejecutar(c =>
            {
                // Null lists count as empty, so a call with both lists null still runs the delete
                // and clears every percentage of the budget.
                var empresas = model.Empresas ?? new List<ParametrizarPresupuestoGeneralViewModel.Empresa>();
                var unidades = model.UnidadesNegocio ?? new List<ParametrizarPresupuestoGeneralViewModel.UnidadNegocio>();
                // Only company rows are checked. An item with companies at 60 and 50 sums to 110,
                // and the whole call is refused before anything is deleted. Unit percentages have
                // no such cap.
                if (empresas.GroupBy(e => e.ItemId).Any(g => g.Sum(e => e.Porcentaje) > 100))
                    return new Transaction { Message = "La suma de los porcentajes de un ítem no puede superar el 100%." };
                using (var t = c.BeginTransaction())
                {
                    var pg = model.PresupuestoGeneralId;
                    // Delete-then-insert replaces the whole set, so a company or unit left out of
                    // the model loses its percentage.
                    c.Execute("DELETE FROM PresupuestoGeneralPorcentaje WHERE PresupuestoGeneralId = @pg", new { pg }, t);
                    // Zero percentages are not stored, so an absent row and a 0% row read the same
                    // in later queries.
                    foreach (var e in empresas.Where(e => e.Porcentaje > 0))
                        c.Execute(@"INSERT INTO PresupuestoGeneralPorcentaje (PresupuestoGeneralId, ItemId, EmpresaId, Porcentaje)
                            VALUES (@pg, @ItemId, @Id, @Porcentaje)", new { pg, e.ItemId, e.Id, e.Porcentaje }, t);
                    // The company comes from the unit's own row. An Id with no matching
                    // UnidadNegocio inserts nothing.
                    foreach (var u in unidades.Where(u => u.Porcentaje > 0))
                        c.Execute(@"INSERT INTO PresupuestoGeneralPorcentaje (PresupuestoGeneralId, ItemId, EmpresaId, UnidadNegocioId, Porcentaje)
                            SELECT @pg, @ItemId, EmpresaId, Id, @Porcentaje FROM UnidadNegocio WHERE Id = @Id", new { pg, u.ItemId, u.Id, u.Porcentaje }, t);
                    t.Commit();
                }
                return new Transaction { State = TransactionState.Ok, Message = "Presupuesto general parametrizado correctamente." };
            });

        public Transaction AdicionarItem(AdicionarItemPresupuestoGeneralViewModel model) =>
            Guardar("INSERT INTO PresupuestoGeneralDetalle (PresupuestoGeneralId, ItemId, ValorMes) VALUES (@PresupuestoGeneralId, @ItemId, @ValorMes)",
                new { model.PresupuestoGeneralId, model.ItemId, model.ValorMes }, "Ítem adicionado correctamente.", "El ítem ya está en el presupuesto general.");

        /// <summary>
        /// Quita el ítem del presupuesto con sus porcentajes y lo alimentado.
        /// </summary>
        public Transaction EliminarItem(long id, long itemId) =>
            Guardar("DELETE FROM PresupuestoGeneralDetalle WHERE PresupuestoGeneralId = @id AND ItemId = @itemId", new { id, itemId },
                "Ítem eliminado del presupuesto general.");

        public Transaction ActualizarValorItems(ActualizarItemGeneralViewModel model) =>
            Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // Each item updates its detail row by budget and item. An item not in the
                    // budget matches no row and is passed over without error.
                    foreach (var item in model.ItemsParametizar ?? new List<ActualizarItemGeneralViewModel.ItemParametizar>())
                        c.Execute("UPDATE PresupuestoGeneralDetalle SET ValorMes = @ValorMes WHERE PresupuestoGeneralId = @pg AND ItemId = @ItemId",
                            new { pg = model.PresupuestoGeneralId, item.ItemId, item.ValorMes }, t);
                    t.Commit();
                }
                return new Transaction { State = TransactionState.Ok, Message = "Valores de los ítems actualizados correctamente." };
            });

        /// <summary>
        /// Los ítems del presupuesto por grupo, con su valor mes, lo repartido entre empresas y los porcentajes por empresa y unidad de negocio.
        /// </summary>
        public Transaction ListarItems<TGrupo, TItem, TPorcentaje>(long id) =>
            Ejecutar(c => Agrupar<TGrupo, TItem>(c, id, item => item.Porcentajes = c.Query<TPorcentaje>(
                @"SELECT EmpresaId, COALESCE(UnidadNegocioId, 0) AS UnidadNegocioId, Porcentaje FROM PresupuestoGeneralPorcentaje
                WHERE PresupuestoGeneralId = @id AND ItemId = @itemId ORDER BY EmpresaId, UnidadNegocioId NULLS FIRST", new { id, itemId = (long)item.Id }).ToList()));

        /// <summary>
        /// Empresas activas con sus unidades de negocio activas.
        /// </summary>
        public Transaction ListarEmpresas<TEmpresa, TUnidad>() =>
            Ejecutar(c =>
            {
                // Only active companies (Estado true) are read, ordered by commercial name.
                var empresas = c.Query<TEmpresa>("SELECT Id, NombreComercial AS Nombre FROM Empresa WHERE Estado ORDER BY NombreComercial").ToList();
                // The loop variable is dynamic so UnidadesNegocio can be set on whatever TEmpresa
                // is, which needs Id and a settable UnidadesNegocio. One query runs per company.
                foreach (dynamic e in empresas)
                    e.UnidadesNegocio = c.Query<TUnidad>("SELECT Id, Nombre FROM UnidadNegocio WHERE EmpresaId = @id AND Estado ORDER BY Nombre",
                        new { id = (long)e.Id }).ToList();
                return new Transaction { State = TransactionState.Ok, Result = empresas };
            });

        /// <summary>
        /// False reads real values and the Metas variant passes true for goals. Both kinds live in
        /// the same table.
        /// </summary>
        public Transaction ListarAlimentacionItems<TGrupo, TItem, TMes>(long id) => ListarAlimentacion<TGrupo, TItem, TMes>(id, false);

        public Transaction ListarAlimentacionItemsMetas<TGrupo, TItem, TMes>(long id) => ListarAlimentacion<TGrupo, TItem, TMes>(id, true);

        /// <summary>
        /// Alimentar and AlimentarMetas differ only in the flag and the message.
        /// </summary>
        public Transaction Alimentar(ActualizarAlimentarPresupuestoGeneralViewModel model) =>
            GuardarAlimentacion(model, false, "Presupuesto general alimentado correctamente.");

        public Transaction AlimentarMetas(ActualizarAlimentarPresupuestoGeneralViewModel model) =>
            GuardarAlimentacion(model, true, "Metas del presupuesto general alimentadas correctamente.");

        /// <summary>
        /// Los ítems del presupuesto por grupo con lo alimentado mes a mes (valores reales o metas).
        /// </summary>
        private static Transaction ListarAlimentacion<TGrupo, TItem, TMes>(long id, bool meta) =>
            Ejecutar(c => Agrupar<TGrupo, TItem>(c, id, item => item.Meses = c.Query<TMes>(
                @"SELECT Mes, Valor FROM PresupuestoGeneralAlimentacion
                WHERE PresupuestoGeneralId = @id AND ItemId = @itemId AND Meta = @meta ORDER BY Mes", new { id, itemId = (long)item.Id, meta }).ToList()));

        /// <summary>
        /// Guarda (o reemplaza) el valor de cada ítem en cada mes.
        /// </summary>
        private static Transaction GuardarAlimentacion(ActualizarAlimentarPresupuestoGeneralViewModel model, bool meta, string mensaje) =>
            Ejecutar(c =>
            {
                // A null list becomes empty and is then refused with its own message.
                var items = model.ItemsAlimentacion ?? new List<ActualizarAlimentarPresupuestoGeneralViewModel.ItemAlimentacion>();
                if (!items.Any())
                    return new Transaction { Message = "No hay valores para alimentar." };
                // The month check runs over the whole batch before any write, so one month of 13
                // refuses every row, not just that one.
                if (items.Any(i => i.Mes < 1 || i.Mes > 12))
                    return new Transaction { Message = "El mes debe estar entre 1 y 12." };
                using (var t = c.BeginTransaction())
                {
                    // The upsert is keyed on budget, item, month and goal flag, so a month can be
                    // sent again. A second 500 for month 3 overwrites the first value instead of
                    // failing, and a real value never overwrites a goal.
                    foreach (var i in items)
                        c.Execute(@"INSERT INTO PresupuestoGeneralAlimentacion (PresupuestoGeneralId, ItemId, Mes, Meta, Valor) VALUES (@pg, @ItemId, @Mes, @meta, @Valor)
                            ON CONFLICT (PresupuestoGeneralId, ItemId, Mes, Meta) DO UPDATE SET Valor = EXCLUDED.Valor",
                            new { pg = model.PresupuestoGeneralId, i.ItemId, i.Mes, meta, i.Valor }, t);
                    t.Commit();
                }
                return new Transaction { State = TransactionState.Ok, Message = mensaje };
            });

        /// <summary>
        /// Grupos con los ítems del presupuesto (valor mes y porcentaje repartido entre empresas); completar llena lo de cada ítem.
        /// </summary>
        private static Transaction Agrupar<TGrupo, TItem>(IDbConnection c, long id, Action<dynamic> completar)
        {
            // Only groups that have at least one item in this budget appear, and DISTINCT lists
            // each group once.
            var grupos = c.Query<TGrupo>(@"SELECT DISTINCT g.Id, g.Nombre FROM PresupuestoGeneralDetalle d JOIN PresupuestoGeneralItem i ON i.Id = d.ItemId
                JOIN PresupuestoGeneralGrupo g ON g.Id = i.GrupoId WHERE d.PresupuestoGeneralId = @id ORDER BY g.Nombre", new { id }).ToList();
            // The loop variable is dynamic so Items can be set on TGrupo. grupo.Id is cast to long
            // so the parameter object gets a static type.
            foreach (dynamic grupo in grupos)
            {
                // PorcentajeAcumulado adds only company-level rows (no business unit), so an item
                // with companies at 40 and 35 shows 75. An item without percentages shows 0
                // through COALESCE.
                var items = c.Query<TItem>(@"SELECT i.Id, i.Nombre, d.ValorMes,
                    CAST(COALESCE((SELECT SUM(p.Porcentaje) FROM PresupuestoGeneralPorcentaje p WHERE p.PresupuestoGeneralId = d.PresupuestoGeneralId
                        AND p.ItemId = d.ItemId AND p.UnidadNegocioId IS NULL), 0) AS integer) AS PorcentajeAcumulado
                    FROM PresupuestoGeneralDetalle d JOIN PresupuestoGeneralItem i ON i.Id = d.ItemId
                    WHERE d.PresupuestoGeneralId = @id AND i.GrupoId = @grupoId ORDER BY i.Nombre", new { id, grupoId = (long)grupo.Id }).ToList();
                // The callback runs on each item before the list is attached, so the caller's data
                // is in place when the groups are returned.
                foreach (var item in items)
                    completar(item);
                grupo.Items = items;
            }
            return new Transaction { State = TransactionState.Ok, Result = grupos };
        }

        /// <summary>
        /// Llena la lista del modelo (List de su clase anidada) con las filas de la consulta.
        /// </summary>
        private static void Llenar(IDbConnection c, object model, string propiedad, string sql, object parametros)
        {
            // The named property must exist on the runtime type of model and be a generic list
            // type with a parameterless constructor, such as List<X>.
            var prop = model.GetType().GetProperty(propiedad);
            var lista = (IList)Activator.CreateInstance(prop.PropertyType);
            // Dapper's Type overload maps each row to the list's element type X.
            foreach (var fila in c.Query(prop.PropertyType.GetGenericArguments()[0], sql, parametros))
                lista.Add(fila);
            prop.SetValue(model, lista);
        }
    }
}
