/*
 * Handles user accounts using PostgreSQL's pgcrypto functions crypt and gen_salt. IniciarSesion
 * checks credentials and builds the SesionModel with the default company, the default unit and the
 * permission codes. Crear hashes the password as it inserts. The remaining queries list users,
 * several of them starting from the Activos base query and appending conditions. NombrePersona is
 * a SQL fragment reused across these selects and needs the Persona alias p.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Linq;

namespace BL.Gestion
{
    public class UsuarioBl : BaseBl
    {
        /// <summary>Nombre completo de la persona p.</summary>
        internal const string NombrePersona = "concat_ws(' ', p.PrimerNombre, p.SegundoNombre, p.PrimerApellido, p.SegundoApellido)";
        /// <summary>
        /// Editar passes this to Guardar and Crear passes it to Ejecutar, each alongside its own
        /// result messages.
        /// </summary>
        private const string Duplicado = "Ya existe un usuario con ese nombre de usuario.";
        /// <summary>
        /// The query ends inside its WHERE clause so that callers can append " AND ..." conditions.
        /// Any change must keep the aliases u and p and leave that WHERE open.
        /// </summary>
        private const string Activos = "SELECT u.Id, u.UserName, " + NombrePersona + " AS Nombre, p.Documento FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId WHERE u.Estado";

        public UsuarioBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Comprueba usuario y contraseña y arma el modelo de sesión: empresa y unidad por defecto,
        /// permisos del rol más los propios del usuario.
        /// </summary>
        public Transaction IniciarSesion(string usuario, string password) =>
            Ejecutar(c =>
            {
                // lower() on both sides makes the user name match case-insensitively. crypt, given
                // the stored hash as its salt, re-hashes the typed password, so equality means the
                // password is correct. The user and the role must both be active. Each scalar
                // subquery yields NULL when no active default row exists, and PostgreSQL raises an
                // error if it finds more than one.
                var sesion = c.QueryFirstOrDefault<SesionModel>(@"SELECT u.Id, u.UserName, p.PrimerNombre, p.SegundoNombre, p.PrimerApellido, p.SegundoApellido,
                    (SELECT ue.EmpresaId FROM UsuarioEmpresa ue WHERE ue.UsuarioId = u.Id AND ue.Defecto AND ue.Estado) AS EmpresaId,
                    (SELECT uu.UnidadNegocioId FROM UsuarioUnidad uu WHERE uu.UsuarioId = u.Id AND uu.Defecto AND uu.Estado) AS UnidadNegocioId, u.HorasHombre
                    FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId JOIN Rol r ON r.Id = u.RolId
                    WHERE lower(u.UserName) = lower(@usuario) AND u.PasswordHash = crypt(@password, u.PasswordHash) AND u.Estado AND r.Estado",
                    new { usuario, password });
                // A missing row covers a wrong name, a wrong password, an inactive user and an
                // inactive role alike. The returned Transaction has no Ok state.
                if (sesion == null)
                    return new Transaction { Message = "Usuario o contraseña incorrectos, o usuario inactivo." };
                // Takes the UNION of the role's permission codes and the user's own active ones,
                // so a code present in both sources appears once.
                sesion.Permisos = c.Query<string>(@"SELECT pe.Codigo FROM Usuario u JOIN RolPermiso rp ON rp.RolId = u.RolId
                    JOIN Permiso pe ON pe.Id = rp.PermisoId WHERE u.Id = @Id
                    UNION SELECT pe.Codigo FROM UsuarioPermiso up JOIN Permiso pe ON pe.Id = up.PermisoId WHERE up.UsuarioId = @Id AND up.Estado",
                    new { sesion.Id }).ToList();
                return new Transaction { State = TransactionState.Ok, Result = sesion };
            });

        /// <summary>
        /// Booleans come back as 'Sí'/'No' and 'Activo'/'Inactivo' text. The inner joins hide users
        /// whose person or role row is missing.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT u.Id, u.UserName, " + NombrePersona + @" AS Persona, p.Documento, r.Nombre AS Rol,
                CASE WHEN u.EsDirector THEN 'Sí' ELSE 'No' END AS EsDirector, CASE WHEN u.HorasHombre THEN 'Sí' ELSE 'No' END AS HorasHombre,
                CASE WHEN u.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
                FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId JOIN Rol r ON r.Id = u.RolId");

        /// <summary>Personas activas que aún no tienen usuario.</summary>
        public Transaction ListarOpcionesPersonasNoUsuarios<T>() =>
            ConsultarLista<T>("SELECT CAST(p.Id AS text) AS Value, " + NombrePersona + @" || coalesce(' - ' || p.Documento, '') AS Text
                FROM Persona p WHERE p.Estado AND NOT EXISTS (SELECT 1 FROM Usuario u WHERE u.PersonaId = p.Id) ORDER BY 2");

        /// <summary>Usuarios activos como opciones.</summary>
        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(u.Id AS text) AS Value, " + NombrePersona + @" || ' (' || u.UserName || ')' AS Text
                FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId WHERE u.Estado ORDER BY 2");

        /// <summary>
        /// The INSERT ... SELECT ... WHERE NOT EXISTS writes nothing when the person already has a
        /// user; Execute then returns 0, which selects the "already has a user" message. Otherwise
        /// the password is stored as a bcrypt hash salted by gen_salt('bf').
        /// </summary>
        public Transaction Crear(CrearUsuarioViewModel model) =>
            Ejecutar(c => c.Execute(@"INSERT INTO Usuario (UserName, PasswordHash, PersonaId, RolId, EsDirector, HorasHombre)
                SELECT @UserName, crypt(@Password, gen_salt('bf')), @PersonaId, @RolId, @EsDirector, @HorasHombre
                WHERE NOT EXISTS (SELECT 1 FROM Usuario WHERE PersonaId = @PersonaId)", model) == 0
                ? new Transaction { Message = "La persona ya tiene un usuario." }
                : new Transaction { State = TransactionState.Ok, Message = "Usuario creado correctamente." }, Duplicado);

        /// <summary>
        /// Persona here is the full name built by NombrePersona, not the person id.
        /// </summary>
        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>("SELECT u.Id, " + NombrePersona + @" AS Persona, u.UserName, u.RolId, u.EsDirector, u.Estado, u.HorasHombre
                FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId WHERE u.Id = @id", new { id });

        /// <summary>
        /// PasswordHash and PersonaId are never touched. Editing changes only the login name, the
        /// role, the two flags and the state.
        /// </summary>
        public Transaction Editar(EditarUsuarioViewModel model) =>
            Guardar("UPDATE Usuario SET UserName = @UserName, RolId = @RolId, EsDirector = @EsDirector, Estado = @Estado, HorasHombre = @HorasHombre WHERE Id = @Id",
                model, "Usuario editado correctamente.", Duplicado);

        public Transaction ListarActivos<T>(RequestDT request) => Paginar<T>(request, Activos);

        /// <summary>Usuarios activos que no son directores.</summary>
        public Transaction ListarNoDirectores<T>(RequestDT request) => Paginar<T>(request, Activos + " AND NOT u.EsDirector");

        /// <summary>Directores activos que aún no son directores del usuario id.</summary>
        public Transaction ListarNoAsignadosComoDirector<T>(long id, RequestDT request) =>
            Paginar<T>(request, Activos + @" AND u.EsDirector AND u.Id <> @id
                AND NOT EXISTS (SELECT 1 FROM UsuarioDirector ud WHERE ud.UsuarioId = @id AND ud.UsuarioDirectorId = u.Id)", new { id });

        /// <summary>Usuarios activos que aún no están asignados al usuario usuarioId en el departamento de tráfico id.</summary>
        public Transaction ListarNoAsignados<T>(long id, long usuarioId, RequestDT request) =>
            Paginar<T>(request, Activos + @" AND u.Id <> @usuarioId AND NOT EXISTS (SELECT 1 FROM UsuarioAsignado ua
                WHERE ua.UsuarioId = @usuarioId AND ua.DepartamentoTraficoId = @id AND ua.UsuarioAsignadoId = u.Id)", new { id, usuarioId });

        /// <summary>
        /// Empresas activas asignadas (y activas) al usuario.
        /// </summary>
        public Transaction ListarOpcionesEmpresasPermitidas<T>(long usuarioId) =>
            ConsultarLista<T>(@"SELECT CAST(e.Id AS text) AS Value, e.NombreComercial AS Text FROM UsuarioEmpresa ue JOIN Empresa e ON e.Id = ue.EmpresaId
                WHERE ue.UsuarioId = @usuarioId AND ue.Estado AND e.Estado ORDER BY e.NombreComercial", new { usuarioId });

        /// <summary>Correo de la persona del usuario (para notificarle).</summary>
        public Transaction ConsultarCorreo(long usuarioId) =>
            ConsultarUno<string>("SELECT p.Correo FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId WHERE u.Id = @usuarioId AND p.Correo IS NOT NULL", new { usuarioId });
    }
}
