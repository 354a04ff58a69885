/*
 * Manages the areas of a business unit. The paginated list and the option list are both scoped to
 * one UnidadNegocioId, while lookup and edits go by the area's own Id.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    public class AreaBl : BaseBl
    {
        /// <summary>
        /// Returned by Guardar when the database reports a unique violation (SQLSTATE 23505) on
        /// create or edit.
        /// </summary>
        private const string Duplicado = "Ya existe un área con ese nombre en la unidad de negocio.";

        public AreaBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Estado becomes the text 'Activo' or 'Inactivo' before Paginar runs, so the search box
        /// also matches those words.
        /// </summary>
        public Transaction Listar<T>(long unidadNegocioId, RequestDT request) =>
            Paginar<T>(request, "SELECT Id, Nombre, CASE WHEN Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado, UnidadNegocioId FROM Area WHERE UnidadNegocioId = @unidadNegocioId", new { unidadNegocioId });

        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>("SELECT Id, UnidadNegocioId, Nombre, Estado FROM Area WHERE Id = @id", new { id });

        public Transaction Crear(CrearAreaViewModel model) =>
            Guardar("INSERT INTO Area (UnidadNegocioId, Nombre) VALUES (@UnidadNegocioId, @Nombre)", model, "Área creada correctamente.", Duplicado);

        /// <summary>
        /// The UPDATE leaves UnidadNegocioId unchanged, so an area stays in the business unit it
        /// was created in.
        /// </summary>
        public Transaction Editar(EditarAreaViewModel model) =>
            Guardar("UPDATE Area SET Nombre = @Nombre, Estado = @Estado WHERE Id = @Id", model, "Área editada correctamente.", Duplicado);

        /// <summary>
        /// Only active areas are offered, sorted by name, with Id cast to text for the Value/Text
        /// pair.
        /// </summary>
        public Transaction ListarOpciones<T>(long unidadNegocioId) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM Area WHERE Estado AND UnidadNegocioId = @unidadNegocioId ORDER BY Nombre", new { unidadNegocioId });
    }
}
