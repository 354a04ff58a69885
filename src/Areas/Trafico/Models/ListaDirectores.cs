/*
 * Holds a single long GesUsuarioId value per list entry.
 */
using System.Web;

namespace SelraVia.Areas.Trafico.Models
{
    public class ListaDirectores
    {
        public long GesUsuarioId {get;set;}
    }
}
