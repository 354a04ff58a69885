using PPE.Utils;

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
    }
}
