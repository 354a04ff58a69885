/*
 * Describes one file attached to a client negotiation: the chosen file id with its select options,
 * a description of up to 200 characters, an integer status, and the stored name and path.
 */
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;


namespace SelraVia.Areas.Gestion.Models
{
    public class ClienteNegociacionArchivosViewModel
    {
        public long Id { get; set; }

        [Display(Name = "Archivo")]
        public long ArchivoId { get; set; }
        public List<SelectListItem> ListaArchivos { get; set; }

        [Display(Name = "Descripción (*)")]
        [StringLength(200)]
        public string Descripción { get; set; }

        public int Estado { get; set; }

        public string NombreArchivo { get; set; }
        public string Path { get; set; }
    }
}
