/*
 * Manages traffic departments. Listar, Consultar, Crear and Editar work on the table itself, and
 * the shared Activos query lists active departments narrowed by how a given user relates to them.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    public class DepartamentoTraficoBl : BaseBl
    {
        private const string Duplicado = "Ya existe un departamento de tráfico con ese nombre.";
        /// <summary>
        /// Ends in WHERE d.Estado so callers can add " AND …" conditions. The "no department"
        /// filter excludes a department if any UsuarioDepartamento row exists for it, active or
        /// not, while ListarActivosPorUsuarioId counts only active links.
        /// </summary>
        private const string Activos = "SELECT d.Id, d.Nombre, d.Estado FROM DepartamentoTrafico d WHERE d.Estado";

        public DepartamentoTraficoBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT Id, Nombre, CASE WHEN Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado FROM DepartamentoTrafico");

        /// <summary>
        /// id is compared as text with CAST(Id AS text), so "12" matches Id 12 and "abc" simply
        /// returns no row.
        /// </summary>
        public Transaction Consultar<T>(string id) =>
            ConsultarUno<T>("SELECT Id, Nombre, Estado FROM DepartamentoTrafico WHERE CAST(Id AS text) = @id", new { id });

        /// <summary>
        /// Only Nombre is inserted; Estado is left to the column's default.
        /// </summary>
        public Transaction Crear(CrearDepartamentoTraficoViewModel model) =>
            Guardar("INSERT INTO DepartamentoTrafico (Nombre) VALUES (@Nombre)", model, "Departamento de tráfico creado correctamente.", Duplicado);

        public Transaction Editar(EditarDepartamentoTraficoViewModel model) =>
            Guardar("UPDATE DepartamentoTrafico SET Nombre = @Nombre, Estado = @Estado WHERE Id = @Id", model, "Departamento de tráfico editado correctamente.", Duplicado);

        /// <summary>
        /// Value is cast to text, and only active departments are included.
        /// </summary>
        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM DepartamentoTrafico WHERE Estado ORDER BY Nombre");

        public Transaction ListarActivos<T>(RequestDT request) => Paginar<T>(request, Activos);

        /// <summary>Departamentos activos de los que el usuario aún no es responsable.</summary>
        public Transaction ListarActivosFiltradoPorUsuarioNoResponsable<T>(long usuarioId, RequestDT request) =>
            Paginar<T>(request, Activos + " AND NOT EXISTS (SELECT 1 FROM UsuarioResponsable r WHERE r.DepartamentoTraficoId = d.Id AND r.UsuarioId = @usuarioId)", new { usuarioId });

        /// <summary>Departamentos activos a los que el usuario aún no pertenece.</summary>
        public Transaction ListarActivosFiltradoPorUsuarioNoDepartamento<T>(long usuarioId, RequestDT request) =>
            Paginar<T>(request, Activos + " AND NOT EXISTS (SELECT 1 FROM UsuarioDepartamento u WHERE u.DepartamentoTraficoId = d.Id AND u.UsuarioId = @usuarioId)", new { usuarioId });

        /// <summary>Departamentos activos del usuario.</summary>
        public Transaction ListarActivosPorUsuarioId<T>(long usuarioId, RequestDT request) =>
            Paginar<T>(request, Activos + " AND EXISTS (SELECT 1 FROM UsuarioDepartamento u WHERE u.DepartamentoTraficoId = d.Id AND u.UsuarioId = @usuarioId AND u.Estado)", new { usuarioId });
    }
}
