/*
 * Holds a single long Id, the only value this model carries.
 */
using System.Web;

namespace SelraVia.Areas.Gestion.Models
{
    public class CambiarEstadoEmpresaProveedorViewModel
    {
        public long Id { get; set; }
    }
}
