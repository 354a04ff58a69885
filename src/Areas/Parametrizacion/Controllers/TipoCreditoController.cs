using System.Web;
using System.Web.Mvc;
using SelraVia.Areas.Parametrizacion.Models;
using BL.Parametrizacion;
using PPE.Utils;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    /// <summary>
    /// Authenticated users only; each action adds a HasPermission code, and the GET and POST pair
    /// of an operation share the same code.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class TipoCreditoController : Controller
    {
        private TipoCreditoBl _tipoCreditoBl;

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public TipoCreditoController()
        {
            // Built once per controller instance with the session model current at construction
            // time.
            _tipoCreditoBl = new TipoCreditoBl(Sesion.GetSesionModel());
        }

        /// <summary>
        /// Metodo para mostrar la vista LISTAR
        /// </summary>
        /// <returns>vista LISTAR</returns>
        [HasPermission("PAR-TIPO_CREDITO_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        /// <summary>
        /// Metodo para cargar los datos en el DT a partir de un JSON
        /// </summary>
        /// <param name="request"></param>
        /// <returns>JSON con los datos para cargar en el DT</returns>
        [HttpPost, HasPermission("PAR-TIPO_CREDITO_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            var transaction = _tipoCreditoBl.Listar<TipoCreditoViewModel>(request);
            var response = new ResponseDT() { error = transaction.Message };

            // A failed listing still returns HTTP 200; the client gets only the error text, with
            // no recordsTotal or data.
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
        [HasPermission("PAR-TIPO_CREDITO_CREAR")]
        public ActionResult Crear()
        {
            // This form needs no option lists, so an empty model is enough and no business call is
            // made.
            CrearTipoCreditoViewModel viewModel = new CrearTipoCreditoViewModel();

            return PartialView(viewModel);
        }

        /// <summary>
        /// Metodo para guardar los datos de la vista CREAR
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_CREDITO_CREAR")]
        public ActionResult Crear(CrearTipoCreditoViewModel model)
        {
            var response = new ResponseP();

            // The business layer is reached only when model binding and validation pass; otherwise
            // only the message is filled.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _tipoCreditoBl.Crear(model);
                // Any state other than Ok is reported as a failure, with the message the business
                // layer returned.
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Metodo para consultar datos del tipo de credito y mostrar la vista EDITAR
        /// </summary>
        /// <param name="id"></param>
        /// <returns>Vista EDITAR</returns>
        [HasPermission("PAR-TIPO_CREDITO_EDITAR")]
        public ActionResult Editar(long id)
        {
            var transaction = _tipoCreditoBl.Consultar<EditarTipoCreditoViewModel>(id);

            // A query error ends the request with a 500 carrying the message, so the partial view
            // is never rendered with missing data.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // The cast assumes Consultar returns the same type it was asked for.
            EditarTipoCreditoViewModel viewModel = transaction.Result as EditarTipoCreditoViewModel;

            return PartialView(viewModel);
        }

        /// <summary>
        /// Metodo para actualizar los datos de la vista EDITAR
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_CREDITO_EDITAR")]
        public ActionResult Editar(EditarTipoCreditoViewModel model)
        {
            var response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _tipoCreditoBl.Editar(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
