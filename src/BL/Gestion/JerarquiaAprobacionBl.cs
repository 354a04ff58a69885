using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BL.Gestion
{
    /// <summary>
    /// Jerarquías de aprobación: una por empresa, cliente y centro de costo escogidos, con sus grupos de usuarios en orden.
    /// </summary>
    public class JerarquiaAprobacionBl : BaseBl
    {
        /// <summary>
        /// Returned by Crear and Editar when GruposValidos rejects the group list.
        /// </summary>
        private const string SinGrupos = "Debe agregar al menos un grupo, cada uno con nombre y usuarios.";

        public JerarquiaAprobacionBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The LEFT JOINs keep rows whose company, client or cost center is NULL, and a NULL
        /// rentability is shown as 0.
        /// </summary>
        public Transaction Listar<T>(RequestDT request, long jerarquiaAprobacionTipoId) =>
            Paginar<T>(request, @"SELECT j.Id, COALESCE(e.NombreComercial, 'Todas') AS Empresa, COALESCE(cc.Nombre, 'Todos') AS CentroCostos,
                COALESCE(c.NombreComercial, 'Todos') AS Cliente, COALESCE(j.PorcentajeRentabilidad, 0) AS Rentabilidad,
                CASE WHEN j.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
                FROM JerarquiaAprobacion j LEFT JOIN Empresa e ON e.Id = j.EmpresaId LEFT JOIN Cliente c ON c.Id = j.ClienteId
                LEFT JOIN EmpresaCentroCosto cc ON cc.Id = j.CentroCostoId WHERE j.JerarquiaAprobacionTipoId = @jerarquiaAprobacionTipoId",
                new { jerarquiaAprobacionTipoId });

        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>(@"SELECT j.Id, j.JerarquiaAprobacionTipoId, COALESCE(e.NombreComercial, 'Todas') AS Empresa, COALESCE(c.NombreComercial, 'Todos') AS Cliente,
                COALESCE(cc.Nombre, 'Todos') AS CentroCosto, j.PorcentajeRentabilidad
                FROM JerarquiaAprobacion j LEFT JOIN Empresa e ON e.Id = j.EmpresaId LEFT JOIN Cliente c ON c.Id = j.ClienteId
                LEFT JOIN EmpresaCentroCosto cc ON cc.Id = j.CentroCostoId WHERE j.Id = @id", new { id });

        /// <summary>Crea una jerarquía por cada combinación de empresa, cliente y centro de costo (sin escoger cliente o centro: todos), con los mismos grupos.</summary>
        public Transaction Crear(CrearJerarquiaAprobacionViewModel model) =>
            Ejecutar(c =>
            {
                // A company is required, so hierarchies created here always carry an EmpresaId,
                // unlike client and cost center.
                if (model.Empresas == null || model.Empresas.Count == 0)
                    return new Transaction { Message = "Debe escoger al menos una empresa." };
                if (!GruposValidos(model.Grupos))
                    return new Transaction { Message = SinGrupos };
                var empresas = model.Empresas;
                // Opciones turns an empty choice into a single NULL so the loops below still run
                // once: 2 companies, 3 clients and no cost center give 2 × 3 × 1 = 6 hierarchies,
                // each with its own copy of the groups.
                var clientes = Opciones(model.Clientes);
                var centros = Opciones(model.CentrosCosto);
                // All combinations share one transaction, so a failure on any insert commits none
                // of them; Ejecutar also gets a text saying a hierarchy of this type already
                // exists for some combination.
                using (var tx = c.BeginTransaction())
                {
                    foreach (var empresa in empresas)
                        foreach (var cliente in clientes)
                            foreach (var centro in centros)
                            {
                                var id = c.ExecuteScalar<long>(@"INSERT INTO JerarquiaAprobacion (JerarquiaAprobacionTipoId, EmpresaId, ClienteId, CentroCostoId, PorcentajeRentabilidad)
                                    VALUES (@JerarquiaAprobacionTipoId, @empresa, @cliente, @centro, @PorcentajeRentabilidad) RETURNING Id",
                                    new { model.JerarquiaAprobacionTipoId, empresa, cliente, centro, model.PorcentajeRentabilidad }, tx);
                                GuardarGrupos(c, tx, id, model.Grupos);
                            }
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Jerarquía de aprobación creada correctamente." };
                }
            }, "Ya existe una jerarquía de aprobación de ese tipo para alguna de las combinaciones.");

        public Transaction Editar(EditarJerarquiaAprobacionViewModel model) =>
            Ejecutar(c =>
            {
                // Validation runs before the transaction opens, so a rejected list writes nothing.
                if (!GruposValidos(model.Grupos))
                    return new Transaction { Message = SinGrupos };
                using (var tx = c.BeginTransaction())
                {
                    // Only the rentability percentage can change; company, client and cost center
                    // stay as created. Zero updated rows means the Id does not exist, and
                    // returning before Commit discards the transaction.
                    if (c.Execute("UPDATE JerarquiaAprobacion SET PorcentajeRentabilidad = @PorcentajeRentabilidad WHERE Id = @Id", new { model.Id, model.PorcentajeRentabilidad }, tx) == 0)
                        return new Transaction { Message = "El registro no existe." };
                    // Groups are replaced, not merged: the old ones are deleted and the model's
                    // list is inserted again, so each group gets a new Id.
                    c.Execute("DELETE FROM JerarquiaAprobacionGrupo WHERE JerarquiaAprobacionId = @Id", new { model.Id }, tx);
                    GuardarGrupos(c, tx, model.Id, model.Grupos);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Jerarquía de aprobación editada correctamente." };
                }
            });

        /// <summary>Grupos de la jerarquía en orden, cada uno con sus usuarios.</summary>
        public Transaction ListarGrupos<TGrupo, TUsuario>(long jerarquiaAprobacionId) =>
            Ejecutar(c =>
            {
                // Groups sort by Orden, with Id breaking ties between equal Orden values.
                var grupos = c.Query<TGrupo>(@"SELECT Id, Orden, Grupo, PosicionRentabilidadId FROM JerarquiaAprobacionGrupo
                    WHERE JerarquiaAprobacionId = @jerarquiaAprobacionId ORDER BY Orden, Id", new { jerarquiaAprobacionId }).ToList();
                // TGrupo needs Id and a settable Usuarios, both reached through dynamic binding.
                // One users query runs per group, and ORDER BY 2 sorts users by the name built
                // from UsuarioBl.NombrePersona.
                foreach (dynamic grupo in grupos)
                    grupo.Usuarios = c.Query<TUsuario>("SELECT u.Id, " + UsuarioBl.NombrePersona + @" AS Nombre FROM JerarquiaAprobacionGrupoUsuario gu
                        JOIN Usuario u ON u.Id = gu.UsuarioId JOIN Persona p ON p.Id = u.PersonaId WHERE gu.JerarquiaAprobacionGrupoId = @Id ORDER BY 2",
                        new { Id = (long)grupo.Id }).ToList();
                return new Transaction { State = TransactionState.Ok, Result = grupos };
            });

        /// <summary>
        /// CambiarEstadoClienteViewModel supplies only the Id and Estado used here.
        /// </summary>
        public Transaction CambiarEstado(CambiarEstadoClienteViewModel model) =>
            Guardar("UPDATE JerarquiaAprobacion SET Estado = @Estado WHERE Id = @Id", model, "Estado de la jerarquía de aprobación actualizado correctamente.");

        /// <summary>
        /// Maps a null or empty selection to a single null, meaning all, and any other list to the
        /// same Ids as nullable: null gives [null], [4, 7] gives [4, 7].
        /// </summary>
        private static List<long?> Opciones(List<long> ids) =>
            ids == null || ids.Count == 0 ? new List<long?> { null } : ids.Select(i => (long?)i).ToList();

        /// <summary>
        /// Requires at least one group, and for every group a non-blank name and at least one user;
        /// Orden and PosicionRentabilidadId are not checked.
        /// </summary>
        private static bool GruposValidos(List<JerarquiaAprobacionGrupoViewModel> grupos) =>
            grupos != null && grupos.Count > 0 && grupos.All(g => !string.IsNullOrWhiteSpace(g.Grupo) && g.Usuarios != null && g.Usuarios.Count > 0);

        /// <summary>
        /// Expects a list already accepted by GruposValidos, since it reads grupo.Usuarios without
        /// a null check.
        /// </summary>
        private static void GuardarGrupos(IDbConnection c, IDbTransaction tx, long jerarquiaId, List<JerarquiaAprobacionGrupoViewModel> grupos)
        {
            foreach (var grupo in grupos)
            {
                // Orden is stored as the model gives it, and RETURNING Id supplies the key that
                // the user rows point to.
                var grupoId = c.ExecuteScalar<long>(@"INSERT INTO JerarquiaAprobacionGrupo (JerarquiaAprobacionId, Orden, Grupo, PosicionRentabilidadId)
                    VALUES (@jerarquiaId, @Orden, @Grupo, @PosicionRentabilidadId) RETURNING Id", new { jerarquiaId, grupo.Orden, grupo.Grupo, grupo.PosicionRentabilidadId }, tx);
                // Dapper runs the INSERT once per element, and repeated user Ids in a group
                // collapse first, so users [3, 3, 5] insert two rows.
                c.Execute("INSERT INTO JerarquiaAprobacionGrupoUsuario (JerarquiaAprobacionGrupoId, UsuarioId) VALUES (@grupoId, @u)",
                    grupo.Usuarios.Distinct().Select(u => new { grupoId, u }), tx);
            }
        }
    }
}
