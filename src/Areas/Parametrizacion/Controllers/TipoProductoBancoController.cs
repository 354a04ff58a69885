using BL.Parametrizacion;
using SelraVia.Areas.Parametrizacion.Models;
using PPE.Utils;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    /// <summary>
    /// Authenticated users only; each action also requires its matching PAR-TIPO_PRODUCTO_BANCO
    /// permission code.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class TipoProductoBancoController : Controller
    {
        private TipoProductoBancoBl _tipoProductoBancoBl;

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public TipoProductoBancoController()
        {
            // Created per controller instance from the session model current at construction, so
            // every action uses that session.
            _tipoProductoBancoBl = new TipoProductoBancoBl(Sesion.GetSesionModel());
        }

        /// <summary>
        /// Metodo para mostrar la vista LISTAR
        /// </summary>
        /// <returns>vista LISTAR</returns>
        [HasPermission("PAR-TIPO_PRODUCTO_BANCO_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        /// <summary>
        /// Metodo para cargar los datos en el DT a partir de un JSON
        /// </summary>
        /// <param name="request"></param>
        /// <returns>JSON con los datos para cargar en el DT</returns>
        [HttpPost, HasPermission("PAR-TIPO_PRODUCTO_BANCO_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            var transaction = _tipoProductoBancoBl.Listar<TipoProductoBancoViewModel>(request);
            var response = new ResponseDT() { error = transaction.Message };

            // Errors still go back as JSON with HTTP 200; the client reads the error field, and
            // recordsTotal and data are absent.
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Metodo para mostrar la vista CREAR
        /// </summary>
        /// <returns>vista CREAR</returns>
        [HasPermission("PAR-TIPO_PRODUCTO_BANCO_CREAR")]
        public ActionResult Crear()
        {
            // No option lists are loaded for this form, so no business call happens before
            // rendering.
            CrearTipoProductoBancoViewModel viewModel = new CrearTipoProductoBancoViewModel();

            return PartialView(viewModel);
        }

        /// <summary>
        /// Metodo para guardar los datos de la vista CREAR
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_PRODUCTO_BANCO_CREAR")]
        public ActionResult Crear(CrearTipoProductoBancoViewModel model)
        {
            var response = new ResponseP();

            // Invalid forms never reach Crear in the business layer; the client gets the fixed
            // message, and state is not assigned.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _tipoProductoBancoBl.Crear(model);
                // Only TransactionState.Ok is reported as success; other states pass their message
                // through.
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Metodo para consultar datos del tipo producto y mostrar la vista EDITAR
        /// </summary>
        /// <param name="id"></param>
        /// <returns>Vista EDITAR</returns>
        [HasPermission("PAR-TIPO_PRODUCTO_BANCO_EDITAR")]
        public ActionResult Editar(long id)
        {
            var transaction = _tipoProductoBancoBl.Consultar<EditarTipoProductoBancoViewModel>(id);

            // If the lookup fails, the request ends with a 500 carrying the message.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // The cast expects Consultar to return the requested view model type.
            EditarTipoProductoBancoViewModel viewModel = transaction.Result as EditarTipoProductoBancoViewModel;

            return PartialView(viewModel);
        }

        /// <summary>
        /// Metodo para actualizar los datos de la vista EDITAR
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_PRODUCTO_BANCO_EDITAR")]
        public ActionResult Editar(EditarTipoProductoBancoViewModel model)
        {
            var response = new ResponseP();

            // Same rule as creation: the business layer runs only after validation passes.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _tipoProductoBancoBl.Editar(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
