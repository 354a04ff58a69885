/*
 * One row of a request's status history: the employee, the creation date as text and the status.
 */
using System.Web;

namespace SelraVia.Areas.Trafico.Models
{
    public class HistoricoStatusViewModel
    {
        public long SolicitudId { get; set; }
        public string Empleado { get; set; }
        public string FechaCreacion { get; set; }
        public string Status { get; set; }
    }
}
