/*
 * Carries a record id together with a version id.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class EnviarIdViewModel
    {
        public long Id { get; set; }
        public long VersionId { get; set; }
    }
}
