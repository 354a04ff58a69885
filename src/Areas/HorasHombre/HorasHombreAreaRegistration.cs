/*
 * Registers an MVC area whose single route sends URLs that start with "HorasHombre/" to the area's
 * controllers.
 */
using System.Web.Mvc;

namespace SelraVia.Areas.HorasHombre
{
    public class HorasHombreAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "HorasHombre";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // No default controller is given, so the controller segment is required:
            // "HorasHombre/Actividad" resolves to that controller's Index action with no id.
            context.MapRoute(
                "HorasHombre_default",
                "HorasHombre/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
