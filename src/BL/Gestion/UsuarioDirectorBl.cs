/*
 * Links users to their directors in UsuarioDirector. The paged list joins Usuario and Persona
 * twice, once for the user and once for the director. Inserts and state changes go through
 * Guardar, and an option list returns the session user's active directors.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Directores de los usuarios.
    /// </summary>
    public class UsuarioDirectorBl : BaseBl
    {
        public UsuarioDirectorBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The aliases u and p belong to the user, and d and pd to the director. The director's
        /// columns carry a Director suffix so both sets fit in one row.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, @"SELECT ud.Id, u.UserName, p.PrimerNombre, p.SegundoNombre, p.PrimerApellido, p.SegundoApellido, p.Documento,
                d.UserName AS UserNameDirector, pd.PrimerNombre AS PrimerNombreDirector, pd.SegundoNombre AS SegundoNombreDirector,
                pd.PrimerApellido AS PrimerApellidoDirector, pd.SegundoApellido AS SegundoApellidoDirector, pd.Documento AS DocumentoDirector,
                CASE WHEN ud.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
                FROM UsuarioDirector ud JOIN Usuario u ON u.Id = ud.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                JOIN Usuario d ON d.Id = ud.UsuarioDirectorId JOIN Persona pd ON pd.Id = d.PersonaId");

        /// <summary>
        /// The last text is handed to Guardar next to the success text for the case of a repeated
        /// user-director pair.
        /// </summary>
        public Transaction Crear(CrearUsuarioDirectorViewModel model) =>
            Guardar("INSERT INTO UsuarioDirector (UsuarioId, UsuarioDirectorId) VALUES (@UsuarioId, @UsuarioDirectorId)", model,
                "Director asignado correctamente.", "El usuario ya tiene asignado ese director.");

        /// <summary>
        /// Only Estado changes, and an inactive link drops out of the session user's director
        /// options.
        /// </summary>
        public Transaction Editar(EditarUsuarioDirectorViewModel model) =>
            Guardar("UPDATE UsuarioDirector SET Estado = @Estado WHERE Id = @Id", model, "Estado del director actualizado correctamente.");

        /// <summary>Directores activos del usuario de la sesión.</summary>
        public Transaction ListarOpcionesPorUsuario<T>() =>
            ConsultarLista<T>(@"SELECT CAST(u.Id AS text) AS Value, p.PrimerNombre || ' ' || p.PrimerApellido AS Text
                FROM UsuarioDirector ud JOIN Usuario u ON u.Id = ud.UsuarioDirectorId JOIN Persona p ON p.Id = u.PersonaId
                WHERE ud.UsuarioId = @usuario AND ud.Estado AND u.Estado ORDER BY 2", new { usuario = _sesion?.Id ?? Sesion.GetId() ?? 0 });
    }
}
