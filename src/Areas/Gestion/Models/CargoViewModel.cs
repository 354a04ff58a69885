/*
 * Flat display shape for a cargo row, with Rol and Estado held as text rather than as ids or
 * flags.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SelraVia.Areas.Gestion.Models
{
    public class CargoViewModel
    {
        public long Id { get; set; }
       
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public string Rol { get; set; }

        public string Estado { get; set; }


    }
}
