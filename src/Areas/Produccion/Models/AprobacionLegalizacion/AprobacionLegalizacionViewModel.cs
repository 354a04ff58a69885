/*
 * One legalization awaiting approval as shown to an approver: approval group and group-member ids,
 * budget and budget version, parties, sender and time, state text and code, advance and
 * legalization ids, amounts and the legalization's own state.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class AprobacionLegalizacionViewModel
    {
        public long Id { get; set; }
        public long AprobacionPresupuestoGrupoId { get; set; }
        public long AprobacionPresupuestoGrupoUsuarioId { get; set; }
        public long PresupuestoId { get; set; }
        public long VersionPresupuesto { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
        public string Producto { get; set; }
        public string OrdenTrabajo { get; set; }
        public string EnviadoPor { get; set; }
        public string FechaHora { get; set; }
        public string Estado { get; set; }
        public int EstadoId { get; set; }
        public long AnticipoId { get; set; }
        public long LegalizacionId { get; set; }
        /// <summary>
        /// Version is a field apart from VersionPresupuesto; the two are not tied together here.
        /// </summary>
        public long Version { get; set; }
        public decimal TotalValor { get; set; }
        public decimal TotalImpuestos { get; set; }
        public decimal Total { get; set; }
        public string EstadoLegalizacion { get; set; }
    }
}
