using PPE.Utils;

namespace BL.Trafico
{
    /// <summary>
    /// Usuarios que asisten por defecto a las reuniones (informes de entrevista) de una empresa.
    /// </summary>
    public class UsuarioInfomeReunionBl : BaseBl
    {
        public UsuarioInfomeReunionBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarUsuariosPorEmpresa<T>(long empresaId) =>
            ConsultarLista<T>(@"SELECT u.Id AS UsuarioId, p.PrimerNombre || ' ' || p.PrimerApellido AS Nombre FROM UsuarioInformeReunion ur
                JOIN Usuario u ON u.Id = ur.UsuarioId JOIN Persona p ON p.Id = u.PersonaId WHERE ur.EmpresaId = @empresaId AND ur.Estado AND u.Estado ORDER BY 2", new { empresaId });
    }
}
