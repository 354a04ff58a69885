using PPE.Utils;
using SelraVia.Areas.Produccion.Models;

namespace BL.Produccion
{
    /// <summary>
    /// Aprobación de una legalización: pendiente de aprobación (2), aprobada (3) o rechazada (4) (EstadoLegalizacion).
    /// </summary>
    public class AprobacionLegalizacionBl : AprobacionBl
    {
        public AprobacionLegalizacionBl(SesionModel sesion = null) : base(sesion, 4, 2, 3, 4, "Legalizacion") { }

        /// <summary>Las columnas de la solicitud salvo su AnticipoId (el de la base es la entidad, aquí la legalización), con las de la legalización.</summary>
        protected override string Solicitud => @"SELECT s.Id, s.PresupuestoId, s.EntidadId, s.LegalizacionId, s.VersionPresupuesto, s.Empresa, s.Cliente, s.Producto, s.OrdenTrabajo,
                s.EnviadoPor, s.CorreoPersonal, s.CorreoEmpresarial, s.FechaHora, s.Estado, s.EstadoId, l.AnticipoId, l.Version, l.Valor AS TotalValor,
                l.Impuestos AS TotalImpuestos, l.Total, l.Estado AS EstadoLegalizacion
            FROM (" + base.Solicitud + ") s JOIN (" + LegalizacionBl.Legalizaciones + ") l ON l.Id = s.EntidadId";

        public Transaction Crear(AprobacionLegalizacionCrearViewModel model) => Crear(model.PresupuestoId, model.Observaciones, model.LegalizacionId);

        public Transaction Responder(AprobacionLegalizacionResponderViewModel model) => Responder(model.AprobacionPresupuestoGrupoUsuarioId, model.AprobacionStatusId, model.Observaciones);
    }
}
