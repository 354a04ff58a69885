/*
 * Assigns users to a user within one traffic department. Crear inserts one row per chosen user
 * inside a single database transaction, while Editar only flips the row's Estado.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Linq;

namespace BL.Gestion
{
    /// <summary>
    /// Usuarios asignados a cada usuario en uno de sus departamentos de tráfico.
    /// </summary>
    public class UsuarioAsignadoBl : BaseBl
    {
        public UsuarioAsignadoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// ColumnasUsuario expects the aliases u and p, so the owner user and its person must keep
        /// those names; the assigned user uses a and pa instead.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT ua.Id, " + UsuarioEmpresaBl.ColumnasUsuario + @", d.Nombre AS DepartamentoTrafico,
                a.UserName AS UserNameAsignado, pa.PrimerNombre AS PrimerNombreAsignado, pa.SegundoNombre AS SegundoNombreAsignado,
                pa.PrimerApellido AS PrimerApellidoAsignado, pa.SegundoApellido AS SegundoApellidoAsignado, pa.Documento AS DocumentoAsignado,
                CASE WHEN ua.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
                FROM UsuarioAsignado ua JOIN Usuario u ON u.Id = ua.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                JOIN DepartamentoTrafico d ON d.Id = ua.DepartamentoTraficoId
                JOIN Usuario a ON a.Id = ua.UsuarioAsignadoId JOIN Persona pa ON pa.Id = a.PersonaId");

        public Transaction Crear(CrearUsuarioAsignadoViewModel model) =>
            Ejecutar(c =>
            {
                // An empty or missing selection returns a Transaction without an Ok state and
                // writes no rows.
                if (model.AsignadosId == null || model.AsignadosId.Length == 0)
                    return new Transaction { Message = "Debes escoger al menos un usuario para asignar." };
                using (var tx = c.BeginTransaction())
                {
                    // Dapper runs the insert once per parameter object, so AsignadosId [5, 9]
                    // gives two rows sharing UsuarioId and DepartamentoTraficoId. If any insert
                    // throws, Commit is skipped and disposing tx rolls back the rows already
                    // written.
                    c.Execute("INSERT INTO UsuarioAsignado (UsuarioId, DepartamentoTraficoId, UsuarioAsignadoId) VALUES (@UsuarioId, @DepartamentoTraficoId, @a)",
                        model.AsignadosId.Select(a => new { model.UsuarioId, model.DepartamentoTraficoId, a }), tx);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Usuarios asignados correctamente." };
                }
            }, "Alguno de los usuarios ya está asignado al usuario en ese departamento.");

        /// <summary>
        /// Only Estado is updated; the user, department and assigned user stay as they were
        /// created.
        /// </summary>
        public Transaction Editar(EditarUsuarioAsignadoViewModel model) =>
            Guardar("UPDATE UsuarioAsignado SET Estado = @Estado WHERE Id = @Id", model, "Estado del usuario asignado actualizado correctamente.");

        /// <summary>Departamentos de tráfico activos del usuario (los suyos, los que dirige y en los que tiene asignados).</summary>
        public Transaction ListarOpcionesDepartamentosTraficoPorUsuario<T>(long usuarioId) =>
            ConsultarLista<T>(@"SELECT CAST(d.Id AS text) AS Value, d.Nombre AS Text FROM DepartamentoTrafico d WHERE d.Estado AND d.Id IN (
                SELECT DepartamentoTraficoId FROM UsuarioDepartamento WHERE UsuarioId = @usuarioId AND Estado
                UNION SELECT DepartamentoTraficoId FROM UsuarioResponsable WHERE UsuarioId = @usuarioId AND Estado
                UNION SELECT DepartamentoTraficoId FROM UsuarioAsignado WHERE UsuarioId = @usuarioId AND Estado) ORDER BY d.Nombre", new { usuarioId });
    }
}
