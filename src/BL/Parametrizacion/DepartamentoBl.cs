/*
 * CRUD and option lists for departments, each belonging to a country. Create and edit pass
 * Duplicado to Guardar. The paged list returns Estado as the raw column, not as text.
 */
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;

namespace BL.Parametrizacion
{
    public class DepartamentoBl : BaseBl
    {
        private const string Duplicado = "Ya existe un departamento con ese nombre en el país.";

        /// <summary>
        /// The Duplicado text is passed to Guardar by both Crear and Editar.
        /// </summary>
        public DepartamentoBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT d.Id, d.Nombre, p.Nombre AS Pais, d.Estado FROM Departamento d JOIN Pais p ON p.Id = d.PaisId");

        /// <summary>
        /// Returns PaisId so the edit form has the parent country.
        /// </summary>
        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>("SELECT Id, Nombre, PaisId, Estado FROM Departamento WHERE Id = @id", new { id });

        /// <summary>
        /// Estado is not set by this insert.
        /// </summary>
        public Transaction Crear(CrearDepartamentoViewModel model) =>
            Guardar("INSERT INTO Departamento (Nombre, PaisId) VALUES (@Nombre, @PaisId)",
                new { model.Nombre, model.PaisId }, "Departamento creado correctamente.", Duplicado);

        public Transaction Editar(EditarDepartamentoViewModel model) =>
            Guardar("UPDATE Departamento SET Nombre = @Nombre, PaisId = @PaisId, Estado = @Estado WHERE Id = @Id",
                new { model.Id, model.Nombre, model.PaisId, model.Estado }, "Departamento editado correctamente.", Duplicado);

        /// <summary>Departamentos activos de todos los países (p. ej. el lugar de una reunión).</summary>
        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM Departamento WHERE Estado ORDER BY Nombre");

        /// <summary>
        /// Lists only active departments of that country, with the id as text and sorted by name.
        /// </summary>
        public Transaction ListarOpcionesPorPais<T>(long paisId) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM Departamento WHERE Estado AND PaisId = @paisId ORDER BY Nombre", new { paisId });
    }
}
