/*
 * Registers the Reportes MVC area with one route, Reportes/{controller}/{action}/{id}, where
 * action defaults to Index and id is optional.
 */
using System.Web.Mvc;

namespace SelraVia.Areas.Reportes
{
    public class ReportesAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Reportes";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "Reportes_default",
                "Reportes/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
