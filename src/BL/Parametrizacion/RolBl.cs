/*
 * Roles and their permissions. Create and edit run inside one database transaction, so the role
 * row and its RolPermiso rows are saved together or not at all. If anything fails before Commit,
 * disposing the transaction rolls it back.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BL.Parametrizacion
{
    public class RolBl : BaseBl
    {
        private const string Duplicado = "Ya existe un rol con ese nombre.";

        public RolBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT Id, Nombre, Estado FROM Rol");

        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>("SELECT Id, Nombre, Estado FROM Rol WHERE Id = @id", new { id });

        public Transaction Crear(CrearRolViewModel model) =>
            Ejecutar(c =>
            {
                using (var tx = c.BeginTransaction())
                {
                    // RETURNING Id gives the new key, which the permission rows need.
                    var id = c.ExecuteScalar<long>("INSERT INTO Rol (Nombre) VALUES (@Nombre) RETURNING Id", new { model.Nombre }, tx);
                    AsignarPermisos(c, tx, id, model.ListaPermisosParametrizacion, model.ListaPermisosGestion, model.ListaPermisosTrafico,
                        model.ListaPermisosHorasHombre, model.ListaPermisosProduccion, model.ListaPermisosReportes);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Rol creado correctamente.", Result = id };
                }
            }, Duplicado);

        public Transaction Editar(EditarRolViewModel model) =>
            Ejecutar(c =>
            {
                using (var tx = c.BeginTransaction())
                {
                    // Zero updated rows means no role with that Id. The method returns without
                    // committing, so nothing changes.
                    if (c.Execute("UPDATE Rol SET Nombre = @Nombre, Estado = @Estado WHERE Id = @Id", new { model.Id, model.Nombre, model.Estado }, tx) == 0)
                        return new Transaction { Message = "El registro no existe." };
                    // Deletes every existing permission first, so the six lists fully replace the
                    // role's permission set.
                    c.Execute("DELETE FROM RolPermiso WHERE RolId = @Id", new { model.Id }, tx);
                    AsignarPermisos(c, tx, model.Id, model.ListaPermisosParametrizacion, model.ListaPermisosGestion, model.ListaPermisosTrafico,
                        model.ListaPermisosHorasHombre, model.ListaPermisosProduccion, model.ListaPermisosReportes);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Rol editado correctamente." };
                }
            }, Duplicado);

        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM Rol WHERE Estado ORDER BY Nombre");

        /// <summary>
        /// Changes only Estado. No duplicate message is passed.
        /// </summary>
        public Transaction CambiarEstado(CambiarEstadoRolViewModel model) =>
            Guardar("UPDATE Rol SET Estado = @Estado WHERE Id = @Id", new { model.Id, model.Estado }, "Estado del rol actualizado correctamente.");

        private static void AsignarPermisos(IDbConnection c, IDbTransaction tx, long rolId, params List<long>[] listas)
        {
            // Null lists are skipped, and Distinct keeps a permission that appears in several
            // lists only once: [1,2] and [2,3] give 1, 2, 3.
            var permisos = listas.Where(l => l != null).SelectMany(l => l).Distinct().Select(p => new { rolId, p });
            // Dapper runs the insert once for each element. An empty set inserts nothing, and an
            // edit then leaves the role with no permissions.
            c.Execute("INSERT INTO RolPermiso (RolId, PermisoId) VALUES (@rolId, @p)", permisos, tx);
        }
    }
}
