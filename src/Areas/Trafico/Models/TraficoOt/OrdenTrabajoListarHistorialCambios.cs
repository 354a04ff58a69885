/*
 * Identifies the work order whose change history is listed, by id and display code.
 */
namespace SelraVia.Areas.Trafico.Models
{
    public class OrdenTrabajoListarHistorialCambiosViewModel
    {
        public long OrdenTrabajoId { get; set; }

        public string Codigo { get; set; }
    }
}
