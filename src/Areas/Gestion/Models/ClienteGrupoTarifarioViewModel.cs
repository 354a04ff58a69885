/*
 * Holds a client tariff group as a list row with a text status, and as one form that carries Id, a
 * validated name of 5 to 100 characters and a boolean Estado.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class ClienteGrupoTarifarioViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Estado { get; set; }
    }
    public class RegistroClienteGrupoTarifarioViewModel
    {
        public long Id { get; set; }

        [Required]
        [Display(Name = "Nombre")]
        [StringLength(100, MinimumLength = 5)]
        public string Nombre { get; set; }
        public bool Estado { get; set; }

    }
}
