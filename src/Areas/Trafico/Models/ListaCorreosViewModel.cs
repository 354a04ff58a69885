/*
 * Wraps a single email address string, Correo, as one list entry.
 */
using System.Web;

namespace SelraVia.Areas.Trafico.Models
{
    public class ListaCorreosViewModel
    {
        public string Correo { get; set; }
        
    }
}
