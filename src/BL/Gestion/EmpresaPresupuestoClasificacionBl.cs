/*
 * Links budget classifications to a company in EmpresaPresupuestoClasificacion. It can list the
 * links, add one, remove one and list the classifications a company may pick, writing through
 * Guardar and reading through Paginar and ConsultarLista from BaseBl.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    public class EmpresaPresupuestoClasificacionBl : BaseBl
    {
        public EmpresaPresupuestoClasificacionBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, "SELECT e.Id, t.Nombre AS Clasificacion FROM EmpresaPresupuestoClasificacion e JOIN ClasificacionPresupuesto t ON t.Id = e.ClasificacionPresupuestoId WHERE e.EmpresaId = @empresaId", new { empresaId });

        /// <summary>
        /// INSERT ... SELECT copies the Id only from an active classification, so a missing or
        /// inactive one inserts no row instead of raising a database error. Guardar also receives a
        /// text saying the company already has that classification.
        /// </summary>
        public Transaction Crear(EmpresaPresupuestoClasificacionCrearViewModel model) =>
            Guardar("INSERT INTO EmpresaPresupuestoClasificacion (EmpresaId, ClasificacionPresupuestoId) SELECT @EmpresaId, Id FROM ClasificacionPresupuesto WHERE Id = @PresupuestoClasificacionId AND Estado",
                model, "Clasificación de presupuesto agregada a la empresa.", "La empresa ya tiene esa clasificación de presupuesto.");

        public Transaction Eliminar(long id) =>
            Guardar("DELETE FROM EmpresaPresupuestoClasificacion WHERE Id = @id", new { id }, "Clasificación de presupuesto quitada de la empresa.");

        /// <summary>
        /// Unlike Listar, this leaves out inactive classifications, and Value is the classification
        /// Id as text rather than the link Id.
        /// </summary>
        public Transaction ListarOpcionesPorEmpresa<T>(long empresaId) =>
            ConsultarLista<T>("SELECT CAST(t.Id AS text) AS Value, t.Nombre AS Text FROM EmpresaPresupuestoClasificacion e JOIN ClasificacionPresupuesto t ON t.Id = e.ClasificacionPresupuestoId " +
                "WHERE e.EmpresaId = @empresaId AND t.Estado ORDER BY t.Nombre", new { empresaId });
    }
}
