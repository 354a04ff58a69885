/*
 * Maintains the catalogue the general budget draws on: groups, each with a name and a type, and
 * items that each belong to one group. Each operation is a single statement passed to the shared
 * helpers, with a duplicate-name message for creates and edits and a refusal message for deletes.
 * Tipo is written only by CrearGrupo; EditarGrupo changes the name alone, and ConsultarGrupo does
 * not read Tipo.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Grupos (con su tipo) e ítems con los que se arma el presupuesto general.
    /// </summary>
    public class PresupuestoGeneralTarifarioBL : BaseBl
    {
        private const string GrupoDuplicado = "Ya existe un grupo con ese nombre.";
        private const string ItemDuplicado = "Ya existe un ítem con ese nombre en el grupo.";

        public PresupuestoGeneralTarifarioBL(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarGrupos<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT Id, Nombre, Tipo FROM PresupuestoGeneralGrupo");

        public Transaction CrearGrupo<T>(CrearGrupoPresupuestoGeneralViewModel model) =>
            Guardar("INSERT INTO PresupuestoGeneralGrupo (Nombre, Tipo) VALUES (@Nombre, @Tipo)", new { model.Nombre, model.Tipo },
                "Grupo creado correctamente.", GrupoDuplicado);

        public Transaction ConsultarGrupo<T>(long id) =>
            ConsultarUno<T>("SELECT Id, Nombre FROM PresupuestoGeneralGrupo WHERE Id = @id", new { id });

        public Transaction EditarGrupo(EditarGrupoPresupuestoGeneralViewModel model) =>
            Guardar("UPDATE PresupuestoGeneralGrupo SET Nombre = @Nombre WHERE Id = @Id", new { model.Id, model.Nombre },
                "Grupo editado correctamente.", GrupoDuplicado);

        /// <summary>
        /// RETURNING Id hands back the removed id. The last text covers the refusal when items
        /// still belong to the group.
        /// </summary>
        public Transaction EliminarGrupo(long id) =>
            Borrar<long?>("DELETE FROM PresupuestoGeneralGrupo WHERE Id = @id RETURNING Id", new { id }, "Grupo eliminado correctamente.",
                "No se puede eliminar el grupo porque tiene ítems.");

        public Transaction ListarOpcionesGrupos<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM PresupuestoGeneralGrupo ORDER BY Nombre");

        /// <summary>
        /// Tipo is read from the item's group, so an item's type follows the group it sits in.
        /// Moving the item with EditarItem changes that type.
        /// </summary>
        public Transaction ListarItems<T>(RequestDT request) =>
            Paginar<T>(request, @"SELECT i.Id, g.Nombre AS Grupo, i.Nombre, g.Tipo
                FROM PresupuestoGeneralItem i JOIN PresupuestoGeneralGrupo g ON g.Id = i.GrupoId");

        public Transaction CrearItem(CrearItemPresupuestoGeneralViewModel model) =>
            Guardar("INSERT INTO PresupuestoGeneralItem (GrupoId, Nombre) VALUES (@GrupoId, @Nombre)", new { model.GrupoId, model.Nombre },
                "Ítem creado correctamente.", ItemDuplicado);

        public Transaction ConsultarItem<T>(long id) =>
            ConsultarUno<T>("SELECT Id, Nombre, GrupoId FROM PresupuestoGeneralItem WHERE Id = @id", new { id });

        public Transaction EditarItem(EditarItemPresupuestoGeneralViewModel model) =>
            Guardar("UPDATE PresupuestoGeneralItem SET GrupoId = @GrupoId, Nombre = @Nombre WHERE Id = @Id", new { model.Id, model.GrupoId, model.Nombre },
                "Ítem editado correctamente.", ItemDuplicado);

        /// <summary>
        /// The last text covers the refusal when the item is still used in a general budget.
        /// </summary>
        public Transaction EliminarItem(long id) =>
            Borrar<long?>("DELETE FROM PresupuestoGeneralItem WHERE Id = @id RETURNING Id", new { id }, "Ítem eliminado correctamente.",
                "No se puede eliminar el ítem porque está en un presupuesto general.");
    }
}
