using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>
    /// Clientes (y productos) de los usuarios.
    /// </summary>
    public class UsuarioClienteBl : BaseBl
    {
        public UsuarioClienteBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Clientes activos de la empresa asignados al usuario de la sesión.</summary>
        public Transaction ListarOpcionesPorEmpresa<T>(long empresaId) =>
            ConsultarLista<T>(@"SELECT DISTINCT CAST(c.Id AS text) AS Value, c.NombreComercial AS Text
                FROM UsuarioCliente uc JOIN Cliente c ON c.Id = uc.ClienteId JOIN EmpresaCliente ec ON ec.ClienteId = c.Id AND ec.EmpresaId = @empresaId
                WHERE uc.UsuarioId = @usuario AND uc.Estado AND c.Estado AND ec.Estado ORDER BY 2", new { empresaId, usuario = _sesion?.Id ?? Sesion.GetId() ?? 0 });
    }
}
