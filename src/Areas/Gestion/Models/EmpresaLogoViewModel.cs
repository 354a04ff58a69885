/*
 * Holds a company's commercial name and its logo as plain text.
 */
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class EmpresaLogoViewModel
    {
        public string NombreComercial { get; set; }
        public string Logo { get; set; }
    }
}
