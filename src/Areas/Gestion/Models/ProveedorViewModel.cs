/*
 * A minimal provider model holding only an id and a commercial name; its constructor does nothing.
 */
using System.Web;
using BL.Gestion;
using BL.Parametrizacion;

namespace SelraVia.Areas.Gestion.Models
{
    public class ProveedorViewModel
    {
        public ProveedorViewModel()
        {

        }

        public long Id { get; set; }

        public string NombreComercial { get; set; }
    }
}
