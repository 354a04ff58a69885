/*
 * Links budget types to a company in EmpresaPresupuestoTipo, in the same shape as the
 * classification links: a paged listing, add, remove and an option list, all through BaseBl
 * helpers.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    public class EmpresaPresupuestoTipoBl : BaseBl
    {
        public EmpresaPresupuestoTipoBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, "SELECT e.Id, t.Nombre AS Tipo FROM EmpresaPresupuestoTipo e JOIN TipoPresupuesto t ON t.Id = e.TipoPresupuestoId WHERE e.EmpresaId = @empresaId", new { empresaId });

        /// <summary>
        /// The model's PresupuestoTipoId fills TipoPresupuestoId, and because it is selected from
        /// TipoPresupuesto with Estado, an inactive or unknown type inserts zero rows.
        /// </summary>
        public Transaction Crear(EmpresaPresupuestoTipoCrearViewModel model) =>
            Guardar("INSERT INTO EmpresaPresupuestoTipo (EmpresaId, TipoPresupuestoId) SELECT @EmpresaId, Id FROM TipoPresupuesto WHERE Id = @PresupuestoTipoId AND Estado",
                model, "Tipo de presupuesto agregado a la empresa.", "La empresa ya tiene ese tipo de presupuesto.");

        public Transaction Eliminar(long id) =>
            Guardar("DELETE FROM EmpresaPresupuestoTipo WHERE Id = @id", new { id }, "Tipo de presupuesto quitado de la empresa.");

        /// <summary>
        /// Value is the type Id as text, and inactive types are left out even though Listar still
        /// shows their links.
        /// </summary>
        public Transaction ListarOpcionesPorEmpresa<T>(long empresaId) =>
            ConsultarLista<T>("SELECT CAST(t.Id AS text) AS Value, t.Nombre AS Text FROM EmpresaPresupuestoTipo e JOIN TipoPresupuesto t ON t.Id = e.TipoPresupuestoId " +
                "WHERE e.EmpresaId = @empresaId AND t.Estado ORDER BY t.Nombre", new { empresaId });
    }
}
