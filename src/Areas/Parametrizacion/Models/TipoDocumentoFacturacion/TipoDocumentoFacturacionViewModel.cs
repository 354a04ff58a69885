/*
 * List row for a TipoDocumentoFacturacion with Id, name, Sigla and Estado as text; it declares no
 * validation attributes, unlike the registration form.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models.TipoDocumentoFacturacion
{
    public class TipoDocumentoFacturacionViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Sigla { get; set; }
        public string Estado { get; set; }
    }
}
