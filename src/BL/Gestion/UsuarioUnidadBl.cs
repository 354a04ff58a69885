/*
 * Assigns business units to users, scoped by company. For picking, it lists the user's active
 * companies and then the units of one company the user does not yet have. Crear inserts the chosen
 * units in one transaction. EditarPorDefecto matches every unit row of the user regardless of
 * company, so it keeps a single default unit per user, the one IniciarSesion reads.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Linq;

namespace BL.Gestion
{
    /// <summary>
    /// Unidades de negocio de los usuarios.
    /// </summary>
    public class UsuarioUnidadBl : BaseBl
    {
        public UsuarioUnidadBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The company shown comes from the unit's own EmpresaId, not from the user's company
        /// assignments.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT uu.Id, " + UsuarioEmpresaBl.ColumnasUsuario + @", e.NombreComercial AS Empresa, un.Nombre AS Unidad,
                CASE WHEN uu.Defecto THEN 'Sí' ELSE 'No' END AS Defecto, CASE WHEN uu.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
                FROM UsuarioUnidad uu JOIN Usuario u ON u.Id = uu.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                JOIN UnidadNegocio un ON un.Id = uu.UnidadNegocioId JOIN Empresa e ON e.Id = un.EmpresaId");

        /// <summary>Empresas activas asignadas al usuario id.</summary>
        public Transaction ListarEmpresas<T>(long id, RequestDT request) =>
            Paginar<T>(request, @"SELECT e.Id, e.NombreComercial AS Empresa, e.Nit FROM UsuarioEmpresa ue JOIN Empresa e ON e.Id = ue.EmpresaId
                WHERE ue.UsuarioId = @id AND ue.Estado AND e.Estado", new { id });

        /// <summary>Unidades activas de la empresa id2 que el usuario id aún no tiene.</summary>
        public Transaction ListarUnidadesNoAsignadas<T>(long id, long id2, RequestDT request) =>
            Paginar<T>(request, @"SELECT un.Id, un.Nombre AS Unidad FROM UnidadNegocio un WHERE un.EmpresaId = @id2 AND un.Estado
                AND NOT EXISTS (SELECT 1 FROM UsuarioUnidad uu WHERE uu.UsuarioId = @id AND uu.UnidadNegocioId = un.Id)", new { id, id2 });

        public Transaction Crear(CrearUsuarioUnidadViewModel model) =>
            Ejecutar(c =>
            {
                using (var tx = c.BeginTransaction())
                {
                    // Unidades must not be null. EmpresaId travels in each parameter object, so
                    // every insert checks against the same company.
                    var unidades = model.Unidades.Select(u => new { model.UsuarioId, model.EmpresaId, u });
                    // A unit is copied in only when it belongs to @EmpresaId. Fewer affected rows
                    // than Unidades.Count means some unit is from another company; returning
                    // before Commit then lets the disposal of tx roll back the rows already
                    // inserted. For example, Unidades [2, 6] with 6 in another company gives 1 <
                    // 2.
                    if (c.Execute("INSERT INTO UsuarioUnidad (UsuarioId, UnidadNegocioId) SELECT @UsuarioId, Id FROM UnidadNegocio WHERE Id = @u AND EmpresaId = @EmpresaId", unidades, tx) < model.Unidades.Count)
                        return new Transaction { Message = "Alguna de las unidades no es de la empresa." };
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Unidades de negocio asignadas correctamente." };
                }
            }, "Alguna de las unidades ya está asignada al usuario.");

        /// <summary>
        /// Only Estado changes here; Defecto is rewritten only by EditarPorDefecto.
        /// </summary>
        public Transaction Editar(EditarUsuarioUnidadViewModel model) =>
            Guardar("UPDATE UsuarioUnidad SET Estado = @Estado WHERE Id = @Id", model, "Estado de la unidad del usuario actualizado correctamente.");

        /// <summary>Marca (o desmarca) la unidad por defecto del usuario; solo una lo es.</summary>
        public Transaction EditarPorDefecto(EditarUsuarioEmpresaDefectoViewModel model) =>
            Guardar(@"UPDATE UsuarioUnidad uu SET Defecto = (uu.Id = @Id AND @Defecto) FROM UsuarioUnidad d
                WHERE d.Id = @Id AND uu.UsuarioId = d.UsuarioId AND (uu.Id = @Id OR @Defecto)", model, "Unidad por defecto actualizada correctamente.");
    }
}
