/*
 * MVC controller for the briefs attached to an OT, identified by the id and company id passed into
 * each action. GET actions fill a view model and return a partial view. POST actions call BriefBl
 * and turn the returned Transaction's State, Message and Result into a JSON ResponseP or
 * ResponseDT. For attachments, UploadFile first saves each file to temporary storage. Crear and
 * CrearVersion then copy the listed temporary files into "Trafico/Brief", or "Trafico/Tarea" for
 * task files, before passing the model to the business layer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using PPE.Utils;
using BL.Trafico;

namespace SelraVia.Areas.Trafico.Controllers
{
    /// <summary>
    /// Every action needs both attributes here, and some also add a HasPermission code; actions
    /// without HasPermission rely only on these class-level checks.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class BriefController : Controller
    {
        TareaBl _TareasBl;
        BriefBl _BriefBl;

        /// <summary>
        /// Each controller instance builds its own business-layer objects.
        /// </summary>
        public BriefController()
        {
            _BriefBl = new BriefBl();
            _TareasBl = new TareaBl();
        }

        [HasPermission("TRA-BRIEF_LISTAR")]
        public ActionResult Listar(long id, long idEmpresa)
        {
            // Only the ids reach the view here; the brief rows come from the POST overload of
            // Listar, which takes the paging request.
            Models.BriefOtViewModel model = new Models.BriefOtViewModel();
            model.OtId = id;
            model.EmpresaId = idEmpresa;
            return PartialView(model);
        }
        [HasPermission("TRA-BRIEF_CREAR")]
        public ActionResult Crear(long id, long idEmpresa)
        {
            long? idUsuario = Sesion.GetId();
            Models.CrearBriefOtViewModel model = new Models.CrearBriefOtViewModel
            {
                OtId = id,
                EmpresaId = idEmpresa
            };
            // The company's business units come back already typed as SelectListItem, so the view
            // can bind them straight to a dropdown.
            Transaction trs = _BriefBl.ListarGesBriefEmpresa<SelectListItem>(idEmpresa);
            model.ListaUniadesNegocio = trs.Result;
            return PartialView(model);
        }

        public ActionResult ConsultarPreguntasPorUnidad(long id)
        {
            // Loads the questions for the given business unit id.
            Transaction trs = _BriefBl.Preguntas<Models.PreguntasBriefViewModel>(id);
            ResponseP response = new ResponseP
            {
                message = trs.Message,
                state = (trs.State == TransactionState.Ok)
            };
            // On failure the client gets state false and the message, with no data attached.
            if (trs.State != TransactionState.Ok)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.data = trs.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("TRA-BRIEF_CREAR")]
        public ActionResult Crear(Models.CrearBriefOtViewModel model)
        {
            ResponseP response = new ResponseP();
            Transaction trs;
            #region Archivos

            List<Helpers.FileP> archivos = new List<Helpers.FileP>();
            // Each entry names a temporary file saved earlier by UploadFile; it is copied into the
            // brief folder, and the rebuilt list keeps the new Path with the OriginalName.
            foreach (var archivo in model.ListaArchivos)
            {
                trs = Helpers.UploadP.CopyTemporaryFile(archivo.Name, archivo.Path, "Trafico/Brief");
                archivos.Add(new Helpers.FileP
                {
                    Path = trs.Result.Path,
                    OriginalName = archivo.OriginalName
                });
            }
            // Replacing the client's list means BriefBl receives the copied paths, not the
            // temporary ones.
            model.ListaArchivos = archivos;
            // The creating user is taken from the session, not from the posted form.
            model.UsuarioId = Sesion.GetId();
            #endregion

            // Task files are copied before the director and executive checks run, so an early
            // validation return still leaves those files copied.
            if (model.existeTarea)
            {
                #region Archivos

                List<Helpers.FileP> archivosTarea = new List<Helpers.FileP>();
                foreach (var item in model.ListaArchivosTarea)
                {
                    trs = Helpers.UploadP.CopyTemporaryFile(item.Name, item.Path, "Trafico/Tarea");
                    archivosTarea.Add(new Helpers.FileP
                    {
                        Path = trs.Result.Path,
                        OriginalName = item.OriginalName
                    });
                }
                model.ListaArchivosTarea = archivosTarea;
                #endregion
                // Only null lists are rejected here; an empty list passes this check and reaches
                // BriefBl.
                if (model.ListaDirectores == null)
                {
                    response.state = false;
                    response.message = "Debe ingresar un director";
                    return Json(response, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    if (model.ListaEjecutivos == null)
                    {
                        response.state = false;
                        response.message = "Debe ingresar un ejecutivo";
                        return Json(response, JsonRequestBehavior.AllowGet);
                    }
                }
            }

            trs = _BriefBl.Crear(model);

            response.state = (trs.State == TransactionState.Ok);
            response.message = trs.Message;
            // Notification emails go out only when the brief carries a task and the save
            // succeeded.
            if (model.existeTarea)
            {
                if (response.state)
                {
                    // Fecha is concatenated using its default string conversion.
                    string mensaje = "Le ha sido asignada la tarea " + model.Titulo + " con fecha de entrega "
                        + model.Fecha;
                    string email = string.Empty;
                    // Directors are mailed first, then executives. A user whose email lookup fails
                    // is skipped without changing the response. Each send overwrites
                    // response.state, so the final state reflects the last send attempted. The
                    // message keeps the last failure text. For example, if a director's send fails
                    // and a later executive's send succeeds, state ends true but the message still
                    // holds the director's failure.
                    foreach (long idUsuario in model.ListaDirectores)
                    {
                        long id = idUsuario;
                        trs = new BL.Gestion.UsuarioBl().ConsultarCorreo(id);
                        if (trs.State == TransactionState.Ok)
                        {
                            email = trs.Result;
                            trs = Helpers.Mail.Enviar("Tarea Asignada", mensaje, email);
                            response.state = trs.State == TransactionState.Ok;
                            if (!response.state)
                                response.message = trs.Message;
                        }
                    }
                    foreach (long idUsuario in model.ListaEjecutivos)
                    {
                        long id = idUsuario;
                        trs = new BL.Gestion.UsuarioBl().ConsultarCorreo(id);
                        if (trs.State == TransactionState.Ok)
                        {
                            email = trs.Result;
                            trs = Helpers.Mail.Enviar("Tarea Asignada", mensaje, email);
                            response.state = trs.State == TransactionState.Ok;
                            if (!response.state)
                                response.message = trs.Message;
                        }
                    }
                }
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("TRA-BRIEF_LISTAR")]
        public ActionResult Listar(long otId, PPE.Utils.RequestDT request)
        {
            // Fetches one page of briefs for the OT using the paging request.
            PPE.Utils.Transaction trs = this._BriefBl.ListarBrief<Models.ListarInBriefViewModel>(request, otId);
            // The transaction message is copied into error even when the call succeeds.
            PPE.Utils.ResponseDT response = new PPE.Utils.ResponseDT
            {
                error = trs.Message
            };

            if (trs.State == PPE.Utils.TransactionState.Ok)
            {
                response.recordsTotal = trs.RecordsTotal;
                response.data = trs.Result;
                // Url.Content resolves each stored application-relative RutaArchivo, such as one
                // starting with "~/", into a URL under the site's virtual directory. Rows without
                // a file keep UrlArchivo unset.
                for (int i = 0; i < response.data.Count; i++)
                {
                    if (response.data[i].RutaArchivo != null)
                    {
                        response.data[i].UrlArchivo = this.Url.Content(response.data[i].RutaArchivo);
                    }
                }
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult UploadFile(HttpPostedFileBase file)
        {
            // Accepts any file type into temporary storage and returns the transaction Result as
            // data.
            Transaction trs = Helpers.UploadP.SaveTemporaryFile(file, Helpers.UploadP.FileTypes.All);
            ResponseP response = new ResponseP
            {
                state = trs.State == TransactionState.Ok,
                data = trs.Result,
                message = trs.Message
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Ver(long id, long idEmpresa, long idBrief)
        {
            // Loads the brief with its question and answer pairs. The OT and company ids from the
            // route are set on the result because the view needs them to link back.
            Transaction trs = _BriefBl.Ver<Models.VerBriefViewModel, Models.PreguntaRespuestaBriefViewModel>(idBrief, true);
            trs.Result.OtId = id;
            trs.Result.EmpresaId = idEmpresa;
            return PartialView(trs.Result);
        }
        public ActionResult CrearVersion(long id, long idEmpresa, long idBrief)
        {
            long? idUsuario = Sesion.GetId();
            // Loads the same brief data into the version form model, so the new version starts
            // from the existing answers.
            Transaction trs = _BriefBl.Ver<Models.CrearVersionBriefViewModel, Models.PreguntaRespuestaBriefViewModel>(idBrief, true);
            trs.Result.OtId = id;
            trs.Result.EmpresaId = idEmpresa;
            return PartialView(trs.Result);
        }
        [HttpPost]
        public ActionResult CrearVersion(Models.CrearVersionBriefViewModel model)
        {
            ResponseP response = new ResponseP();
            Transaction trs;

            #region Archivos

            List<Helpers.FileP> archivos = new List<Helpers.FileP>();
            foreach (var archivo in model.ListaArchivos)
            {
                // Brief attachments for the new version are copied into the same folder used by
                // Crear.
                trs = Helpers.UploadP.CopyTemporaryFile(archivo.Name, archivo.Path, "Trafico/Brief");
                archivos.Add(new Helpers.FileP
                {
                    Path = trs.Result.Path,
                    OriginalName = archivo.OriginalName
                });
            }
            model.ListaArchivos = archivos;
            model.UsuarioId = Sesion.GetId();
            #endregion

            // The director and executive checks apply only when the version carries a task.
            if (model.existeTarea)
            {
                #region Archivos

                List<Helpers.FileP> archivosTarea = new List<Helpers.FileP>();
                foreach (var item in model.ListaArchivosTarea)
                {
                    trs = Helpers.UploadP.CopyTemporaryFile(item.Name, item.Path, "Trafico/Tarea");
                    archivosTarea.Add(new Helpers.FileP
                    {
                        Path = trs.Result.Path,
                        OriginalName = item.OriginalName
                    });
                }
                model.ListaArchivosTarea = archivosTarea;
                #endregion
                if (model.ListaDirectores == null)
                {
                    response.state = false;
                    response.message = "Debe ingresar un director";
                    return Json(response, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    if (model.ListaEjecutivos == null)
                    {
                        response.state = false;
                        response.message = "Debe ingresar un ejecutivo";
                        return Json(response, JsonRequestBehavior.AllowGet);
                    }
                }
            }

            // Only the response state and message are returned; no data comes back for the new
            // version.
            trs = _BriefBl.CrearVersion(model);

            response.state = (trs.State == TransactionState.Ok);
            response.message = trs.Message;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
