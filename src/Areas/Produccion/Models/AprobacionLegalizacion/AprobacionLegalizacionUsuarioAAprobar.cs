/*
 * Full name and both email addresses of a user due to approve a legalization.
 */
namespace SelraVia.Areas.Produccion.Models
{
    public class AprobacionLegalizacionUsuarioAAprobar
    {
        public string NombreCompleto { get; set; }
        public string CorreoEmpresarial { get; set; }
        public string CorreoPersonal { get; set; }
    }
}
