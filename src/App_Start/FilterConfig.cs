/*
 * Registers HandleErrorAttribute for every controller, so unhandled action exceptions go to MVC's
 * error handling.
 */
using System.Web.Mvc;

namespace SelraVia
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
