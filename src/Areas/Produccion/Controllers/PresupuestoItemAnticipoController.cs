/*
 * Handles advance payments on budget items: it uploads temporary attachments, creates an advance,
 * and lists, queries, validates and cancels advances and their disbursement requests. Each action
 * passes its ids to the business-layer object built from the session model. It then turns the
 * returned Transaction into JSON or a partial view. JSON actions either wrap state, message and
 * data in ResponseP, or fill ResponseDT with error, recordsTotal and data for paged tables.
 * UploadFile stores a temporary file, and the POST Crear copies posted attachments out of
 * temporary storage and zips them when there are several.
 */
using System.Web.Mvc;
using BL.Produccion;
using System.Web;
using System.Linq;
using System.Collections.Generic;
using System;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;
using System.Net;
using SelraVia.Helpers;

namespace SelraVia.Areas.Produccion.Controllers
{
    /// <summary>
    /// Both attribute filters apply to every action. Most actions add a HasPermission check on top,
    /// but UploadFile, the GET Listar and ValidarAnticiposItem rely on these two alone.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class PresupuestoItemAnticipoController : Controller
    {
        /// <summary>
        /// Business-layer object bound to the session model read at construction. Every action goes
        /// through it except UploadFile, which calls UploadP directly.
        /// </summary>
        private PresupuestoItemAnticipoBl _presupuestoItemAnticipoBl;

        /// <summary>
        /// MVC creates a controller instance per request, so the session model is read again for
        /// each request instead of being kept between requests.
        /// </summary>
        public PresupuestoItemAnticipoController()
        {
            // Propiedad para manejar los datos de sesion
            _presupuestoItemAnticipoBl = new PresupuestoItemAnticipoBl(Sesion.GetSesionModel());
        }

        /// <summary>
        /// Método para subir y guardar el archivo temporal
        /// </summary>
        [HttpPost]
        public ActionResult UploadFile(HttpPostedFileBase file)
        {
            // Starts as a failure, so a request without a file returns state false with this
            // message and skips the save.
            var response = new ResponseP { state = false, data = null, message = "Ningún archivo fue seleccionado. Intente nuevamente." };

            if (file != null)
            {
                // The temporary save's result becomes the response data and its message the
                // response message. State is true only when the transaction state is
                // TransactionState.Ok.
                var saveFile = UploadP.SaveTemporaryFile(file, UploadP.FileTypes.All);
                response = new ResponseP { state = saveFile.State == TransactionState.Ok, data = saveFile.Result, message = saveFile.Message };
            }
            // DenyGet refuses to serve this JSON to GET requests. Every JSON action in this
            // controller uses the same setting.
            return Json(response, JsonRequestBehavior.DenyGet);
        }

        // GET: /Produccion/PresupuestoItemAnticipo/Crear
        [HasPermission("PRO-PRESUPUESTO_ITEM_ANTICIPO_CREAR")]
        public ActionResult Crear(long presupuestoId,long versionPresupuestoId, long itemId, long asociado)
        {
            // The four ids from the request are stored on the model the partial view receives. The
            // two option lists below fill the form's advance-type and payment-method choices.
            var model = new PresupuestoItemAnticipoViewModel { Item = itemId, PresupuestoId = presupuestoId, VersionPresupuestoId = versionPresupuestoId, Asociado = asociado };
            var listTipoAnticipo = _presupuestoItemAnticipoBl.ListarOpcionesTipoAnticipos<SelectListItem>();
            model.TipoAnticipo = listTipoAnticipo.Result;
            var listFormasPago = _presupuestoItemAnticipoBl.ListarOpcionesFormasPago<SelectListItem>();
            model.FormaPago = listFormasPago.Result;

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-PRESUPUESTO_ITEM_ANTICIPO_CREAR")]
        public ActionResult Crear(PresupuestoItemAnticipoViewModel model)
        {
            var response = new ResponseP();
            Transaction transaction;

            // An invalid model returns JSON with only this message. State is not set to true on
            // this path, and no attachment is copied or zipped.
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                //validar adjuntos y generar comprimido
                if(model.Adjuntos != null)
                {
                    int countAdjuntos = model.Adjuntos.Count();
                    var listaUrlAdjuntos = new List<string>();
                    if(countAdjuntos>1)
                    {
                        foreach (var item in model.Adjuntos)
                        {
                            // Each temporary file is copied under Produccion/Anticipo. The first
                            // failure ends the request with a 500 whose description is the
                            // transaction message, and this method does not remove files already
                            // copied.
                            transaction = UploadP.CopyTemporaryFile(item.Name, item.Path, "Produccion/Anticipo");
                            if (transaction.State == TransactionState.Error)
                                return new HttpStatusCodeResult((int)HttpStatusCode.InternalServerError, transaction.Message);

                            var file = transaction.Result as FileP;
                            // Collects the path of the copied file from the transaction result,
                            // because the zip step takes a list of paths.
                            listaUrlAdjuntos.Add(file.Path);
                        }
                        // Example: three attachments give three copies and three paths in
                        // listaUrlAdjuntos. They produce one zip, whose Path is stored on the
                        // model before the business layer receives it.
                        transaction = UploadP.GenerateZip(listaUrlAdjuntos, "Produccion/Anticipo");
                        if (transaction.State == TransactionState.Error)
                            return new HttpStatusCodeResult((int)HttpStatusCode.InternalServerError, transaction.Message);
                        var resultZip = transaction.Result as FileP;
                        model.AdjuntoComprimido = resultZip.Path;
                    }
                }

                // Runs for every valid model, whether or not attachments were processed above.
                transaction = _presupuestoItemAnticipoBl.Crear<PresupuestoItemAnticipoViewModel>(model);
                // State is set only on success; after an error it keeps the value new ResponseP()
                // gave it. Message and data are copied from the transaction in both cases.
                if (transaction.State == TransactionState.Ok)
                    response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
                response.data = transaction.Result;
            }

            return Json(response, JsonRequestBehavior.DenyGet);
        }

        // GET: /Produccion/PresupuestoItemAnticipo/Listar
        public ActionResult Listar()
        {
            // Renders the partial view without data. The POST overload with the same name returns
            // rows as JSON.
            return PartialView();
        }

        /// <summary>
        /// Método que lista los Anticipos
        /// </summary>
        /// <param name="request">Contiene los datos de la paginación (inicio y número de datos por página) y datos de busqueda por columnas y global.</param
        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_ANTICIPO_LISTAR")]
        public ActionResult Listar(long presupuestoId, long versionPresupuestoId, RequestDT request)
        {
            // The query is scoped to one budget and one budget version.
            var transaction = _presupuestoItemAnticipoBl.Listar<ListarAnticipoViewModel>(presupuestoId, versionPresupuestoId, request);
            // Error is filled with the transaction message even when the query succeeds, so the
            // client receives that message either way.
            var responseDT = new ResponseDT { error = transaction.Message };
            // On error, recordsTotal and data are left unset, and only error carries information.
            if (transaction.State == TransactionState.Error)
                return Json(responseDT, JsonRequestBehavior.DenyGet);
            responseDT.recordsTotal = transaction.RecordsTotal;
            responseDT.data = transaction.Result;
            return Json(responseDT, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Método que lista los Anticipos
        /// </summary>
        /// <param name="request">Contiene los datos de la paginación (inicio y número de datos por página) y datos de busqueda por columnas y global.</param
        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_ANTICIPO_CONSULTAR")]
        public ActionResult ListarItemAnticipos(long presupuestoId, long versionPresupuestoId, long itemId, long asociado, RequestDT request)
        {
            // Same paged JSON contract as Listar, further narrowed by itemId and asociado.
            var transaction = _presupuestoItemAnticipoBl.ListarItemAnticipos<PresupuestoDetalleAnticipoViewModel>(presupuestoId, versionPresupuestoId, itemId, asociado, request);
            var responseDT = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error)
                return Json(responseDT, JsonRequestBehavior.DenyGet);
            responseDT.recordsTotal = transaction.RecordsTotal;
            responseDT.data = transaction.Result;
            return Json(responseDT, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Método que consulta los impuestos de la empresa
        /// </summary>
        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_ANTICIPO_CONSULTAR")]
        public ActionResult ConsultarImpuestosEmpresa(long id, long impuestoId)
        {
            Transaction transaction = _presupuestoItemAnticipoBl.ConsultarImpuestosEmpresa<ImpuestosEmpresaViewModel>(id, impuestoId);
            // State mirrors TransactionState.Ok, and the same JSON object is returned whether or
            // not the query failed.
            var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Ok, data = transaction.Result };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.DenyGet);

            return Json(response, JsonRequestBehavior.DenyGet);
        }


        [HasPermission("PRO-PRESUPUESTO_ITEM_ANTICIPO_CONSULTAR")]
        public ActionResult Consultar(long presupuestoId, long versionPresupuestoId, long itemId)
        {
            var model= new ConsultarDetalleAnticipoViewModel();
            // On error the action answers with a 500 that carries the message instead of a view.
            // Otherwise the transaction result becomes the model of the partial view.
            Transaction transaction = _presupuestoItemAnticipoBl.ConsultarDetalleAnticipo<ConsultarDetalleAnticipoViewModel>(presupuestoId, versionPresupuestoId, itemId);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult((int)HttpStatusCode.InternalServerError, transaction.Message);

            model = transaction.Result;
            return PartialView(model);
        }

        /// <summary>
        /// Método que lista los Anticipos
        /// </summary>
        /// <param name="request">Contiene los datos de la paginación (inicio y número de datos por página) y datos de busqueda por columnas y global.</param
        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_ANTICIPO_CONSULTAR")]
        public ActionResult ListarItemAnticiposDetalle(long presupuestoId, long versionPresupuestoId, long itemId, RequestDT request)
        {
            // Same paged JSON contract as Listar, keyed by budget, version and item but without
            // asociado.
            var transaction = _presupuestoItemAnticipoBl.ListarItemAnticiposDetalle<ListarItemAnticiposDetalleViewModel>(presupuestoId, versionPresupuestoId, itemId, request);
            var responseDT = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error)
                return Json(responseDT, JsonRequestBehavior.DenyGet);
            responseDT.recordsTotal = transaction.RecordsTotal;
            responseDT.data = transaction.Result;
            return Json(responseDT, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Metodo para validar si existe malgun anticipo en el item
        /// </summary>
        [HttpPost]
        public ActionResult ValidarAnticiposItem(long itemId, long presupuestoId, long versionPresupuestoId)
        {
            // The business layer is asked for a long result, which is sent back as data. State is
            // true only for TransactionState.Ok.
            Transaction transaction = _presupuestoItemAnticipoBl.ValidarAnticiposItem<long>(itemId, presupuestoId, versionPresupuestoId);
            var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Ok, data = transaction.Result };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.DenyGet);

            return Json(response, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Metoro para cancelar el anticipo
        /// </summary>
        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_ANTICIPO_CANCELAR")]
        public ActionResult Cancelar(long PresupuestoId, long VersionPresupuestoId, long ItemId, bool estado)
        {
            // Estado is passed on unchanged, together with the three ids that locate the item's
            // advance.
            Transaction transaction = _presupuestoItemAnticipoBl.Cancelar<ListarValoresAnticiposViewModel>(PresupuestoId, VersionPresupuestoId, ItemId, estado);
            var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Ok, data = transaction.Result };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.DenyGet);

            return Json(response, JsonRequestBehavior.DenyGet);
        }

        /// <summary>
        /// Metodo para cncelar la solicitud de dsembolsa del anticipo
        /// </summary>
        [HttpPost]
        [HasPermission("PRO-ANTICIPO_DESEMBOLSAR_CREAR")]
        public ActionResult CancelarDesembolsar(long AnticipoId)
        {
            // Needs the disbursement-create permission, not the advance-cancel one, and identifies
            // the advance by AnticipoId alone.
            Transaction transaction = _presupuestoItemAnticipoBl.CancelarDesembolsar<ListarValoresAnticiposViewModel>(AnticipoId);
            var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Ok, data = transaction.Result };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.DenyGet);

            return Json(response, JsonRequestBehavior.DenyGet);
        }
    }
}
