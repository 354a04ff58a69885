/*
 * Registers the Produccion MVC area and its single default route.
 */
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion
{
    public class ProduccionAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Produccion";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // URLs read Produccion/controller/action/id; for example Produccion/Anticipo gives
            // action Index with no id, while the controller segment has no default and must be
            // given.
            context.MapRoute(
                "Produccion_default",
                "Produccion/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
