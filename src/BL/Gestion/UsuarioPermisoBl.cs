/*
 * Grants extra permissions to individual users on top of their role. It provides a paged list per
 * user showing each permission's code, an option list of every permission with no state filter,
 * and inserts and state updates through Guardar.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Permisos propios de un usuario, que se suman a los de su rol en el siguiente inicio de sesión.
    /// </summary>
    public class UsuarioPermisoBl : BaseBl
    {
        public UsuarioPermisoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The column Nombre carries the permission's Codigo.
        /// </summary>
        public Transaction Listar<T>(long id, RequestDT request) =>
            Paginar<T>(request, @"SELECT up.Id, pe.Codigo AS Nombre, CASE WHEN up.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
                FROM UsuarioPermiso up JOIN Permiso pe ON pe.Id = up.PermisoId WHERE up.UsuarioId = @id", new { id });

        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Codigo AS Text FROM Permiso ORDER BY Codigo");

        public Transaction Crear(CrearUsuarioPermisoViewModel model) =>
            Guardar("INSERT INTO UsuarioPermiso (UsuarioId, PermisoId) VALUES (@UsuarioId, @PermisoId)", model,
                "Permiso asignado correctamente.", "El usuario ya tiene ese permiso.");

        /// <summary>
        /// Only Estado changes, and IniciarSesion adds only the rows whose Estado is true.
        /// </summary>
        public Transaction Editar(EditarUsuarioPermisoViewModel model) =>
            Guardar("UPDATE UsuarioPermiso SET Estado = @Estado WHERE Id = @Id", model, "Estado del permiso actualizado correctamente.");
    }
}
