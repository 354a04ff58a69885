/*
 * Serves a company's catalogue at three levels, groups, subgroups and items, as MVC actions that
 * all hand their work to one shared TarifarioBl. Every business call returns a Transaction, whose
 * State, Message and Result are turned into one of four replies: a view whose ModelState carries
 * the message, grid JSON (ResponseDT), ResponseP JSON for lookups, or an HTTP status code. GET
 * form actions load dropdown lists into ViewBag before rendering a partial view. POST form actions
 * validate the model, call the business layer, and then reload those same ViewBag lists, because
 * the partial view is rendered again in both the success and the failure case.
 */
using BL.Gestion;
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Models;

using System;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class TarifarioController : Controller
    {
        /// <summary>
        /// Built once in the constructor and used by every action of this controller instance, so
        /// no action creates its own TarifarioBl.
        /// </summary>
        readonly TarifarioBl _tarifarioBl;

        public TarifarioController()
        {
            _tarifarioBl = new TarifarioBl();
        }

        #region Index

        /// <summary>
        /// Only wraps the company id from the route into the view model; the page itself fetches
        /// nothing.
        /// </summary>
        [HasPermission("GES-TARIFARIO_MENU")]
        public ActionResult Menu(long id)
        {
            var model = new TarifarioViewModel { EmpresaId = id };
            return View(model);
        }

        #endregion

        #region Grupo

        [HasPermission("GES-TARIFARIOGRUPO_LISTAR")]
        public ActionResult ListarGrupo(long id)
        {
            var model = new TarifarioViewModel { EmpresaId = id };
            return View(model);
        }

        [HttpPost, HasPermission("GES-TARIFARIOGRUPO_LISTAR")]
        public ActionResult ListarGrupo(long? id, RequestDT request)
        {
            // A missing id ends the request with 404 before the business layer is called.
            if (!id.HasValue) return new HttpStatusCodeResult(404);
            var transaction = _tarifarioBl.ConsultarGrupoTarifario<ListarTarifarioGrupoViewModel>(id.GetValueOrDefault(), request);
            // The message is copied before the state check, so an Error reply carries only the
            // error text and leaves recordsTotal and data at their defaults.
            ResponseDT responseDt = new ResponseDT() { error = transaction.Message };

            // Errors are still sent as JSON with a normal status, so the client reads the failure
            // from the error field rather than from the HTTP status.
            if (transaction.State == TransactionState.Error) return Json(responseDt, JsonRequestBehavior.AllowGet);
            responseDt.recordsTotal = transaction.RecordsTotal;
            responseDt.data = transaction.Result;
            return Json(responseDt, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-TARIFARIOGRUPO_CREAR")]
        public ActionResult CrearGrupo(long id)
        {
            var model = new CrearTarifarioGrupoViewModel { EmpresaId = id };
           
            return PartialView(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-TARIFARIOGRUPO_CREAR")]
        public ActionResult CrearGrupo(long? id, CrearTarifarioGrupoViewModel model)
        {
            if (!ModelState.IsValid)
            {
                // A form-level message under the key "Error"; adding any model error also keeps
                // ModelState.IsValid false while the partial view is rendered.
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            }
            else
            {
                // The id is checked only after validation passes, so an invalid form with no id
                // still gets the partial view back instead of 404.
                if (!id.HasValue) return new HttpStatusCodeResult(404);
                var transaction = _tarifarioBl.CrearGrupoTarifario<CrearTarifarioGrupoViewModel>(id.GetValueOrDefault(), model);
                // Every state other than Error is reported under the key "Success", so the view
                // tells the outcome apart by key, not by ModelState validity.
                var reference = transaction.State == TransactionState.Error ? "Error" : "Success";
                ModelState.AddModelError(reference, transaction.Message);
            }
            return PartialView(model);
        }

        [HasPermission("GES-TARIFARIOGRUPO_EDITAR")]
        public ActionResult EditarGrupo(long id)
        {
            // The GET edit form first loads the group by its id; the model only replaces the empty
            // instance when the state is exactly OK.
            var transaction = _tarifarioBl.ConsultarTarifarioGrupoPorId<EditarTarifarioGrupoViewModel>(id);
            var model = new EditarTarifarioGrupoViewModel();

            if (transaction.State == TransactionState.OK)
            {
                model = transaction.Result;

            }
            else
            {
                // On failure the partial view is rendered from an empty
                // EditarTarifarioGrupoViewModel that carries the error message.
                ModelState.AddModelError("Error", transaction.Message);
            }

            return PartialView(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-TARIFARIOGRUPO_EDITAR")]
        public ActionResult EditarGrupo(EditarTarifarioGrupoViewModel model)
        {
            if (!ModelState.IsValid)
            {
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            }
            else
            {
                
                // The subgroup and item list types are passed to EditarTarifarioGrupo as its type
                // arguments, in this order.
                var transaction = _tarifarioBl.EditarTarifarioGrupo<ListarTarifarioSubGrupoViewModel, ListarTarifarioItemViewModel>(model);
                var reference = transaction.State == TransactionState.Error ? "Error" : "Success";

                ModelState.AddModelError(reference, transaction.Message);
            }


            return PartialView(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-TARIFARIOGRUPO_ELIMINAR")]
        public ActionResult EliminarGrupo(long? id)
        {
            if (!id.HasValue) return new HttpStatusCodeResult(404);
            var transaction = _tarifarioBl.EliminarTarifarioGrupoPorId<EliminarTarifarioGrupoViewModel>(id.Value);
            // Delete replies with the result as JSON unless the state is Error, in which case it
            // returns 500 with the message as the status description. The cast to ActionResult is
            // there so both branches of the conditional have the same type.
            return transaction.State != TransactionState.Error ? Json(transaction.Result, JsonRequestBehavior.AllowGet) : new HttpStatusCodeResult(500, transaction.Message) as ActionResult;
        }

        [HttpPost, HasPermission("GES-TARIFARIOGRUPO_LISTAR")]
        public ActionResult ListarGrupoPorEmpresa(long? id,string term)
        {
            if (!id.HasValue) return new HttpStatusCodeResult(404);
            // The term is the text typed so far. The reply wraps message, result and a state flag
            // that is true only when the state is OK.
            var transaction = _tarifarioBl.ConsultarListaGrupoTarifarioPorEmpresa<AutoCompletarViewModel>(id.GetValueOrDefault(),term);
            var response = new ResponseP
            {
                message = transaction.Message,
                state = transaction.State == TransactionState.OK,
                data = transaction.Result
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region SubGrupo

        [HasPermission("GES-TARIFARIOSUBGRUPO_LISTAR")]
        public ActionResult ListarSubGrupo(long id)
        {
            var model = new TarifarioViewModel { EmpresaId = id };
            return View(model);
        }

        [HttpPost, HasPermission("GES-TARIFARIOSUBGRUPO_LISTAR")]
        public ActionResult ListarSubGrupo(long? id, RequestDT request)
        {
            if (!id.HasValue) return new HttpStatusCodeResult(404);
            var transaction = _tarifarioBl.ConsultarSubGrupoTarifario<ListarTarifarioSubGrupoViewModel>(id.GetValueOrDefault(), request);
            ResponseDT responseDt = new ResponseDT() { error = transaction.Message };

            if (transaction.State == TransactionState.Error) return Json(responseDt, JsonRequestBehavior.AllowGet);
            responseDt.recordsTotal = transaction.RecordsTotal;
            responseDt.data = transaction.Result;
            return Json(responseDt, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-TARIFARIOSUBGRUPO_CREAR")]
        public ActionResult CrearSubGrupo(long id)
        {
            var model = new CrearTarifarioSubGrupoViewModel { EmpresaId = id };
            // The group dropdown for the company has to be in ViewBag before the partial view
            // renders; its state is not checked, so a failure leaves the list as whatever Result
            // holds.
            var transaction = _tarifarioBl.ConsultarListaGrupoTarifario<SelectListItem>(id);
            ViewBag.ListaGrupoTarifarios = transaction.Result;
            return PartialView(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-TARIFARIOSUBGRUPO_CREAR")]
        public ActionResult CrearSubGrupo(long? id, CrearTarifarioSubGrupoViewModel model)
        {
            Transaction transaction;
            if (!ModelState.IsValid)
            {
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            }
            else
            {

                // On the valid path a missing id returns 404 here. On the invalid path execution
                // falls through to the refill below with the nullable id as it came.
                if (!id.HasValue) return new HttpStatusCodeResult(404);
                transaction = _tarifarioBl.CrearSubGrupoTarifario<CrearTarifarioSubGrupoViewModel>(id.GetValueOrDefault(), model);
                var reference = transaction.State == TransactionState.Error ? "Error" : "Success";
                ModelState.AddModelError(reference, transaction.Message);
            }
     
            // The group list is reloaded on both paths, because the re-rendered partial view needs
            // the dropdown again after the post.
            transaction = _tarifarioBl.ConsultarListaGrupoTarifario<SelectListItem>(id);
            ViewBag.ListaGrupoTarifarios = transaction.Result;
            return PartialView(model);
        }

        [HasPermission("GES-TARIFARIOSUBGRUPO_EDITAR")]
        public ActionResult EditarSubGrupo(long id)
        {
            var transaction = _tarifarioBl.ConsultarTarifarioSubGrupoPorId<EditarTarifarioSubGrupoViewModel>(id);
            var model = new EditarTarifarioSubGrupoViewModel();

            // Here only Error stops the action, unlike the group edit, where anything but OK
            // counts as failure.
            if (transaction.State == TransactionState.Error)
            {
                ModelState.AddModelError("Error", transaction.Message);
                return PartialView(model);
            }
            model = transaction.Result;
            // The company for the group list comes from the loaded subgroup, so this must run
            // after model is replaced by transaction.Result.
            transaction = _tarifarioBl.ConsultarListaGrupoTarifario<SelectListItem>(model.EmpresaId);
            ViewBag.ListaGrupoTarifarios = transaction.Result;
            return PartialView(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-TARIFARIOSUBGRUPO_EDITAR")]
        public ActionResult EditarSubGrupo(EditarTarifarioSubGrupoViewModel model)
        {
            Transaction transaction;
            if (!ModelState.IsValid)
            {
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            }
            else
            {
                
                // The item list type is passed to EditarTarifarioSubGrupo as its type argument.
                transaction = _tarifarioBl.EditarTarifarioSubGrupo<ListarTarifarioItemViewModel>(model);
                var reference = transaction.State == TransactionState.Error ? "Error" : "Success";

                ModelState.AddModelError(reference, transaction.Message);
            }

            // After the post the group list is rebuilt from the EmpresaId sent back with the form,
            // so that field must travel with the form.
            transaction = _tarifarioBl.ConsultarListaGrupoTarifario<SelectListItem>(model.EmpresaId);
            ViewBag.ListaGrupoTarifarios = transaction.Result;
            return PartialView(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-TARIFARIOSUBGRUPO_ELIMINAR")]
        public ActionResult EliminarSubGrupo(long? id)
        {
            if (!id.HasValue) return new HttpStatusCodeResult(404);
            var transaction = _tarifarioBl.EliminarTarifarioSubGrupoPorId<EliminarTarifarioSubGrupoViewModel>(id);
            return transaction.State != TransactionState.Error ? Json(transaction.Result, JsonRequestBehavior.AllowGet) : new HttpStatusCodeResult(500, transaction.Message) as ActionResult;
        }

        #endregion

        #region Items

        [HasPermission("GES-TARIFARIOITEM_LISTAR")]
        public ActionResult ListarItem(long id)
        {
            var model = new TarifarioViewModel { EmpresaId = id };
            return View(model);
        }

        [HttpPost, HasPermission("GES-TARIFARIOITEM_LISTAR")]
        public ActionResult ListarItem(long? id, RequestDT request)
        {
            if (!id.HasValue) return new HttpStatusCodeResult(404);
            var transaction = _tarifarioBl.ConsultarItemTarifario<ListarTarifarioItemViewModel>(id.GetValueOrDefault(), request);
            ResponseDT responseDt = new ResponseDT() { error = transaction.Message };

            if (transaction.State == TransactionState.Error) return Json(responseDt, JsonRequestBehavior.AllowGet);
            responseDt.recordsTotal = transaction.RecordsTotal;
            responseDt.data = transaction.Result;
            return Json(responseDt, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-TARIFARIOITEM_CREAR")]
        public ActionResult CrearItem(long id)
        {
            // The item form needs the company's country to offer tax options; EmpresaBl is built
            // with a null argument and asked for the country by company id.
            EmpresaBl empresaBl = new EmpresaBl(null);
            var transaction = empresaBl.ConsultarPaisPorId(id);
            var pais = transaction.Result;
            // Item view models hold the company id in GesEmpresaId, not EmpresaId as the group and
            // subgroup models do.
            var model = new CrearTarifarioItemViewModel { GesEmpresaId = id };
            transaction = _tarifarioBl.ConsultarListaGrupoTarifario<SelectListItem>(id);
            ViewBag.ListaGrupoTarifarios = transaction.Result;

            ImpuestoBl impuestoBl = new ImpuestoBl();
            // The cast to dynamic puts off overload resolution of ListarOpcionesOrdenablesPorPais
            // until run time, where it is resolved on the actual type of the country result.
            transaction = impuestoBl.ListarOpcionesOrdenablesPorPais<SelectListItem>((dynamic)pais);
            ViewBag.ListaImpuestosOrdenables = transaction.Result;

            return PartialView(model);
        }

        /// <summary>
        /// No permission attribute is set here. A missing group id gets a JSON null instead of 404,
        /// and the same call fills the subgroup list in the GET item edit.
        /// </summary>
        [HttpPost]
        public ActionResult ListaSubgruposPorGrupos(long? id)
        { 
            if (!id.HasValue)
            {
                return Json(null, JsonRequestBehavior.AllowGet);
            }

            var transaction = _tarifarioBl.ConsultarSubgruposPorGrupos<SelectListItem>(id.GetValueOrDefault());
            return Json(transaction.Result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-TARIFARIOITEM_CREAR")]
        public ActionResult CrearItem(long? id, CrearTarifarioItemViewModel model)
        {
            // Unlike the group and subgroup creates, the id is checked before validation, because
            // the refill below needs id.Value.
            if (!id.HasValue) return new HttpStatusCodeResult(404);
            Transaction transaction;
            if (!ModelState.IsValid)
            {
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            }
            else
            {
                transaction = _tarifarioBl.CrearItemTarifario(model);
                var reference = transaction.State == TransactionState.Error ? "Error" : "Success";
                ModelState.AddModelError(reference, transaction.Message);
            }
            // After saving, the country, group and tax lists are reloaded in that order, since the
            // tax list depends on the country lookup.
            EmpresaBl empresaBl = new EmpresaBl(null);
            transaction = empresaBl.ConsultarPaisPorId(id.Value);
            var pais = transaction.Result;
            transaction = _tarifarioBl.ConsultarListaGrupoTarifario<SelectListItem>(id);
            ViewBag.ListaGrupoTarifarios = transaction.Result;

            ImpuestoBl impuestoBl = new ImpuestoBl();
            transaction = impuestoBl.ListarOpcionesOrdenablesPorPais<SelectListItem>((dynamic)pais);
            ViewBag.ListaImpuestosOrdenables = transaction.Result;

            return PartialView(model);
        }

        [HasPermission("GES-TARIFARIOITEM_EDITAR")]
        public ActionResult EditarItem(long id)
        {
            var transaction = _tarifarioBl.ConsultarTarifarioItemPorId<EditarTarifarioItemViewModel>(id);
            var model = new EditarTarifarioItemViewModel();
            if (transaction.State == TransactionState.Error)
            {
                ModelState.AddModelError("Error", transaction.Message);
                return PartialView(model);
            }
            model = transaction.Result;
            
            // The GET edit fills three lists from the loaded item: groups by GesEmpresaId,
            // subgroups by GrupoId, and taxes by ParPaisId.
            transaction = _tarifarioBl.ConsultarListaGrupoTarifario<SelectListItem>(model.GesEmpresaId);
            ViewBag.ListaGrupoTarifarios = transaction.Result;

            transaction = _tarifarioBl.ConsultarSubgruposPorGrupos<SelectListItem>(model.GrupoId);
            ViewBag.ListaSubgruposPorGrupos = transaction.Result;

            ImpuestoBl impuestoBl = new ImpuestoBl();
            // The stored ParPaisId is used directly, so no company-to-country lookup is needed
            // here, unlike in the create actions and the POST edit.
            transaction = impuestoBl.ListarOpcionesOrdenablesPorPais<SelectListItem>(model.ParPaisId);
            ViewBag.ListaImpuestosOrdenables = transaction.Result;
            return PartialView(model);
        }

       [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-TARIFARIOITEM_EDITAR")]
        public ActionResult EditarItem(EditarTarifarioItemViewModel model)
        {
            Transaction transaction;

            if (!ModelState.IsValid)
            {
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            }
            else
            {
                transaction = _tarifarioBl.EditarTarifarioItem(model);
                var reference = transaction.State == TransactionState.Error ? "Error" : "Success";

                ModelState.AddModelError(reference, transaction.Message);
            }

            // After the post, the country is looked up again from GesEmpresaId rather than taken
            // from the posted ParPaisId.
            EmpresaBl empresaBl = new EmpresaBl(null);
            transaction = empresaBl.ConsultarPaisPorId(model.GesEmpresaId);
            var pais = transaction.Result;
            transaction = _tarifarioBl.ConsultarListaGrupoTarifario<SelectListItem>(model.GesEmpresaId);
            ViewBag.ListaGrupoTarifarios = transaction.Result;

            ImpuestoBl impuestoBl = new ImpuestoBl();
            transaction = impuestoBl.ListarOpcionesOrdenablesPorPais<SelectListItem>((dynamic)pais);
            ViewBag.ListaImpuestosOrdenables = transaction.Result;
            return PartialView(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-TARIFARIOITEM_ELIMINAR")]
        public ActionResult EliminarItem(long? id)
        {
            if (!id.HasValue) return new HttpStatusCodeResult(404);
            // The nullable id is passed as is; it has already been confirmed non-null above.
            var transaction = _tarifarioBl.EliminarTarifarioItemPorId<EliminarTarifarioItemViewModel>(id);
            return transaction.State != TransactionState.Error ? Json(transaction.Result, JsonRequestBehavior.AllowGet) : new HttpStatusCodeResult(500, transaction.Message) as ActionResult;
        }

        [HttpPost]
        public ActionResult ListarItemPorGrupo(long? id, string term, long? clienteId)
        {
            // clienteId is optional and passed through to the business lookup together with the
            // group id and the search term.
            if (!id.HasValue) return new HttpStatusCodeResult(404);
            var transaction = _tarifarioBl.ConsultarListaItemsTarifarioPorGrupo<AutoCompletarViewModel>(id.GetValueOrDefault(),term, clienteId);
            var response = new ResponseP
            {
                message = transaction.Message,
                state = transaction.State == TransactionState.OK,
                data = transaction.Result
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ConsultarItemPorId(long id)
        {
            // Loads a single item as ConsultarTarifarioItemPorIdViewModel for client-side use
            // rather than for the edit form.
            var transaction = _tarifarioBl.ConsultarTarifarioItemPorId<ConsultarTarifarioItemPorIdViewModel>(id);
            var response = new ResponseP
            {
                message = transaction.Message
            };
            // state is only set to true on OK and otherwise keeps the bool default false, while
            // data is assigned whatever the state.
            if (transaction.State == TransactionState.OK) response.state = true;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarProveedoresPorTarifario(long? id)
        {
            if (!id.HasValue)
            {
                // A missing id gets a JSON null, not a ResponseP, so callers must handle both
                // shapes.
                return Json(null, JsonRequestBehavior.AllowGet);
            }

            var transaction = _tarifarioBl.ConsultarListaProveedoresPorTarifario<SelectListItem>(id.GetValueOrDefault());
            var response = new ResponseP
            {
                message = transaction.Message
            };
            if (transaction.State == TransactionState.OK) response.state = true;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult CargarTarifa(long proveedorId, long tarifarioId, long cantidad, long clienteId)
        {
            // Provider, catalogue entry and quantity go to CargarTarifaPorId, and the result is
            // shaped as RangoTarifarioViewModel.
            var transaction = _tarifarioBl.CargarTarifaPorId<RangoTarifarioViewModel>(proveedorId, tarifarioId, cantidad);
            var response = new ResponseP
            {
                message = transaction.Message
            };
            if (transaction.State == TransactionState.OK) response.state = true;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult CargarTarifaExterna(long proveedorId, long tarifarioId, long cantidad, long clienteId)
        {
            // The external variant has the same reply shape and also passes clienteId to
            // CargarTarifaExternaPorId.
            var transaction = _tarifarioBl.CargarTarifaExternaPorId<RangoTarifarioViewModel>(proveedorId, tarifarioId, cantidad,clienteId);
            var response = new ResponseP
            {
                message = transaction.Message
            };
            if (transaction.State == TransactionState.OK) response.state = true;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        
        #endregion
    }
}
