/*
 * Serves the personal contact screens. GET actions render the list page and the create and edit
 * partial views, while POST actions pass table requests or form data to one ContactoPersonalBl and
 * return JSON. Each action turns the business layer's Transaction into a response and treats only
 * TransactionState.Unsatisfactory as failure. The business object is built from the session model
 * when the controller is constructed, and every action of that instance uses it.
 */
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    /// <summary>
    /// ContactoPersonalController.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class ContactoPersonalController : Controller
    {
        /// <summary>
        /// Business-layer object created in the constructor and reused by every action of this
        /// controller instance.
        /// </summary>
        private ContactoPersonalBl _contactoBl;

        /// <summary>
        /// Constructor ContactoPersonalController.
        /// </summary>
        public ContactoPersonalController()
        {
            // The session model is read once, at construction, and is not read again by the
            // actions.
            _contactoBl = new ContactoPersonalBl(Sesion.GetSesionModel());
        }

        /// <summary>
        /// Metodo GET que lista los contactos personales
        /// </summary>
        [HasPermission("GES-CONTACTO_PERSONAL_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        /// <summary>
        /// Metodo POST que lista los contactos personales
        /// </summary>
        [HttpPost]
        [HasPermission("GES-CONTACTO_PERSONAL_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            // The table request goes to the business layer unchanged, and the rows come back as
            // ContactosPersonalesViewModel.
            Transaction transaction = _contactoBl.Listar<ContactosPersonalesViewModel>(request);

            // The error field always carries the transaction message, even on success.
            ResponseDT responseDT = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Unsatisfactory)
            {
                // On failure, recordsTotal and data are left unset, so the table receives only the
                // message.
                return Json(responseDT, JsonRequestBehavior.AllowGet);
            }

            responseDT.recordsTotal = transaction.RecordsTotal;
            responseDT.data = transaction.Result;

            return Json(responseDT, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Metodo GET que crea vista de crear contacto personal
        /// </summary>
        [HasPermission("GES-CONTACTO_PERSONAL_CREAR")]
        public ActionResult Crear()
        {
            return PartialView(new CrearContactoPersonalViewModel());
        }

        /// <summary>
        /// Metodo POST que crea contacto personal
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-CONTACTO_PERSONAL_CREAR")]
        public ActionResult Crear(CrearContactoPersonalViewModel model)
        {
            ResponseP responseP = new ResponseP();

            // Invalid input never reaches the business layer, and the response carries only a
            // fixed message with state left at its default.
            if (!ModelState.IsValid)
            {
                responseP.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                Transaction transaction = _contactoBl.Crear(model);

                // Any state other than Unsatisfactory counts as success.
                responseP.state = transaction.State == TransactionState.Unsatisfactory ? false : true;
                responseP.message = transaction.Message;
            }

            return Json(responseP, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Metodo GET que crea vista de editar contacto personal
        /// </summary>
        [HasPermission("GES-CONTACTO_PERSONAL_EDITAR")]
        public ActionResult Editar(long id)
        {
            Transaction transaction = _contactoBl.Consultar<EditarContactoPersonalViewModel>(id);

            // A failed lookup becomes HTTP 500 with the business message as the status
            // description.
            if (transaction.State == TransactionState.Unsatisfactory)
                return new HttpStatusCodeResult(500, transaction.Message);

            // `as` yields null when Result is not an EditarContactoPersonalViewModel, and the
            // partial view then receives a null model.
            EditarContactoPersonalViewModel model = transaction.Result as EditarContactoPersonalViewModel;
            return PartialView(model);
        }

        /// <summary>
        /// Metodo POST que edita contacto personal
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-CONTACTO_PERSONAL_EDITAR")]
        public ActionResult Editar(EditarContactoPersonalViewModel model)
        {
            ResponseP responseP = new ResponseP();

            // This follows the same flow as Crear: a validation failure skips the business call.
            if (!ModelState.IsValid)
            {
                responseP.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                Transaction transaction = new Transaction();

                transaction = _contactoBl.Editar(model);

                // The state is false only for Unsatisfactory, and the message is passed through as
                // given.
                responseP.state = transaction.State == TransactionState.Unsatisfactory ? false : true;
                responseP.message = transaction.Message;
            }

            return Json(responseP, JsonRequestBehavior.AllowGet);
        }
    }
}
