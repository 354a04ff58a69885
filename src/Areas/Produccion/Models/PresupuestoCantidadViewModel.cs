/*
 * Holds three integer counts in properties OC, OP and AT.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class PresupuestoCantidadViewModel
    {
        public int OC { get; set; }
        public int OP { get; set; }
        public int AT { get; set; }
    }
}
