/*
 * Handles listing, creating, viewing, editing and cancelling legalization records and their items,
 * and hands every operation to a LegalizacionBl built from the current session. Page actions
 * return views or partial views. Their dropdowns are filled through a country, department and city
 * cascade from the Pais, Departamento and Ciudad business classes. Form posts and lookups return
 * JSON. Each business call yields a Transaction whose State, Message, Result and RecordsTotal are
 * copied into a ResponseP (state, message, data) or a ResponseDT (error, recordsTotal, data). An
 * Illegal state on a page action becomes an HTTP 500 carrying the transaction's message.
 */
using BL.Produccion;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;
using SelraVia.Areas.Produccion.Models;
using System.Web.Mvc;
using BL.Parametrizacion;

namespace SelraVia.Areas.Produccion.Controllers
{
    /// <summary>
    /// Authorize requires an authenticated user for every action in this controller, and individual
    /// actions add their own HasPermission keys on top of that.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class LegalizacionController:Controller
    {

        /// <summary>
        /// Created once per controller instance and shared by all actions. MVC builds a new
        /// controller for each request, so this object carries the session read for that request.
        /// </summary>
        LegalizacionBl _legalizacionBl;

        public LegalizacionController()
            :base()
        {
            // The session model is read at construction, so the session must already exist when
            // the controller is created. If this call throws, no action runs.
            _legalizacionBl = new LegalizacionBl(Sesion.GetSesionModel());
        }

        /// <summary>
        /// Renders the list page only. The optional id goes to the view as PresupuestoId so the
        /// view can send it back when it asks for rows.
        /// </summary>
        [HasPermission("PRO-LEGALIZACION_LISTAR")]
        public ActionResult Listar(long? id)
        {
            ViewBag.PresupuestoId = id;
            return View();
        }


        /// <summary>
        /// Returns the per-company tax options for the given advance as JSON. state is true only
        /// when the transaction completed, but data and message are sent whatever the outcome.
        /// </summary>
        [HttpPost]
        public ActionResult ListarOpcionesPorEmpresa(long idAnticipo)
        {
            Transaction transaccion = _legalizacionBl.ListarOpcionesPorEmpresa<SelectListItemImpuesto>(idAnticipo);
            ResponseP response = new ResponseP
            {
                data = transaccion.Result,
                state = transaccion.State == TransactionState.Completed,
                message = transaccion.Message
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Feeds the advances grid. The request carries the grid's paging, sort and search
        /// settings, and presupuestoId may be null. On an Illegal transaction only error is filled,
        /// and recordsTotal and data are left unset, so the client gets the message with no rows.
        /// </summary>
        [HttpPost]
        [HasPermission("PRO-LEGALIZACION_LISTAR")]
        public ActionResult ListarAnticipos(RequestDT request, long? presupuestoId)
        {
            var transaccion = _legalizacionBl.ListarAnticipos<ListarAnticipoDesembolsarViewModel>(request, presupuestoId);
            ResponseDT response = new ResponseDT()
            {
                error = transaccion.Message
            };
            if (transaccion.State == TransactionState.Illegal)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the empty creation form. The lookups run in a fixed order because each depends on
        /// the previous selection. Departments use the new model's initial PaisId and cities its
        /// initial DepartamentoId, so both lists reflect whatever defaults the view model sets. Any
        /// Illegal step aborts with a 500 and that step's message.
        /// </summary>
        [HasPermission("PRO-LEGALIZACION_CREAR")]
        public ActionResult Crear()
        {
            LegalizacionViewModel model = new LegalizacionViewModel();

            PaisBl paisbl = new PaisBl();
            Transaction transaccion = paisbl.ListarOpciones<SelectListItem>();

            if (transaccion.State == TransactionState.Illegal)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaccion.Message);
            }
            model.ListaPaises = transaccion.Result;

            DepartamentoBl departamentobl = new DepartamentoBl();
            transaccion = departamentobl.ListarOpcionesPorPais<SelectListItem>(model.PaisId);
            if (transaccion.State == TransactionState.Illegal)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaccion.Message);
            }
            model.ListaDepartamentos = transaccion.Result;

            CiudadBl ciudadbl = new CiudadBl();
            transaccion = ciudadbl.ListarOpcionesPorDepartamento<SelectListItem>(model.DepartamentoId);
            if (transaccion.State == TransactionState.Illegal)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaccion.Message);
            }
            model.ListaCiudades = transaccion.Result;

            // Totals start at zero for a form that has no amounts entered yet.
            model.TotalImpuestos = 0;
            model.Total = 0;

            var impuestoBl = new ImpuestoBl();
            // Withholding options are requested with a fixed argument of 1 rather than the model's
            // PaisId, so they do not follow the country cascade above.
            transaccion = impuestoBl.ListarRetencionesPorPais<SelectListItem>(1);
            if (transaccion.State == TransactionState.Illegal)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaccion.Message);
            }
            model.ListaRetenciones = transaccion.Result;

            return PartialView(model);
        }

        /// <summary>
        /// Form post for a new legalization. An invalid model never reaches the business layer: the
        /// client gets only the message, with state and data left at their defaults. Otherwise the
        /// transaction's state, message and result are returned as JSON.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-LEGALIZACION_CREAR")]
        public ActionResult Crear(LegalizacionViewModel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                var transaccion = _legalizacionBl.Crear<LegalizacionViewModel>(model);
                response.state = transaccion.State == TransactionState.Completed;
                response.message = transaccion.Message;
                response.data = transaccion.Result;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Looks up one tax's company-specific data for an advance. Both ids pass unchanged to the
        /// business layer, and the Transaction is mapped to ResponseP as in the other JSON
        /// endpoints.
        /// </summary>
        [HttpPost]
        public ActionResult ConsultarImpuestosEmpresa(long anticipoId,long impuestoId)
        {
            Transaction transaccion = _legalizacionBl.ConsultarImpuestosEmpresa<ImpuestosEmpresaViewModel>(anticipoId, impuestoId);
            ResponseP response = new ResponseP
            {
                message = transaccion.Message,
                state = transaccion.State == TransactionState.Completed,
                data = transaccion.Result
            };
            if (transaccion.State == TransactionState.Illegal)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Passes the raw retenciones string straight to ImpuestoBl.ListarRetencionesEmpresa, which
        /// does any parsing. This action builds its own ImpuestoBl instead of using the
        /// session-based field.
        /// </summary>
        [HttpPost]
        public ActionResult RetencionesEmpresa(string retenciones)
        {
            ImpuestoBl blimpuesto = new ImpuestoBl();
            Transaction transaccion = blimpuesto.ListarRetencionesEmpresa<RetencionesEmpresaViewModel>(retenciones);
            ResponseP response = new ResponseP
            {
                message = transaccion.Message,
                state = transaccion.State == TransactionState.Completed,
                data = transaccion.Result
            };
            if (transaccion.State == TransactionState.Illegal)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// POST overload of Listar that returns the legalizations grid rows. Id may be null and is
        /// passed through with the grid request. Illegal results are handled as in ListarAnticipos:
        /// only error is set.
        /// </summary>
        [HttpPost]
        [HasPermission("PRO-LEGALIZACION_LISTAR")]
        public ActionResult Listar(long? Id, RequestDT request)
        {
            var transaccion = _legalizacionBl.Listar<ListarLegalizacionesViewModel>(Id, request);
            ResponseDT response = new ResponseDT()
            {
                error = transaccion.Message
            };
            if (transaccion.State == TransactionState.Illegal)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Shows the detail of one legalization. The model created first is replaced by the
        /// transaction's result, so the view receives whatever the business layer returned whenever
        /// the state is not Illegal.
        /// </summary>
        [HasPermission("PRO-LEGALIZACION_CONSULTAR")]
        public ActionResult Consultar(long legalizacionId)
        {
            ConsultarDetalleLegalizacionViewModel model = new ConsultarDetalleLegalizacionViewModel();
            var transaccion = _legalizacionBl.ConsultarDetalle<ConsultarDetalleLegalizacionViewModel>(legalizacionId);
            if (transaccion.State == TransactionState.Illegal)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaccion.Message);

            model = transaccion.Result;

            return PartialView(model);
        }

        /// <summary>
        /// Pages the items of one legalization for the detail view's grid. It uses the same error,
        /// recordsTotal and data mapping as the other grid endpoints.
        /// </summary>
        [HasPermission("PRO-LEGALIZACION_CONSULTAR")]
        [HttpPost]      
        public ActionResult ListarItemDetalle(long legalizacionId, RequestDT request)
        {
            var transaccion = _legalizacionBl.ListarItemDetalle<ListarItemLegalizacionDetalleViewModel>(legalizacionId,request);
            ResponseDT response = new ResponseDT()
            {
                error = transaccion.Message
            };

            if (transaccion.State == TransactionState.Illegal)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cancels a single item of a legalization. Both ids go to the business layer together, and
        /// the outcome is reported through state and message.
        /// </summary>
        [HttpPost]
        [HasPermission("PRO-LEGALIZACION_CANCELAR")]
        public ActionResult CancelarItem(long legalizacionId, long legaliacionItemId)
        {
            Transaction transaccion = _legalizacionBl.CancelarItem(legalizacionId, legaliacionItemId);
            ResponseP response = new ResponseP
            {
                message = transaccion.Message,
                state = transaccion.State == TransactionState.Completed,
                data = transaccion.Result
            };
            if (transaccion.State == TransactionState.Illegal)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// estado is passed unchanged to LegalizacionBl.Cancelar, which decides what true and false
        /// mean. The response follows the usual ResponseP mapping.
        /// </summary>
        [HttpPost]
        [HasPermission("PRO-LEGALIZACION_CANCELAR")]
        public ActionResult Cancelar(long legalizacionId, bool estado)
        {
            Transaction transaccion = _legalizacionBl.Cancelar(legalizacionId, estado);
            ResponseP response = new ResponseP
            {
                message = transaccion.Message,
                state = transaccion.State == TransactionState.Completed,
                data = transaccion.Result
            };
            if (transaccion.State == TransactionState.Illegal)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Renders a page that gets only the advance and legalization ids through ViewBag.
        /// </summary>
        [HasPermission("PRO-LEGALIZACION_CANCELAR")]
        public ActionResult ConsultarItemAEditar(long idPresupuesto, long idLegalizacion, long idAnticipo)
        {
            ViewBag.IdAnticipo = idAnticipo;
            ViewBag.IdLegalizacion = idLegalizacion;
            return View();
        }

        /// <summary>
        /// Loads the legalization first because its PaisId and DepartamentoId drive the department
        /// and city lists that follow. The lookups then fill the same cascade as Crear, plus the
        /// tax options for this legalization. Any Illegal step returns a 500 with that step's
        /// message.
        /// </summary>
        [HasPermission("PRO-LEGALIZACION_CANCELAR")]
        public ActionResult Editar(long id)
        {
            var Transaccion = _legalizacionBl.Consultar<EditarLegalizacionViewModel>(id);

            if (Transaccion.State == TransactionState.Illegal)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, Transaccion.Message);
            }

            var result = Transaccion.Result;

            PaisBl objCiudadBl = new PaisBl();
            Transaccion = objCiudadBl.ListarOpciones<SelectListItem>();
            if (Transaccion.State == TransactionState.Illegal)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, Transaccion.Message);
            }

            result.ListaPaises = Transaccion.Result;

            DepartamentoBl deptoBl = new DepartamentoBl();
            Transaccion = deptoBl.ListarOpcionesPorPais<SelectListItem>(result.PaisId);
            if (Transaccion.State == TransactionState.Illegal)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, Transaccion.Message);
            }

            result.ListaDepartamentos = Transaccion.Result;

            CiudadBl ciudadbl = new CiudadBl();
            Transaccion = ciudadbl.ListarOpcionesPorDepartamento<SelectListItem>(result.DepartamentoId);

            if (Transaccion.State == TransactionState.Illegal)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, Transaccion.Message);
            }

            result.ListaCiudades = Transaccion.Result;


            // Tax options are fetched for this legalization's id rather than from ImpuestoBl as in
            // Crear.
            Transaccion = _legalizacionBl.ListarOpcionesImpuestos<SelectListItem>(id);
            if (Transaccion.State == TransactionState.Illegal)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, Transaccion.Message);
            }

            result.ListaImpuestos = Transaccion.Result;



            return PartialView(result);
        }


        /// <summary>
        /// Saves edits with the same ModelState gate as Crear. Only state and message are returned;
        /// data is never set.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-LEGALIZACION_CANCELAR")]
        public ActionResult Editar(EditarLegalizacionViewModel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var Transaccion = _legalizacionBl.Editar(model);
                response.state = Transaccion.State == TransactionState.Completed;
                response.message = Transaccion.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Prepares the add-item form for an existing legalization. The active legalized total and
        /// the advance value are read first through static calls that return plain decimals, so
        /// they are not checked for an Illegal state like the lookups below. Both figures are
        /// placed on the model for the form.
        /// </summary>
        [HasPermission("PRO-LEGALIZACION_CREAR")]
        public ActionResult CrearItem(long legalizacionId,long anticipoId)
        {
            LegalizacionViewModel model = new LegalizacionViewModel();

            decimal totalLegalizacion = LegalizacionBl.ConsultarTotalLegalizacionActivas(anticipoId);
            decimal valorAnticipo = AnticipoBl.ConsultarValorAnticipo(anticipoId);


            PaisBl paisbl = new PaisBl();
            Transaction transaccion = paisbl.ListarOpciones<SelectListItem>();

            if (transaccion.State == TransactionState.Illegal)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaccion.Message);
            }
            model.ListaPaises = transaccion.Result;

            DepartamentoBl departamentobl = new DepartamentoBl();
            transaccion = departamentobl.ListarOpcionesPorPais<SelectListItem>(model.PaisId);
            if (transaccion.State == TransactionState.Illegal)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaccion.Message);
            }
            model.ListaDepartamentos = transaccion.Result;

            CiudadBl ciudadbl = new CiudadBl();
            transaccion = ciudadbl.ListarOpcionesPorDepartamento<SelectListItem>(model.DepartamentoId);
            if (transaccion.State == TransactionState.Illegal)
            {
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaccion.Message);
            }
            model.ListaCiudades = transaccion.Result;

            model.TotalImpuestos = 0;
            model.Total = 0;


            // Carries the parent legalization id into the form so that the POST of CrearItem adds
            // the item to it.
            model.LegalizacionId = legalizacionId;
            model.TotalLegalizado = totalLegalizacion;

            model.TotalAnticipo = valorAnticipo;

            return PartialView(model);
        }


        /// <summary>
        /// Form post for a new item. Validation and the JSON mapping are the same as in Crear, but
        /// the business call is CrearItem.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-LEGALIZACION_CREAR")]
        public ActionResult CrearItem(LegalizacionViewModel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                var transaccion = _legalizacionBl.CrearItem<LegalizacionViewModel>(model);
                response.state = transaccion.State == TransactionState.Completed;
                response.message = transaccion.Message;
                response.data = transaccion.Result;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Asks the business layer to create a new version of the given legalization and returns
        /// its result, state and message as JSON.
        /// </summary>
        [HttpPost]
        [HasPermission("PRO-LEGALIZACION_CREAR")]
        public ActionResult CrearVersion(long LegalizacionId)
        {
            Transaction transaccion = _legalizacionBl.CrearVersionLegalizacion<LegalizacionesAnticipoViewModel>(LegalizacionId);
            ResponseP response = new ResponseP
            {
                message = transaccion.Message,
                state = transaccion.State == TransactionState.Completed,
                data = transaccion.Result
            };
            if (transaccion.State == TransactionState.Illegal)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
