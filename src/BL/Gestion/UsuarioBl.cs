using Dapper;
using PPE.Utils;
using System.Linq;

namespace BL.Gestion
{
    public class UsuarioBl : BaseBl
    {
        public UsuarioBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Comprueba usuario y contraseña y arma el modelo de sesión con los permisos de su rol.
        /// </summary>
        public Transaction IniciarSesion(string usuario, string password) =>
            Ejecutar(c =>
            {
                var sesion = c.QueryFirstOrDefault<SesionModel>(@"SELECT u.Id, u.UserName, p.PrimerNombre, p.PrimerApellido, u.UnidadNegocioId
                    FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId JOIN Rol r ON r.Id = u.RolId
                    WHERE lower(u.UserName) = lower(@usuario) AND u.PasswordHash = crypt(@password, u.PasswordHash) AND u.Estado AND r.Estado",
                    new { usuario, password });
                if (sesion == null)
                    return new Transaction { Message = "Usuario o contraseña incorrectos, o usuario inactivo." };
                sesion.Permisos = c.Query<string>(@"SELECT pe.Codigo FROM Usuario u JOIN RolPermiso rp ON rp.RolId = u.RolId
                    JOIN Permiso pe ON pe.Id = rp.PermisoId WHERE u.Id = @Id", new { sesion.Id }).ToList();
                return new Transaction { State = TransactionState.Ok, Result = sesion };
            });

        /// <summary>
        /// Empresas activas asignadas (y activas) al usuario.
        /// </summary>
        public Transaction ListarOpcionesEmpresasPermitidas<T>(long usuarioId) =>
            ConsultarLista<T>(@"SELECT CAST(e.Id AS text) AS Value, e.NombreComercial AS Text FROM UsuarioEmpresa ue JOIN Empresa e ON e.Id = ue.EmpresaId
                WHERE ue.UsuarioId = @usuarioId AND ue.Estado AND e.Estado ORDER BY e.NombreComercial", new { usuarioId });
    }
}
