/*
 * Serves the pages and JSON endpoints for managing the taxes linked to a company: listing,
 * creating, editing and deleting them, plus lookups used by other screens. Most work is delegated
 * to one EmpresaImpuestoBl built with the session model, and each result comes back as a
 * Transaction whose State and Message the actions turn into either a ResponseDT, a table-style
 * payload with recordsTotal and data, or a ResponseP with state, message and data. GET actions
 * render views or partial views, with dropdown options placed in ViewBag. POST actions check the
 * id and model state before calling the business layer.
 */
#region

using BL.Gestion;
using BL.General;
using BL.Parametrizacion;
using SelraVia.Areas.Gestion.Models;
using System.Collections.Generic;
using System.Web.Mvc;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;

#endregion

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class EmpresaImpuestoController : Controller
    {
        /// <summary>
        /// Shared by every action. It is built once per controller instance, so it carries whatever
        /// session model existed when the controller was created.
        /// </summary>
        private readonly EmpresaImpuestoBl _empresaImpuestoBl;

        public EmpresaImpuestoController()
        {
            _empresaImpuestoBl = new EmpresaImpuestoBl(Sesion.GetSesionModel());
        }

        [HasPermission("GES-EMPRESA_IMPUESTO_LISTAR")]
        public ActionResult Listar(long id)
        {
            // Only renders the page around the company id. The rows are fetched afterwards by the
            // POST overload.
            ListarEmpresaImpuestosViewModel model = new ListarEmpresaImpuestosViewModel { EmpresaId = id };

            return View(model);
        }

        [HttpPost]
        [HasPermission("GES-EMPRESA_IMPUESTO_LISTAR")]
        public ActionResult Listar(long? id, RequestDT request)
        {
            // A missing id ends with 404 before the business layer is called.
            if (!id.HasValue) return new HttpStatusCodeResult(404);

            var transaction = _empresaImpuestoBl.Listar<EmpresaImpuestoViewModel>(id.Value, request);

            // The error field gets Message whatever the outcome, so a successful call still passes
            // along any message the business layer set.
            ResponseDT response = new ResponseDT
            {
                error = transaction.Message
            };

            // On Error, recordsTotal and data keep their defaults and only the message reaches the
            // client.
            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-EMPRESA_IMPUESTO_CREAR")]
        public ActionResult Crear(long id)
        {
            var empresaBl = new EmpresaBl();
            // The company's country id decides which taxes are offered in the dropdown.
            var transaction = empresaBl.ConsultarPaisPorId(id);
            var paisId = transaction.Result;
            var listaMonedasOrigen = new List<SelectListItem>();
            var listaMonedasDestino = new List<SelectListItem>();
            var crearEmpresaImpuestoViewModel = new CrearEmpresaImpuestoViewModel
            {
                EmpresaId = id
            };

            var impuestoBl = new ImpuestoBl();
            transaction = impuestoBl.ListarOpcionesRentablesPorPais<SelectListItem>(paisId);
            // If the lookup fails, an empty list is used so the view still renders an empty
            // dropdown.
            ViewBag.ListaImpuestosRentables = (transaction.State == TransactionState.Ok) ? transaction.Result : listaMonedasOrigen;

            var imppPeriocidadPagoBl = new ImpuestoPeriocidadPagoBl();
            transaction = imppPeriocidadPagoBl.ListarOpciones<SelectListItem>();
            ViewBag.ListaPeriocidadPago = (transaction.State == TransactionState.Ok) ? transaction.Result : listaMonedasDestino;

            ViewBag.PaisId = paisId;

            return PartialView(crearEmpresaImpuestoViewModel);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_IMPUESTO_CREAR")]
        public ActionResult Crear(long? id, CrearEmpresaImpuestoViewModel model)
        {
            var transaction = new Transaction();
            var response = new ResponseP();

            // A missing company id gives 404; the model is not looked at.
            if (!id.HasValue) return new HttpStatusCodeResult(404);

            if (!ModelState.IsValid)
            {
                // Only the message is set, so state keeps its default value on validation failure.
                response.message = "Debes diligenciar el formulario correctamente.";
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            transaction = _empresaImpuestoBl.Crear<CrearEmpresaImpuestoViewModel>(id.Value, model);

            response.state = transaction.State == TransactionState.Ok;
            response.message = transaction.Message;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-EMPRESA_IMPUESTO_EDITAR")]
        public ActionResult Editar(long id)
        {
            // Here id is the tax link's own id, not the company id used by Crear.
            var transaction = _empresaImpuestoBl.Consultar<EditarEmpresaImpuestoViewModel>(id);
            var listaMonedasOrigen = new List<SelectListItem>();
            var model = new EditarEmpresaImpuestoViewModel();

            if (transaction.State == TransactionState.Ok)
            {
                model = transaction.Result;
            }
            else
            {
                // On failure the error goes into ModelState and the view receives an empty model.
                ModelState.AddModelError("Error", transaction.Message);
            }

            var impppPeriocidadPagoBl = new ImpuestoPeriocidadPagoBl();
            transaction = impppPeriocidadPagoBl.ListarOpciones<SelectListItem>();
            // Falls back to an empty option list, as Crear does.
            ViewBag.ListaPeriocidadPago = (transaction.State == TransactionState.Ok) ? transaction.Result : listaMonedasOrigen;

            return PartialView(model);
        }

        [HttpPost]
        [HasPermission("GES-EMPRESA_IMPUESTO_LISTAR")]
        public ActionResult ListarCorreos(RequestDT request, long id)
        {
            var transaction = _empresaImpuestoBl.ListarOpcionesCorreosNotificacionPorEmpresaImpuestoId<SelectListItem>(id);

            ResponseDT response = new ResponseDT
            {
                error = transaction.Message
            };

            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            var listaEmails = transaction.Result;
            // The total is the size of the returned list, or 0 when it is null. The request's
            // paging values are not used.
            response.recordsTotal = listaEmails != null ? listaEmails.Count : 0;
            response.data = listaEmails;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_IMPUESTO_EDITAR")]
        public ActionResult Editar(EditarEmpresaImpuestoViewModel model)
        {
            var transaction = new Transaction();
            var response = new ResponseP();

            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            
            // Reads the current stored state of this tax link, returned as an option whose Value
            // is checked below.
            transaction = _empresaImpuestoBl.ConsultarEstadoEmpresaImpuesto<SelectListItem>(model);
            response.message = transaction.Message;
            if (transaction.State == TransactionState.Ok)
            {
                var editado = "";
                // For example, a stored Value of "0" with model.Estado true makes editado
                // "validar". Any other combination passes an empty string to Editar.
                if (transaction.Result.Value == "0" && model.Estado)
                {
                    editado = "validar";
                }

                transaction = _empresaImpuestoBl.Editar<EditarEmpresaImpuestoViewModel>(model, editado);

                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }

            // If the state lookup did not return Ok, Editar is skipped and the client gets that
            // lookup's message.
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("GES-EMPRESA_IMPUESTO_ELIMINAR")]
        public ActionResult Eliminar(long? id)
        {
            if (!id.HasValue) return new HttpStatusCodeResult(404);

            var transaction = _empresaImpuestoBl.Eliminar<EliminarEmpresaImpuestoViewModel>(id.Value);
            // Any state other than Error returns the raw Result as JSON, without wrapping it in a
            // ResponseP.
            if (transaction.State != TransactionState.Error)
            {
                return Json(transaction.Result, JsonRequestBehavior.AllowGet);
            }
            // On Error, the business message becomes the HTTP status description of a 500.
            return new HttpStatusCodeResult(500, transaction.Message);
        }

        [HttpPost]
        public ActionResult ConsultarImpuestoPorEmpresa(long id)
        {
            Transaction transaction = _empresaImpuestoBl.ConsultarImpuestoPorEmpresa<ConsultarImpuestoPorEmpresaViewModel>(id);
            // The response is built before the state check, but it is only sent when the call did
            // not fail.
            ResponseP response = new ResponseP
            {
                state = transaction.State == TransactionState.Ok,
                data = transaction.Result
            };
            if (transaction.State != TransactionState.Error)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return new HttpStatusCodeResult(500, transaction.Message);
            }
        }

        [HttpPost]
        public ActionResult ListarOpcionesPorEmpresa(long id)
        {
            // Options use SelectListItemImpuesto, not the plain SelectListItem used elsewhere.
            var transaction = _empresaImpuestoBl.ListarOpcionesPorEmpresa<SelectListItemImpuesto>(id);

            var response = new ResponseP
            {
                data = transaction.Result,
                state = transaction.State == TransactionState.Ok,
                message = transaction.Message
            };

            // Unlike the other lookups, this returns JSON even when the call failed, with state
            // false and the business message.
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
