/*
 * One row of the employee memorandum list: the employee's full name, the observation, the status
 * as text, and the id of the linked memorandum file.
 */
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class EmpleadoMemorandoViewModel
    {
        public long Id { get; set; }

        public string NombreCompleto { get; set; }

        public string Observacion { get; set; }

        public string Estado { get; set; }

        public long MemorandoId { get; set; }
    }
}
