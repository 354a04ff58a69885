/*
 * Flat list-row shape for a client, with its id, Nit, contact data and location as plain strings
 * and Estado as a bool flag.
 */
using System.Web;

namespace SelraVia.Areas.Gestion.Models
{
    public class ClienteViewModel
    {
        public string NombreComercial { get; set; }
        public string Nit { get; set; }
        public bool Estado { get; set; }
        public long Id { get; set; }
        public string Telefonos { get; set; }
        public string Ciudad { get; set; }
        public string Departamento { get; set; }
        public string Pais { get; set; }
        public string Direccion { get; set; }
        public string CorreoContacto { get; set; }

    }
}
