using PPE.Utils;

namespace BL.Parametrizacion
{
    public class PermisoBl : BaseBl
    {
        public PermisoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Árbol de permisos de un módulo.
        /// </summary>
        public Transaction Listar<T>(long moduloId) =>
            ConsultarLista<T>("SELECT Id, Nombre AS Text FROM Permiso WHERE ModuloId = @moduloId ORDER BY Codigo", new { moduloId });

        /// <summary>
        /// Árbol de permisos de un módulo, marcados los que tiene el rol.
        /// </summary>
        public Transaction ListarPoRol<T>(long moduloId, long rolId) =>
            ConsultarLista<T>(@"SELECT p.Id, p.Nombre AS Text, EXISTS (SELECT 1 FROM RolPermiso rp WHERE rp.PermisoId = p.Id AND rp.RolId = @rolId) AS Checked
                FROM Permiso p WHERE p.ModuloId = @moduloId ORDER BY p.Codigo", new { moduloId, rolId });
    }
}
