/*
 * One supplier invoice awaiting approval as shown to an approver: the approval group and
 * group-member ids, invoice, order and budget identifiers, parties, work order, filing date and
 * sender.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class AprobacionFacturaProveedorViewModel
    {
        public long Id { get; set; }
        public long AprobacionPresupuestoGrupoId { get; set; }
        public long AprobacionPresupuestoGrupoUsuarioId { get; set; }
        public string NumeroDocumento { get; set; }
        public long OrdenCompra { get; set; }
        public long NumeroPresupuesto { get; set; }
        public long VersionExterna { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
        public string OrdenTrabajo { get; set; }
        public string DescripcionOrdenTrabajo { get; set; }
        public string Referencia { get; set; }
        public string FechaRadicacion { get; set; }
        public string EnviadoPor { get; set; }
        /// <summary>
        /// Estado with EstadoId give a state as text and code, kept apart from EstadoFactura, the
        /// invoice's own state text.
        /// </summary>
        public string Estado { get; set; }
        public int EstadoId { get; set; }
        public string EstadoFactura { get; set; }
    }
}
