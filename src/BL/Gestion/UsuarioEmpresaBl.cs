/*
 * Assigns companies to users and sets each user's default company, which IniciarSesion reads into
 * the session. It also owns ColumnasUsuario, the user and person columns shared by the assignment
 * lists of the other Bl classes. EditarPorDefecto joins the table to itself as d to find the owner
 * of row @Id. Take rows 10, 11 and 12 of one user: Id 11 with Defecto true rewrites all three so
 * that only 11 is true, while Defecto false updates row 11 alone, setting it to false.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Linq;

namespace BL.Gestion
{
    /// <summary>
    /// Empresas de los usuarios.
    /// </summary>
    public class UsuarioEmpresaBl : BaseBl
    {
        public UsuarioEmpresaBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Empresas activas del usuario de la sesión.</summary>
        public Transaction ListarOpcionesPorUsuario<T>() =>
            ConsultarLista<T>(@"SELECT CAST(e.Id AS text) AS Value, e.NombreComercial AS Text FROM UsuarioEmpresa ue JOIN Empresa e ON e.Id = ue.EmpresaId
                WHERE ue.UsuarioId = @usuario AND ue.Estado AND e.Estado ORDER BY 2", new { usuario = _sesion?.Id ?? Sesion.GetId() ?? 0 });

        /// <summary>Usuarios activos de la empresa.</summary>
        public Transaction ListarOpcionesUsuariosPorEmpresa<T>(long empresaId) =>
            ConsultarLista<T>(@"SELECT CAST(u.Id AS text) AS Value, p.PrimerNombre || ' ' || p.PrimerApellido AS Text
                FROM UsuarioEmpresa ue JOIN Usuario u ON u.Id = ue.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                WHERE ue.EmpresaId = @empresaId AND ue.Estado AND u.Estado ORDER BY 2", new { empresaId });

        /// <summary>Columnas del usuario (u) y su persona (p) en las listas de asignaciones.</summary>
        internal const string ColumnasUsuario = "u.UserName, p.PrimerNombre, p.SegundoNombre, p.PrimerApellido, p.SegundoApellido, p.Documento";

        /// <summary>
        /// The inner joins drop assignments whose user, person or company row is missing, and
        /// Defecto and Estado are shown as text.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT ue.Id, " + ColumnasUsuario + @", e.NombreComercial AS Empresa, e.Nit,
                CASE WHEN ue.Defecto THEN 'Sí' ELSE 'No' END AS Defecto, CASE WHEN ue.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
                FROM UsuarioEmpresa ue JOIN Usuario u ON u.Id = ue.UsuarioId JOIN Persona p ON p.Id = u.PersonaId JOIN Empresa e ON e.Id = ue.EmpresaId");

        /// <summary>Empresas activas que el usuario id aún no tiene.</summary>
        public Transaction ListarEmpresasNoAsignadas<T>(long id, RequestDT request) =>
            Paginar<T>(request, @"SELECT e.Id, e.NombreComercial AS Empresa, e.Nit FROM Empresa e
                WHERE e.Estado AND NOT EXISTS (SELECT 1 FROM UsuarioEmpresa ue WHERE ue.UsuarioId = @id AND ue.EmpresaId = e.Id)", new { id });

        public Transaction Crear(CrearUsuarioEmpresaViewModel model) =>
            Ejecutar(c =>
            {
                using (var tx = c.BeginTransaction())
                {
                    // Empresas must not be null. Each company id becomes one insert in the same
                    // transaction; if any insert throws, Commit is never reached and disposing tx
                    // undoes the others.
                    c.Execute("INSERT INTO UsuarioEmpresa (UsuarioId, EmpresaId) VALUES (@UsuarioId, @e)", model.Empresas.Select(e => new { model.UsuarioId, e }), tx);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Empresas asignadas correctamente." };
                }
            }, "Alguna de las empresas ya está asignada al usuario.");

        /// <summary>
        /// Only Estado changes here; the default flag is left for EditarPorDefecto.
        /// </summary>
        public Transaction Editar(EditarUsuarioEmpresaViewModel model) =>
            Guardar("UPDATE UsuarioEmpresa SET Estado = @Estado WHERE Id = @Id", model, "Estado de la empresa del usuario actualizado correctamente.");

        /// <summary>Marca (o desmarca) la empresa por defecto del usuario; solo una lo es.</summary>
        public Transaction EditarPorDefecto(EditarUsuarioEmpresaDefectoViewModel model) =>
            Guardar(@"UPDATE UsuarioEmpresa ue SET Defecto = (ue.Id = @Id AND @Defecto) FROM UsuarioEmpresa d
                WHERE d.Id = @Id AND ue.UsuarioId = d.UsuarioId AND (ue.Id = @Id OR @Defecto)", model, "Empresa por defecto actualizada correctamente.");
    }
}
