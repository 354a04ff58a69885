using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>
    /// Directores de los usuarios.
    /// </summary>
    public class UsuarioDirectorBl : BaseBl
    {
        public UsuarioDirectorBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Directores activos del usuario de la sesión.</summary>
        public Transaction ListarOpcionesPorUsuario<T>() =>
            ConsultarLista<T>(@"SELECT CAST(u.Id AS text) AS Value, p.PrimerNombre || ' ' || p.PrimerApellido AS Text
                FROM UsuarioDirector ud JOIN Usuario u ON u.Id = ud.UsuarioDirectorId JOIN Persona p ON p.Id = u.PersonaId
                WHERE ud.UsuarioId = @usuario AND ud.Estado AND u.Estado ORDER BY 2", new { usuario = _sesion?.Id ?? Sesion.GetId() ?? 0 });
    }
}
