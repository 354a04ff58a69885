/*
 * Serves the person screens and their JSON endpoints: listing, create, edit, detail, status change
 * and lookups. Every action hands its work to the shared _personaBl and turns the returned
 * transaction (State, Message, Result) into a view, a 500 status result or a JSON object. Photos
 * take two requests: an upload action saves a temporary image and returns its data. The later
 * Crear or Editar post sends that data back in model.Foto, and the file is copied into
 * "Gestion/Persona" before the record is saved. The create, edit and detail pages also load four
 * option lists from separate BL objects.
 */
using System.Web;
using System.Web.Mvc;
using BL.General;
using BL.Gestion;
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models; 

namespace SelraVia.Areas.Gestion.Controllers
{
    /// <summary>
    /// These class-level attributes apply to every action. ListarNoUsuario, Consultar and
    /// ConsultarDocumentos have no HasPermission code of their own, so these are the only checks on
    /// them.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class PersonaController : Controller
    {
        /// <summary>
        /// Built once per controller instance and used by every action below, so all calls share
        /// the session model captured when the controller is constructed.
        /// </summary>
        private PersonaBl _personaBl;

        public PersonaController()
        {
            // The session model is read here, at construction, not inside each action.
            _personaBl = new PersonaBl(Sesion.GetSesionModel());
        }

        [HasPermission("GES-PERSONA_LISTAR")]
        public ActionResult Listar()
        {
            ViewBag.SubNavbarGestion = true;
            ViewBag.SubNavbarGestionItemActive = "PERSONA";
            return View();
        }

        [HttpPost]
        [HasPermission("GES-PERSONA_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            // The request object is passed to the BL unchanged. Paging, filtering and the count in
            // RecordsTotal come back from the BL.
            var transaction = _personaBl.Listar<PersonaViewModel>(request);
            // error is filled with the message even when the call succeeds, so clients must check
            // data, not just whether error is empty.
            var response = new ResponseDT() { error = transaction.Message };
            // On failure only error is set, and recordsTotal and data stay at their defaults.
            if (transaction.State == TransactionState.Failed)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-PERSONA_CREAR")]
        public ActionResult Crear()
        {
            var model = new CrearPersonaViewModel();

            // The four lists load in a fixed order. The first failure ends the request with a 500
            // carrying that BL's message, and lists already loaded are discarded.
            var tipoDocumentoBl = new BL.Parametrizacion.TipoDocumentoBl();
            // transaction is declared by the first lookup and reused by the next three; only its
            // Result is copied into the model each time.
            var transaction = tipoDocumentoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            model.ListaTiposDocumento = transaction.Result;

            var sexoBl = new BL.General.SexoBl();
            transaction = sexoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            model.ListaSexos = transaction.Result;

            var estadoCivilBl = new BL.General.EstadoCivilBl();
            transaction = estadoCivilBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            model.ListaEstadosCiviles = transaction.Result;

            var rHBl = new BL.General.RHBl();
            transaction = rHBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            model.ListaRH = transaction.Result;

            return View(model);
        }

        [HttpPost]
        [HasPermission("GES-PERSONA_CREAR")]
        public ActionResult UploadFotoCrear(HttpPostedFileBase file)
        {
            // The file is saved only as a temporary image. data carries the saved file's details,
            // and Crear later passes model.Foto.Name and model.Foto.Path from the posted form to
            // CopyTemporaryFile.
            var transaction = Helpers.UploadP.SaveTemporaryFile(file, Helpers.UploadP.FileTypes.Imagen);
            var response = new ResponseP()
            {
                state = transaction.State == TransactionState.Ok,
                data = transaction.Result,
                message = transaction.Message
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-PERSONA_CREAR")]
        public ActionResult Crear(CrearPersonaViewModel model)
        {
            var response = new ResponseP();
            // An invalid form leaves response.state unset and sets only this message; neither the
            // copy nor the save runs.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // Unlike Editar, this path reads model.Foto with no null check, so it expects a
                // photo uploaded through UploadFotoCrear first.
                var transaction = Helpers.UploadP.CopyTemporaryFile(model.Foto.Name, model.Foto.Path, "Gestion/Persona");
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
                // If the copy fails, the person is not created and the client gets the copy's
                // message.
                if (transaction.State == TransactionState.Failed)
                    return Json(response, JsonRequestBehavior.AllowGet);
                // The temporary file details are replaced with the copied file's, so the saved
                // record points at the "Gestion/Persona" copy; if Result is not a FileP, the cast
                // yields null.
                model.Foto = transaction.Result as Helpers.FileP;

                // state and message from the copy are overwritten, so the client only sees the
                // creation outcome once the copy succeeded.
                transaction = _personaBl.Crear(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-PERSONA_EDITAR")]
        public ActionResult Editar(long id)
        {
            // The second argument is false here and in Detalle, and true in the Consultar action.
            var transaction = _personaBl.Consultar<EditarPersonaViewModel>(id, false);
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            var model = transaction.Result as EditarPersonaViewModel;

            // The same four lookups as in Crear, with the same rule: the first failure returns a
            // 500 and the loaded person is discarded.
            var tipoDocumentoBl = new BL.Parametrizacion.TipoDocumentoBl();
            transaction = tipoDocumentoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            model.ListaTiposDocumento = transaction.Result;

            var sexoBl = new BL.General.SexoBl();
            transaction = sexoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            model.ListaSexos = transaction.Result;

            var estadoCivilBl = new BL.General.EstadoCivilBl();
            transaction = estadoCivilBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            model.ListaEstadosCiviles = transaction.Result;

            var rHBl = new BL.General.RHBl();
            transaction = rHBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            model.ListaRH = transaction.Result;

            return View(model);
        }

        /// <summary>
        /// Loads exactly what Editar loads and is guarded by the edit permission; only the view it
        /// renders differs.
        /// </summary>
        [HasPermission("GES-PERSONA_EDITAR")]
        public ActionResult Detalle(long id)
        {
            var transaction = _personaBl.Consultar<EditarPersonaViewModel>(id, false);
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            var model = transaction.Result as EditarPersonaViewModel;

            var tipoDocumentoBl = new BL.Parametrizacion.TipoDocumentoBl();
            transaction = tipoDocumentoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            model.ListaTiposDocumento = transaction.Result;

            var sexoBl = new BL.General.SexoBl();
            transaction = sexoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            model.ListaSexos = transaction.Result;

            var estadoCivilBl = new BL.General.EstadoCivilBl();
            transaction = estadoCivilBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            model.ListaEstadosCiviles = transaction.Result;

            var rHBl = new BL.General.RHBl();
            transaction = rHBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            model.ListaRH = transaction.Result;

            return View(model);
        }

        [HttpPost]
        [HasPermission("GES-PERSONA_EDITAR")]
        public ActionResult UploadFotoEditar(HttpPostedFileBase file)
        {
            // Same as UploadFotoCrear, but under the edit permission; the returned data is what
            // Editar may receive back in model.Foto.
            var transaction = Helpers.UploadP.SaveTemporaryFile(file, Helpers.UploadP.FileTypes.Imagen);
            var response = new ResponseP()
            {
                state = transaction.State == TransactionState.Ok,
                data = transaction.Result,
                message = transaction.Message
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-PERSONA_EDITAR")]
        public ActionResult Editar(EditarPersonaViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // This empty transaction is only a placeholder; both the copy and the edit call
                // assign over it.
                var transaction = new Transaction();
                //si se edito la foto, se copia la foto temporal al directorio por defecto
                if (model.Foto != null)
                {
                    // When a new photo was posted, a failed copy stops the request before the
                    // person is edited.
                    transaction = Helpers.UploadP.CopyTemporaryFile(model.Foto.Name, model.Foto.Path, "Gestion/Persona");
                    response.state = transaction.State == TransactionState.Ok;
                    response.message = transaction.Message;
                    if (transaction.State == TransactionState.Failed)
                        return Json(response, JsonRequestBehavior.AllowGet);
                    model.Foto = transaction.Result as Helpers.FileP;
                }

                // Runs whether or not a photo was posted; without one, model.Foto is still null
                // when it reaches the BL.
                transaction = _personaBl.Editar(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-PERSONA_EDITAR")]
        public ActionResult CambiarEstado(CambiarEstadoPersonaViewModel model)
        {
            var response = new ResponseP();
            // There is no ModelState check here, so whatever binds is passed to the BL and its
            // outcome is returned as is.
            var transaction = _personaBl.CambiarEstado(model);
            response.message = transaction.Message;
            response.state = transaction.State == TransactionState.Ok;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarNoUsuario(RequestDT request)
        {
            // Same request and response shape as Listar, but uses ListarNoUsuario and
            // PersonaNoUsuarioViewModel. No permission code is required beyond the class-level
            // attributes.
            var transaction = _personaBl.ListarNoUsuario<PersonaNoUsuarioViewModel>(request);
            var response = new ResponseDT() { error = transaction.Message };
            if (transaction.State == TransactionState.Failed)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult Consultar(long id)
        {
            var response = new ResponseP();
            // Uses true as the second argument, unlike Editar and Detalle.
            var transaction = _personaBl.Consultar<ConsultarPersonaViewModel>(id, true);
            response.state = transaction.State == TransactionState.Ok;
            response.message = transaction.Message;
            response.data = transaction.Result;
            // Only on success is Foto turned into a URL. Url.Content resolves an
            // application-relative path, such as ~/a.jpg under root /, to /a.jpg. Other paths pass
            // through unchanged, and a null photo becomes an empty string so the client always
            // gets a string.
            if (transaction.State == TransactionState.Ok)
                response.data.Foto = response.data.Foto != null ? Url.Content(response.data.Foto) : "";
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ConsultarDocumentos(string filtro)
        {
            var response = new ResponseP();
            // filtro is passed to the BL unchanged. Results are AutoCompletarViewModel items
            // returned in data with the usual state and message.
            var transaction = _personaBl.ConsutarDocumentos<SelraVia.Models.AutoCompletarViewModel>(filtro);
            response.message = transaction.Message;
            response.data = transaction.Result;
            response.state = transaction.State == TransactionState.Ok;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
       
    }
}
