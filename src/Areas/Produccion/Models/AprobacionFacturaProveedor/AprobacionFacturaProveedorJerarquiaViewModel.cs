/*
 * One step of an invoice approval chain: its order, group and person, the group and member status
 * codes, and the reply note and time as text.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class AprobacionFacturaProveedorJerarquiaViewModel
    {
        public int Orden { get; set; }
        public string Grupo { get; set; }
        public string Persona { get; set; }
        public int GrupoStatusId { get; set; }
        public int GrupoUsuarioStatusId { get; set; }
        public string Observacion { get; set; }
        public string FechaHoraRespuesta { get; set; }
    }
}
