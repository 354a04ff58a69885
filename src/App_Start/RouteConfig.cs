/*
 * Sets up URL routing: requests for .axd resources are skipped, and other URLs map to
 * controller/action/id, defaulting to Cuenta/IniciarSesion.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace SelraVia
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // The namespaces argument makes controller lookup search SelraVia.Controllers first
            // when controllers share a name.
            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Cuenta", action = "IniciarSesion", id = UrlParameter.Optional },
                namespaces: new[] { "SelraVia.Controllers" }
            );
        }
    }
}
