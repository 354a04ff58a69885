/*
 * List row for a TipoActividad; Categoria and Estado are strings, unlike the CategoriaId and bool
 * of the forms.
 */
using System.Web;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class TipoActividadViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Categoria { get; set; }
        public string Estado { get; set; }
    }
}
