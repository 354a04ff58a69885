/*
 * Serves the advance-disbursement screens: a page and a JSON list filtered by advance state, and a
 * partial form plus a post that creates the record and then mails a notice. Every action hands
 * work to business objects that return a PPE.Transaction, whose State, Message and Result become
 * an HTTP or JSON reply. The create post runs in a fixed order: save, render the mail body from
 * the saved data, look up recipients by item id, then send. A failure at any step after the save
 * returns early with that step's message.
 */
using BL.Gestion;
using BL.Parametrizacion;
using BL.Produccion;
using SelraVia.Areas.Produccion.Models;
using SelraVia.Helpers;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Controllers
{
    using PPE = PPE.Utils;

    [AuthorizeP]
    [Authorize]
    public class AnticipoController : Controller
    {
        /// <summary>
        /// Built in the constructor from the session model, so every action on this controller
        /// instance works with the same session.
        /// </summary>
        private AnticipoBl _anticipoBl;

        public AnticipoController()
        {
            _anticipoBl = new AnticipoBl(Sesion.GetSesionModel());
        }

        [HasPermission("PRO-ANTICIPO_DESEMBOLSAR_LISTAR")]
        public ActionResult Listar()
        {
            BuscarAnticipoViewModel model = new BuscarAnticipoViewModel();

            PPE.Transaction transaction = _anticipoBl.ListarEstadosAnticipos<SelectListItem>();
            // A failure ends the page load with HTTP 500 carrying the business message, rather
            // than showing a view with an empty state list.
            if (transaction.State == PPE.TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);

            model.ListaEstadoAnticipos = transaction.Result;


            return View(model);
        }

        [HttpPost]
        [HasPermission("PRO-ANTICIPO_DESEMBOLSAR_LISTAR")]
        public ActionResult Listar(long? estadoAnticipoId, PPE.RequestDT request)
        {
            PPE.Transaction transaction = _anticipoBl.Listar<ListarAnticipoDesembolsarViewModel>(estadoAnticipoId, request);
            // error is filled with the message even on success; on failure recordsTotal and data
            // stay unset, so the grid gets only the error.
            PPE.ResponseDT response = new PPE.ResponseDT()
            {
                error = transaction.Message,
            };

            if (transaction.State == PPE.TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #region Crear
        [HasPermission("PRO-ANTICIPO_DESEMBOLSAR_CREAR")]
        public ActionResult Crear(long presupuestoId, long versionPresupuestoId, long itemId)
        {
            // itemId becomes the model Id, and the post action later uses that same Id to look up
            // mail recipients.
            AnticipoViewModel model = new AnticipoViewModel()
            {
                Id = itemId,
                PresupuestoId = presupuestoId,
                VersionPresupuestoId = versionPresupuestoId
            };

            PresupuestoItemAnticipoBl presupuestoItemBl = new PresupuestoItemAnticipoBl(null);
            PPE.Transaction transaction = presupuestoItemBl.ListarOpcionesFormasPago<SelectListItem>();
            
            model.FormaPago = transaction.Result;

            return PartialView(model);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-ANTICIPO_DESEMBOLSAR_CREAR")]
        public ActionResult Crear(AnticipoViewModel model)
        {
            PPE.Transaction transaction;
            PPE.ResponseP response = new PPE.ResponseP();

            // Nothing is saved unless the model passes validation; an invalid model gets only this
            // fixed message back.
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                transaction = _anticipoBl.Crear<AnticipoViewModel>(model);
                // On success state becomes true and stays true through every later step, so a
                // recipient or mail failure is reported with state true and that step's message.
                if (transaction.State == PPE.TransactionState.Ok)
                    response.state = transaction.State == PPE.TransactionState.Ok;
                else
                    return Json(new PPE.ResponseP { message = transaction.Message }, JsonRequestBehavior.AllowGet);

                // The mail model copies only the ids and notes from the posted form and takes
                // Desembolsado from the Result of Crear.
                AnticipoViewModel anticipoModel = new AnticipoViewModel();
                anticipoModel.Id = model.Id;
                anticipoModel.PresupuestoId = model.PresupuestoId;
                anticipoModel.VersionPresupuestoId = model.VersionPresupuestoId;
                anticipoModel.Observaciones = model.Observaciones;
                anticipoModel.Desembolsado = transaction.Result;
                AnticipoViewModel data = anticipoModel;
                // The body is rendered inside the shared mail layout before the recipients are
                // known.
                var viewMail = Mail.RenderView("~/Areas/Produccion/Views/Anticipo/DesembolsoAnticipoEmail.cshtml", data, "~/Views/Shared/_LayoutMail.cshtml");

                AnticipoBl anticipoBl = new AnticipoBl(null);
                // Recipients are looked up by the posted Id, which is the item id set in the GET
                // form.
                transaction = anticipoBl.ConsultarCorreo(model.Id);
                response.message = transaction.Message;

                if (transaction.State == PPE.TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);
                var correos = transaction.Result;

                transaction = Mail.Enviar("Desembolso de anticipo", viewMail, correos);
                response.message = transaction.Message;

                if (transaction.State == PPE.TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);
                // On success the reply carries the mail step's message and the item id as data.
                var estadoAnticipo = transaction.Message;

                response.message = estadoAnticipo;
                response.data = model.Id;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
