/*
 * Registers the Parametrizacion area's routes, including one that accepts a second id.
 */
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion
{
    /// <summary>
    /// Registra el área de parametrizacion
    /// </summary>
    public class ParametrizacionAreaRegistration : AreaRegistration
    {
        public override string AreaName => "Parametrizacion";

        /// <summary>
        /// Registra los métodos del área de parametrizacion
        /// </summary>
        public override void RegisterArea(AreaRegistrationContext context)
        {
            // Listed first, this route takes URLs of up to controller/action/id. A path such as
            // Parametrizacion/Ciudad/Editar/5/3 has one segment too many, so it falls through to
            // the next route, which binds id 5 and id2 3.
            context.MapRoute(
                "Parametrizacion_default",
                AreaName + "/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );

            context.MapRoute(
               "Parametrizacion_especial",
               AreaName + "/{controller}/{action}/{id}/{id2}",
               new { action = "Index", id = UrlParameter.Optional, id2 = UrlParameter.Optional }
            );
        }
    }
}
