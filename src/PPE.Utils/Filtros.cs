// Los controladores de las áreas usan [AuthorizeP] y [HasPermission] también sin importar PPE.Utils.
global using PPE.Utils;
using System.Linq;
using System.Web.Mvc;

namespace PPE.Utils
{
    /// <summary>
    /// Envía al inicio de sesión cuando la sesión del usuario expiró.
    /// </summary>
    public class AuthorizeP : AuthorizeAttribute
    {
        protected override bool AuthorizeCore(System.Web.HttpContextBase httpContext)
        {
            return base.AuthorizeCore(httpContext) && Sesion.GetSesionModel() != null;
        }
    }

    /// <summary>
    /// Responde 403 si los permisos de la sesión no tienen alguno de los códigos.
    /// </summary>
    public class HasPermissionAttribute : ActionFilterAttribute
    {
        private readonly string[] _codigos;

        public HasPermissionAttribute(params string[] codigos)
        {
            _codigos = codigos;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (!_codigos.Any(Sesion.HasPermission))
                filterContext.Result = new HttpStatusCodeResult(403, "No tiene permiso para esta acción.");
        }
    }
}
