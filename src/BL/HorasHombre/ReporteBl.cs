using PPE.Utils;

namespace BL.HorasHombre
{
    /// <summary>
    /// Datos del menú de reportes de horas hombre.
    /// </summary>
    public class ReporteBl : BaseBl
    {
        public ReporteBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>El logo de la empresa por defecto del usuario (o de la primera que tenga).</summary>
        public Transaction Logo<T>(long usuarioId) =>
            ConsultarUno<T>(@"SELECT @usuarioId AS UsuarioId, COALESCE((SELECT e.LogoPath FROM UsuarioEmpresa ue JOIN Empresa e ON e.Id = ue.EmpresaId
                WHERE ue.UsuarioId = @usuarioId AND ue.Estado ORDER BY ue.Defecto DESC, e.Id LIMIT 1), '') AS Logo", new { usuarioId });
    }
}
