/*
 * Backs the administration of traffic task types, each belonging to one traffic department. It
 * offers a paged listing, a lookup by id, and inserts and updates through Guardar. It also builds
 * a dropdown list of the active types of a single department.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Areas.Gestion.Models.TipoTareaTrafico;

namespace BL.Gestion
{
    public class TipoTareaTraficoBl : BaseBl
    {
        private const string Duplicado = "Ya existe un tipo de tarea con ese nombre en el departamento de tráfico.";

        public TipoTareaTraficoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The inner join drops any type whose department row is missing. The CASE turns the
        /// boolean Estado into the text shown in the grid.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT t.Id, t.Nombre, d.Nombre AS DepartamentoTrafico, CASE WHEN t.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado " +
                "FROM TipoTareaTrafico t JOIN DepartamentoTrafico d ON d.Id = t.DepartamentoTraficoId");

        public Transaction ConsultarPorId<T>(long id) =>
            ConsultarUno<T>("SELECT Id, Nombre, DepartamentoTraficoId, Estado FROM TipoTareaTrafico WHERE Id = @id", new { id });

        public Transaction Crear(RegistroTipoTareaTraficoViewModel model) =>
            Guardar("INSERT INTO TipoTareaTrafico (Nombre, DepartamentoTraficoId) VALUES (@Nombre, @DepartamentoTraficoId)", model, "Tipo de tarea creado correctamente.", Duplicado);

        public Transaction Editar(RegistroTipoTareaTraficoViewModel model) =>
            Guardar("UPDATE TipoTareaTrafico SET Nombre = @Nombre, DepartamentoTraficoId = @DepartamentoTraficoId, Estado = @Estado WHERE Id = @Id", model,
                "Tipo de tarea editado correctamente.", Duplicado);

        /// <summary>
        /// Value comes back cast to text, paired with Nombre as Text, which is the option shape
        /// used throughout these classes. Only active types of the given department appear, sorted
        /// by name.
        /// </summary>
        public Transaction ListarOpcionesPorDepartamentoTrafico<T>(long departamentoTraficoId) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM TipoTareaTrafico WHERE Estado AND DepartamentoTraficoId = @departamentoTraficoId ORDER BY Nombre", new { departamentoTraficoId });
    }
}
