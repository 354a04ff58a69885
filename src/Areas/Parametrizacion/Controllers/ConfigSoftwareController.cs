/*
 * Serves the page and form post that edit the one global software configuration, available only to
 * signed-in users with PAR-CONFIG_SOFTWARE_EDITAR. Both actions use a business object built from
 * the current session: the GET action loads the settings and renders them in a full view. The POST
 * action validates the bound model, passes it to the business layer and returns JSON with a
 * success flag and a message.
 */
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class ConfigSoftwareController : Controller
    {
        #region Variables
        private ConfigSoftwareBl _configSoftwareBl;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public ConfigSoftwareController()
        {
            _configSoftwareBl = new ConfigSoftwareBl(Sesion.GetSesionModel());
        }
        #endregion

        #region Editar
        [HasPermission("PAR-CONFIG_SOFTWARE_EDITAR")]
        public ActionResult Editar()
        {
            var resultado = _configSoftwareBl.Consultar<ConfigSoftwareViewModel>();
            if(resultado.State == TransactionState.Error) {
                // When the lookup fails, this returns a bare 500 with no message text.
                return new HttpStatusCodeResult(500);
            }

            ConfigSoftwareViewModel model = resultado.Result as ConfigSoftwareViewModel;
            return View(model);
        }
        /// <summary>
        /// Edita la configuración global del software
        /// </summary>
        /// <param name="model">Contiene la información de la configuración del software</param>
        /// <returns>Retorna un Json</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-CONFIG_SOFTWARE_EDITAR")]
        public ActionResult Editar(ConfigSoftwareViewModel model)
        {
            ResponseP response = new ResponseP();

            // An invalid form never reaches the business layer, and response.state is left unset.
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                var respuestaBl = _configSoftwareBl.Editar(model);
                // Only TransactionState.Ok counts as success.
                response.state = respuestaBl.State == TransactionState.Ok;
                response.message = respuestaBl.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
