/*
 * CRUD and option lists for cities, each under a department that belongs to a country. Create and
 * edit go through Guardar with the Duplicado text as their last argument. The list shows the
 * country and department names, with Estado rendered as 'Activo' or 'Inactivo'.
 */
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;

namespace BL.Parametrizacion
{
    public class CiudadBl : BaseBl
    {
        private const string Duplicado = "Ya existe una ciudad con ese nombre en el departamento.";

        public CiudadBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, @"SELECT c.Id, c.Nombre, p.Nombre AS Pais, d.Nombre AS Departamento,
                CASE WHEN c.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
                FROM Ciudad c JOIN Departamento d ON d.Id = c.DepartamentoId JOIN Pais p ON p.Id = d.PaisId");

        /// <summary>
        /// PaisId comes from the city's department, since Ciudad stores only DepartamentoId.
        /// </summary>
        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>("SELECT c.Id, c.Nombre, c.DepartamentoId, d.PaisId, c.Estado FROM Ciudad c JOIN Departamento d ON d.Id = c.DepartamentoId WHERE c.Id = @id", new { id });

        /// <summary>
        /// Estado is not set by this insert.
        /// </summary>
        public Transaction Crear(CrearCiudadViewModel model) =>
            Guardar("INSERT INTO Ciudad (Nombre, DepartamentoId) VALUES (@Nombre, @DepartamentoId)",
                new { model.Nombre, model.DepartamentoId }, "Ciudad creada correctamente.", Duplicado);

        /// <summary>
        /// Estado is written here, so this edit can also deactivate the city.
        /// </summary>
        public Transaction Editar(EditarCiudadViewModel model) =>
            Guardar("UPDATE Ciudad SET Nombre = @Nombre, DepartamentoId = @DepartamentoId, Estado = @Estado WHERE Id = @Id",
                new { model.Id, model.Nombre, model.DepartamentoId, model.Estado }, "Ciudad editada correctamente.", Duplicado);

        /// <summary>
        /// Lists only active cities of the department, sorted by name, with the id as text.
        /// </summary>
        public Transaction ListarOpcionesPorDepartamento<T>(long departamentoId) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM Ciudad WHERE Estado AND DepartamentoId = @departamentoId ORDER BY Nombre", new { departamentoId });
    }
}
