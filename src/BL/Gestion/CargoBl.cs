/*
 * Manages job positions (Cargo), each tied to a role through RolId. It offers a paginated list
 * with the role name, lookup by id, create, edit and active options.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    public class CargoBl : BaseBl
    {
        /// <summary>
        /// Returned on a unique violation in Crear or Editar.
        /// </summary>
        private const string Duplicado = "Ya existe un cargo con ese nombre.";

        public CargoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Inner join with Rol, so a cargo whose RolId has no Rol row does not appear in the list.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT c.Id, c.Nombre, c.Descripcion, r.Nombre AS Rol, CASE WHEN c.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado " +
                "FROM Cargo c JOIN Rol r ON r.Id = c.RolId");

        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>("SELECT Id, Nombre, Descripcion, RolId, Estado FROM Cargo WHERE Id = @id", new { id });

        public Transaction Crear(CrearCargoViewModel model) =>
            Guardar("INSERT INTO Cargo (Nombre, Descripcion, RolId) VALUES (@Nombre, @Descripcion, @RolId)", model, "Cargo creado correctamente.", Duplicado);

        public Transaction Editar(EditarCargoViewModel model) =>
            Guardar("UPDATE Cargo SET Nombre = @Nombre, Descripcion = @Descripcion, RolId = @RolId, Estado = @Estado WHERE Id = @Id", model,
                "Cargo editado correctamente.", Duplicado);

        /// <summary>
        /// Only active cargos are returned, ordered by name, as Value/Text pairs with Id cast to
        /// text.
        /// </summary>
        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM Cargo WHERE Estado ORDER BY Nombre");
    }
}
