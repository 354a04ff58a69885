/*
 * Lists, reads, creates and edits supplier rate groups and offers the active ones as options;
 * create and edit pass the duplicate-name message to Guardar.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models.ProveedorGrupoTarifario;

namespace BL.Gestion
{
    /// <summary>
    /// Grupos tarifarios de los proveedores.
    /// </summary>
    public class ProveedorGrupoTarifarioBl : BaseBl
    {
        private const string Duplicado = "Ya existe un grupo tarifario con ese nombre.";

        public ProveedorGrupoTarifarioBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Estado comes as text here, 'Activo' or 'Inactivo', while ConsultarPorId returns the
        /// boolean for the form.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT Id, Nombre, CASE WHEN Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado FROM ProveedorGrupoTarifario");

        public Transaction ConsultarPorId<T>(long id) =>
            ConsultarUno<T>("SELECT Id, Nombre, Estado FROM ProveedorGrupoTarifario WHERE Id = @id", new { id });

        public Transaction Crear(RegistroProveedorGrupoTarifarioViewModel model) =>
            Guardar("INSERT INTO ProveedorGrupoTarifario (Nombre, Estado) VALUES (@Nombre, @Estado)", model, "Grupo tarifario creado correctamente.", Duplicado);

        public Transaction Editar(RegistroProveedorGrupoTarifarioViewModel model) =>
            Guardar("UPDATE ProveedorGrupoTarifario SET Nombre = @Nombre, Estado = @Estado WHERE Id = @Id", model, "Grupo tarifario editado correctamente.", Duplicado);

        /// <summary>
        /// Only active groups, with the Id cast to text for option values, ordered by name.
        /// </summary>
        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM ProveedorGrupoTarifario WHERE Estado ORDER BY Nombre");
    }
}
