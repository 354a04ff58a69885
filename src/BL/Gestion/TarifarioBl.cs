/*
 * Manages a company's rate book as groups, subgroups within groups and items within subgroups,
 * each item tied to a tax. It also reads the rates suppliers have per item and quantity range.
 * Subgroup and item creation use INSERT ... SELECT, so a row is written only when its parent
 * belongs to the given company. Deletes go through Borrar with a message for a parent that still
 * has children. CargarTarifa serves both the general and the client-specific rate lookups,
 * choosing by whether a client Id is given.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Tarifario de una empresa: grupos, subgrupos e ítems (con su impuesto) y las tarifas de los proveedores por rango de cantidad.
    /// </summary>
    public class TarifarioBl : BaseBl
    {
        private const string GrupoDuplicado = "Ya existe un grupo con ese nombre en el tarifario.";
        private const string SubGrupoDuplicado = "Ya existe un subgrupo con ese nombre en el grupo.";
        private const string ItemDuplicado = "Ya existe un ítem con ese nombre en el subgrupo.";

        /// <summary>
        /// Aliases match the edit form names, and ParPaisId comes from the group's company. All
        /// joins are inner, so an item whose subgroup, group or company row is missing is not
        /// found.
        /// </summary>
        private const string ItemPorId = @"SELECT i.Id, g.EmpresaId AS GesEmpresaId, e.PaisId AS ParPaisId, g.Id AS GrupoId, s.Id AS SubGrupoId,
            i.Nombre AS Item, i.Tarifa, i.ImpuestoId AS Impuesto, i.Valor, i.Volumen, i.DescuentosAdicionales
            FROM TarifarioItem i JOIN TarifarioSubGrupo s ON s.Id = i.SubGrupoId JOIN TarifarioGrupo g ON g.Id = s.GrupoId
            JOIN Empresa e ON e.Id = g.EmpresaId WHERE i.Id = @id";

        public TarifarioBl(SesionModel sesion = null) : base(sesion) { }

        #region Grupo

        public Transaction ConsultarGrupoTarifario<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, "SELECT Id, Nombre FROM TarifarioGrupo WHERE EmpresaId = @empresaId", new { empresaId });

        /// <summary>
        /// The company comes from the argument, not the model.
        /// </summary>
        public Transaction CrearGrupoTarifario<T>(long empresaId, CrearTarifarioGrupoViewModel model) =>
            Guardar("INSERT INTO TarifarioGrupo (EmpresaId, Nombre) VALUES (@empresaId, @Nombre)",
                new { empresaId, model.Nombre }, "Grupo creado correctamente.", GrupoDuplicado);

        public Transaction ConsultarTarifarioGrupoPorId<T>(long id) =>
            ConsultarUno<T>("SELECT Id, EmpresaId, Nombre FROM TarifarioGrupo WHERE Id = @id", new { id });

        public Transaction EditarTarifarioGrupo<TSubGrupo, TItem>(EditarTarifarioGrupoViewModel model) =>
            Guardar("UPDATE TarifarioGrupo SET Nombre = @Nombre WHERE Id = @Id", new { model.Id, model.Nombre }, "Grupo editado correctamente.", GrupoDuplicado);

        /// <summary>
        /// RETURNING Id yields the deleted row's Id, and nothing when no row matched; the last
        /// message is the one for a group that still has subgroups.
        /// </summary>
        public Transaction EliminarTarifarioGrupoPorId<T>(long id) =>
            Borrar<T>("DELETE FROM TarifarioGrupo WHERE Id = @id RETURNING Id", new { id }, "Grupo eliminado correctamente.",
                "No se puede eliminar el grupo porque tiene subgrupos.");

        /// <summary>
        /// COALESCE turns a NULL term into an empty pattern, so '%%' matches every group name.
        /// ILIKE ignores case, so 'tra' matches 'Transporte'.
        /// </summary>
        public Transaction ConsultarListaGrupoTarifarioPorEmpresa<T>(long empresaId, string term) =>
            ConsultarLista<T>(@"SELECT Id, Nombre AS Label, Nombre AS Value FROM TarifarioGrupo
                WHERE EmpresaId = @empresaId AND Nombre ILIKE '%' || COALESCE(@term, '') || '%' ORDER BY Nombre", new { empresaId, term });

        /// <summary>
        /// A NULL empresaId makes EmpresaId = NULL false for every row, so the list comes back
        /// empty.
        /// </summary>
        public Transaction ConsultarListaGrupoTarifario<T>(long? empresaId) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM TarifarioGrupo WHERE EmpresaId = @empresaId ORDER BY Nombre", new { empresaId });

        #endregion

        #region SubGrupo

        /// <summary>
        /// Subgroups reach the company through their group.
        /// </summary>
        public Transaction ConsultarSubGrupoTarifario<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, @"SELECT s.Id, g.Nombre AS NombreGrupo, s.Nombre AS SubNombre
                FROM TarifarioSubGrupo s JOIN TarifarioGrupo g ON g.Id = s.GrupoId WHERE g.EmpresaId = @empresaId", new { empresaId });

        /// <summary>
        /// Crea el subgrupo en un grupo de la empresa (NombreGrupo lleva el Id del grupo elegido).
        /// </summary>
        public Transaction CrearSubGrupoTarifario<T>(long empresaId, CrearTarifarioSubGrupoViewModel model) =>
            Guardar(@"INSERT INTO TarifarioSubGrupo (GrupoId, Nombre)
                SELECT Id, @SubNombre FROM TarifarioGrupo WHERE Id = @NombreGrupo AND EmpresaId = @empresaId",
                new { empresaId, model.NombreGrupo, model.SubNombre }, "Subgrupo creado correctamente.", SubGrupoDuplicado);

        /// <summary>
        /// GrupoId is returned as NombreGrupo, the field the form uses for the chosen group.
        /// </summary>
        public Transaction ConsultarTarifarioSubGrupoPorId<T>(long id) =>
            ConsultarUno<T>(@"SELECT s.Id, g.EmpresaId, s.GrupoId AS NombreGrupo, s.Nombre AS SubNombre
                FROM TarifarioSubGrupo s JOIN TarifarioGrupo g ON g.Id = s.GrupoId WHERE s.Id = @id", new { id });

        /// <summary>
        /// NombreGrupo holds a group Id, so an edit can move the subgroup to another group.
        /// </summary>
        public Transaction EditarTarifarioSubGrupo<TItem>(EditarTarifarioSubGrupoViewModel model) =>
            Guardar("UPDATE TarifarioSubGrupo SET GrupoId = @NombreGrupo, Nombre = @SubNombre WHERE Id = @Id",
                new { model.Id, model.NombreGrupo, model.SubNombre }, "Subgrupo editado correctamente.", SubGrupoDuplicado);

        /// <summary>
        /// The last message is for a subgroup that still has items.
        /// </summary>
        public Transaction EliminarTarifarioSubGrupoPorId<T>(long? id) =>
            Borrar<T>("DELETE FROM TarifarioSubGrupo WHERE Id = @id RETURNING Id", new { id }, "Subgrupo eliminado correctamente.",
                "No se puede eliminar el subgrupo porque tiene ítems.");

        /// <summary>
        /// Options for one group's subgroups, with Id as text values ordered by name.
        /// </summary>
        public Transaction ConsultarSubgruposPorGrupos<T>(long grupoId) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM TarifarioSubGrupo WHERE GrupoId = @grupoId ORDER BY Nombre", new { grupoId });

        #endregion

        #region Item

        /// <summary>
        /// Impuesto is an inner join, so an item whose tax row is missing drops out; Tarifa is
        /// returned as Tarifas for the list.
        /// </summary>
        public Transaction ConsultarItemTarifario<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, @"SELECT i.Id, g.Nombre AS NombreGrupo, s.Nombre AS SubNombre, i.Nombre AS Item, i.Tarifa AS Tarifas,
                im.Nombre AS Impuesto, i.Valor, i.Volumen, i.DescuentosAdicionales
                FROM TarifarioItem i JOIN TarifarioSubGrupo s ON s.Id = i.SubGrupoId JOIN TarifarioGrupo g ON g.Id = s.GrupoId
                JOIN Impuesto im ON im.Id = i.ImpuestoId WHERE g.EmpresaId = @empresaId", new { empresaId });

        /// <summary>
        /// Crea el ítem en un subgrupo de la empresa (SubNombre lleva el Id del subgrupo e Impuesto el del impuesto).
        /// </summary>
        public Transaction CrearItemTarifario(CrearTarifarioItemViewModel model) =>
            Guardar(@"INSERT INTO TarifarioItem (SubGrupoId, Nombre, Tarifa, ImpuestoId, Valor, Volumen, DescuentosAdicionales)
                SELECT s.Id, @Item, @Tarifas, @Impuesto, @Valor, @Volumen, @DescuentosAdicionales
                FROM TarifarioSubGrupo s JOIN TarifarioGrupo g ON g.Id = s.GrupoId WHERE s.Id = @SubNombre AND g.EmpresaId = @GesEmpresaId",
                new { model.GesEmpresaId, model.SubNombre, model.Item, model.Tarifas, model.Impuesto, model.Valor, model.Volumen, model.DescuentosAdicionales },
                "Ítem creado correctamente.", ItemDuplicado);

        /// <summary>
        /// Reads one item with the ItemPorId query.
        /// </summary>
        public Transaction ConsultarTarifarioItemPorId<T>(long id) => ConsultarUno<T>(ItemPorId, new { id });

        /// <summary>
        /// Unlike create, the subgroup comes in SubGrupoId and no company condition applies.
        /// </summary>
        public Transaction EditarTarifarioItem(EditarTarifarioItemViewModel model) =>
            Guardar(@"UPDATE TarifarioItem SET SubGrupoId = @SubGrupoId, Nombre = @Item, Tarifa = @Tarifa, ImpuestoId = @Impuesto, Valor = @Valor,
                Volumen = @Volumen, DescuentosAdicionales = @DescuentosAdicionales WHERE Id = @Id",
                new { model.Id, model.SubGrupoId, model.Item, model.Tarifa, model.Impuesto, model.Valor, model.Volumen, model.DescuentosAdicionales },
                "Ítem editado correctamente.", ItemDuplicado);

        /// <summary>
        /// The last message is for an item that still has supplier rates.
        /// </summary>
        public Transaction EliminarTarifarioItemPorId<T>(long? id) =>
            Borrar<T>("DELETE FROM TarifarioItem WHERE Id = @id RETURNING Id", new { id }, "Ítem eliminado correctamente.",
                "No se puede eliminar el ítem porque tiene tarifas de proveedores.");

        /// <summary>
        /// Ítems de un grupo cuyo nombre contiene el texto (autocompletar).
        /// </summary>
        public Transaction ConsultarListaItemsTarifarioPorGrupo<T>(long grupoId, string term, long? clienteId) =>
            ConsultarLista<T>(@"SELECT i.Id, i.Nombre AS Label, i.Nombre AS Value FROM TarifarioItem i JOIN TarifarioSubGrupo s ON s.Id = i.SubGrupoId
                WHERE s.GrupoId = @grupoId AND i.Nombre ILIKE '%' || COALESCE(@term, '') || '%' ORDER BY i.Nombre", new { grupoId, term });

        #endregion

        #region Proveedores

        /// <summary>
        /// Proveedores activos que tienen tarifas para el ítem.
        /// </summary>
        public Transaction ConsultarListaProveedoresPorTarifario<T>(long tarifarioItemId) =>
            ConsultarLista<T>(@"SELECT DISTINCT CAST(p.Id AS text) AS Value, p.NombreComercial AS Text FROM TarifarioItemProveedor t
                JOIN Proveedor p ON p.Id = t.ProveedorId WHERE t.TarifarioItemId = @tarifarioItemId AND p.Estado ORDER BY 2", new { tarifarioItemId });

        /// <summary>
        /// Tarifa del proveedor para el ítem en el rango que contiene la cantidad.
        /// </summary>
        public Transaction CargarTarifaPorId<T>(long proveedorId, long tarifarioId, long cantidad) =>
            CargarTarifa<T>(proveedorId, tarifarioId, cantidad, null);

        /// <summary>
        /// Tarifa externa: la que el proveedor tiene pactada para el cliente, en el rango que contiene la cantidad.
        /// </summary>
        public Transaction CargarTarifaExternaPorId<T>(long proveedorId, long tarifarioId, long cantidad, long clienteId) =>
            CargarTarifa<T>(proveedorId, tarifarioId, cantidad, clienteId);

        /// <summary>
        /// Shared by both public rate lookups; a null clienteId selects general rates.
        /// </summary>
        private static Transaction CargarTarifa<T>(long proveedorId, long tarifarioId, long cantidad, long? clienteId)
        {
            // IS NOT DISTINCT FROM makes a NULL clienteId match rows whose ClienteId is NULL, and
            // a value match only that client. BETWEEN includes both ends, and ORDER BY Minimo
            // LIMIT 1 picks the lower range when ranges overlap: with ranges 1–10 and 10–50, a
            // quantity of 10 gets 1–10.
            var t = ConsultarUno<T>(@"SELECT Minimo, Maximo, Valor, Volumen FROM TarifarioItemProveedor
                WHERE ProveedorId = @proveedorId AND TarifarioItemId = @tarifarioId AND ClienteId IS NOT DISTINCT FROM @clienteId
                AND @cantidad BETWEEN Minimo AND Maximo ORDER BY Minimo LIMIT 1", new { proveedorId, tarifarioId, cantidad, clienteId });
            // When ConsultarUno reports the generic not-found text, it is replaced with one about
            // the quantity; other errors pass through as they are.
            if (t.State == TransactionState.Error && t.Message == "El registro no existe.")
                t.Message = "El proveedor no tiene tarifa para esa cantidad.";
            return t;
        }

        #endregion
    }
}
