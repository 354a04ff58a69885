/*
 * Pairs a company Id and name with a true-or-false Asignado flag.
 */
using System.Web;

namespace SelraVia.Areas.Gestion.Models
{
    public class EmpresaActivaViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public bool Asignado { get; set; }
    }
}
