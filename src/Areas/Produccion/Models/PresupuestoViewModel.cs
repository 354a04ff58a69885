/*
 * Compact budget summary holding ids, version labels, reference, client, product and the Bloqueo
 * integer; here both version numbers are strings, not ints.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class PresupuestoViewModel
    {
        public long Id { get; set; }
        public long VersionId { get; set; }
        public string VersionInterna { get; set; }
        public string VersionExterna { get; set; }
        public string Referencia { get; set; }
        public string Cliente { get; set; }
        public string Producto { get; set; }
        public int Bloqueo { get; set; }
    }
}
