/*
 * Signs users in and out. After the form is validated, UsuarioBl checks the credentials, the
 * returned session model is stored and a forms-auth cookie is set. Signing out clears both.
 */
using BL.Gestion;
using PPE.Utils;
using SelraVia.Models;
using System.Web.Mvc;
using System.Web.Security;

namespace SelraVia.Controllers
{
    public class CuentaController : Controller
    {
        public ActionResult IniciarSesion(string returnUrl)
        {
            return View(new IniciarSesionViewModel { ReturnUrl = returnUrl });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult IniciarSesion(IniciarSesionViewModel model)
        {
            if (!ModelState.IsValid)
                return View(model);

            var transaction = new UsuarioBl().IniciarSesion(model.Usuario, model.Password);
            if (transaction.State == TransactionState.Error)
            {
                ModelState.AddModelError("", transaction.Message);
                return View(model);
            }

            // AuthorizeP needs both the cookie and this session model; a cookie without the model
            // still sends the user to sign in.
            Sesion.SetSesionModel(transaction.Result);
            FormsAuthentication.SetAuthCookie(model.Usuario, model.RememberMe);
            // IsLocalUrl is false for a null or external returnUrl, which then falls through to
            // the menu.
            if (Url.IsLocalUrl(model.ReturnUrl))
                return Redirect(model.ReturnUrl);
            return RedirectToAction("Index", "Menu", new { area = "Parametrizacion" });
        }

        public ActionResult CerrarSesion()
        {
            Session.Abandon();
            FormsAuthentication.SignOut();
            return RedirectToAction("IniciarSesion");
        }
    }
}
