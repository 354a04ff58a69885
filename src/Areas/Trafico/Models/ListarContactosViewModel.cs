/*
 * One contact entry for a request, giving the employee, the creation date and time as separate
 * strings, and its status text.
 */
using SelraVia.Helpers;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SelraVia.Areas.Trafico.Models
{
    public class ListarContactosViewModel
    {
        public long SolicitudId { get; set; }
        public string Empleado { get; set; }
        public string FechaCreacion { get; set; }
        public string HoraCreacion { get; set; }
        public string Status { get; set; }
    }
}
