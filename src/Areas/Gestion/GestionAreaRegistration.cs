/*
 * Maps the Gestion area's URLs. MVC tries routes in registration order: first a four-segment
 * default, then three five-segment routes that bind the fifth segment to nombre, bancoId or
 * clienteId depending on the controller name.
 */
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion
{
    public class GestionAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get { return "Gestion"; }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // This route has no fifth segment, so five-segment URLs fall through to the routes
            // below.
            context.MapRoute(
                "Gestion_default",
                "Gestion/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
            // MVC anchors constraint patterns, so the lookahead rejects controllers whose names
            // start with EmpresaBanco or EmpresaCliente. For example,
            // Gestion/EmpresaBanco/Editar/5/3 skips this route and gets bancoId=3 below.
            context.MapRoute(
               "Gestion_con_nombre",
               "Gestion/{controller}/{action}/{id}/{nombre}",
               new { controller = "Index", id = UrlParameter.Optional, nombre = "" },
               new { controller = "(?!EmpresaBanco|EmpresaCliente).*" }
           );
            context.MapRoute(
               "Gestion_empresa_banco",
               "Gestion/{controller}/{action}/{id}/{bancoId}",
               new { controller = "Index", id = UrlParameter.Optional, bancoId = 0 },
               new { controller = "EmpresaBanco.*" }
           );
            context.MapRoute(
               "Gestion_empresa_cliente",
               "Gestion/{controller}/{action}/{id}/{clienteId}",
               new { controller = "Index", id = UrlParameter.Optional, clienteId = 0 },
               new { controller = "EmpresaCliente.*" }
           );
        }
    }
}
