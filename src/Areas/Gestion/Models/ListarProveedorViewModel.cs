/*
 * A flat row for listing providers: id, commercial name, tax id, contact fields, provider type as
 * text, and an active flag.
 */
using System.Web;

namespace SelraVia.Areas.Gestion.Models
{
    public class ListarProveedorViewModel
    {

        public long Id { get; set; }

        public string NombreComercial { get; set; }

        public string Nit { get; set; }

        public string Direccion { get; set; }

        public string Telefono { get; set; }

        public string Correo { get; set; }

        public string TipoProveedor { get; set; }

        public bool Estado { get; set; }
    }
}
