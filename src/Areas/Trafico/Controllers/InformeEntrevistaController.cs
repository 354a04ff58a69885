/*
 * Serves the interview-report screens of a work order: partial views for listing, creating,
 * viewing and versioning reports, plus JSON endpoints for a paged grid, default attendees, user
 * autocomplete and temporary file upload. Every action calls business-layer objects that return a
 * transaction with State, Message and Result. GET actions turn an Error state into an HTTP 500,
 * while POST actions wrap it in a ResponseP or ResponseDT JSON body. Creating a report or a new
 * version first saves it, then reloads the stored commitments and recipients by the new id,
 * renders an email from a Razor template and sends it with To and CC lists. The shared
 * InformeEntrevistaBl instance is built from the current session model.
 */
using BL.Gestion;
using BL.Parametrizacion;
using BL.Trafico;
using PPE.Utils;
using SelraVia.Areas.Trafico.Models;
using SelraVia.Helpers;
using SelraVia.Models;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;


namespace SelraVia.Areas.Trafico.Controllers
{
    /// <summary>
    /// Authorize requires an authenticated user for every action, and AuthorizeP is applied as
    /// well; actions without a HasPermission attribute (ListarUsuarios, UploadFile, Ver) rely only
    /// on these two.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class InformeEntrevistaController : Controller
    {
        /// <summary>
        /// Business-layer object used by most actions; MVC creates one controller per request, so
        /// it is rebuilt with that request's session model each time.
        /// </summary>
        private InformeEntrevistaBl _InformeEntrevista;
        public InformeEntrevistaController()
        {
            _InformeEntrevista = new InformeEntrevistaBl(Sesion.GetSesionModel());
        }

        /// <summary>
        /// Returns only the list shell carrying the work-order id; the rows come from the POST
        /// overload below, which takes the same id as OtId.
        /// </summary>
        [HasPermission("TRA-INFORME_ENTREVISTA_LISTAR")]
        public ActionResult Listar(long id)
        {
            var model = new InformeEntrevistaViewModel() { OrdenTrabajoId = id };
            return PartialView(model);
        }

        [HasPermission("TRA-INFORME_ENTREVISTA_CREAR")]
        public ActionResult Crear(long id)
        {
            // Builds the create form: each lookup fills one property of the model, and the first
            // lookup that fails ends the action with a 500 carrying its message, so the form is
            // never rendered half-filled.
            var model = new CrearInformeEntrevistaViewModel() { OtId = id };

            // The work-order code is shown on the form; id here is the work-order id, not a report
            // id.
            var _otBl = new OrdenTrabajoBl();
            var transaction = _otBl.ConsultarCodigo(id);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.CodigoOt = transaction.Result;

            transaction = _InformeEntrevista.ListarTiposReunion<SelectListItem>();

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaTipoReunion = transaction.Result;

            transaction = _InformeEntrevista.ListarEntrevista<SelectListItem>();

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaTipoInforme = transaction.Result;

            // A session with no business unit is mapped to 0, e.g. GetUnidadNegocioId() returning
            // null gives unId = 0, and that 0 is what the default-user lookup receives.
            long unId = Sesion.GetUnidadNegocioId() == null ? 0 : (long)Sesion.GetUnidadNegocioId();
            transaction = _InformeEntrevista.ListarUsuarioPorDefecto<CrearInformeEntrevistaViewModel.UsuarioPorDefecto>(unId);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaUsuarioPorDefecto = transaction.Result;

            transaction = _InformeEntrevista.ConsultarNota();

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.Nota = transaction.Result;

            transaction = _InformeEntrevista.ListaUsuarios<SelectListItem>();

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaUsuarios = transaction.Result;

            // Only departments are loaded here; no city list is built for a new report, whereas
            // CrearVersion fills cities from the stored department.
            DepartamentoBl _departamentoBl = new DepartamentoBl();
            transaction = _departamentoBl.ListarOpciones<SelectListItem>();

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaDepartamentos = transaction.Result;

            return PartialView(model);
        }

        /// <summary>
        /// Saves a new report and then emails it. ValidateInput(false) turns off ASP.NET request
        /// validation for this action, so posted fields with HTML-like text reach model binding
        /// instead of being rejected.
        /// </summary>
        [HttpPost]
        [HasPermission("TRA-INFORME_ENTREVISTA_CREAR")]
        [ValidateInput(false)]
        public ActionResult Crear(CrearInformeEntrevistaViewModel model)
        {
            ResponseP response = new ResponseP();

            // An invalid model skips saving entirely and returns JSON with only the message set.
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                // Crear returns the new report id in Result; every later lookup in this branch is
                // keyed by that id, except the client name, which uses the work-order id.
                var transaction = _InformeEntrevista.Crear(model);

                if (transaction.State == TransactionState.Ok)
                {
                    long id = transaction.Result;
                    EmailInformeEntrevistaViewModel modelMail = new EmailInformeEntrevistaViewModel();

                    // Meeting type id 1 gives Presencial, 2 gives Telefónica, and any other value,
                    // including 3 or 0, falls to Correo.
                    if (model.TipoReunionId == 1)
                        modelMail.TipoReunion = "Presencial";
                    else if (model.TipoReunionId == 2)
                        modelMail.TipoReunion = "Telefónica";
                    else
                        modelMail.TipoReunion = "Correo";

                    // Carga lista de asistentes
                    if (model.ListaAsistentesAgencia != null)
                    {
                        foreach (var asistente in model.ListaAsistentesAgencia)
                        {
                            // Only the attendee names are used, for the email body; agency
                            // attendees are not added to either recipient list.
                            modelMail.ListaAsistentes.Add(asistente.Nombre);
                        }
                    }
                    // Carga lista de terceros
                    if (model.ListaClientes != null)
                    {
                        foreach (var cliente in model.ListaClientes)
                        {
                            // Client names go into the email body; the same ListaClientes entries
                            // are read again further down for their Email and Copia fields.
                            modelMail.ListaClientes.Add(cliente.Nombre);
                        }
                    }

                    // Commitments are read back from storage by the new id rather than from the
                    // posted model, so the email shows what was actually saved.
                    transaction = _InformeEntrevista.ListarCompromisosAgencia<EmailInformeEntrevistaViewModel.CompromisoAgencia>(id);

                    if (transaction.State == TransactionState.Error)
                    {
                        // Any error after the save returns at once with the message only; the
                        // report stays saved and no email is sent.
                        response.message = transaction.Message; 
                        return Json(response, JsonRequestBehavior.AllowGet);
                    }
                        

                    modelMail.ListaCompromisosAgencia = transaction.Result;

                    transaction = _InformeEntrevista.ListarCompromisosCliente<EmailInformeEntrevistaViewModel.CompromisoCliente>(id);

                    if (transaction.State == TransactionState.Error)
                    {
                        response.message = transaction.Message;
                        return Json(response, JsonRequestBehavior.AllowGet);
                    }
                        

                    modelMail.ListaCompromisosCliente = transaction.Result;

                    //Llenar el modelo del correo

                    transaction = _InformeEntrevista.NombreCliente(model.OtId);

                    if (transaction.State == TransactionState.Error)
                    {
                        response.message = transaction.Message;
                        return Json(response, JsonRequestBehavior.AllowGet);
                    }
                        

                    string nombreCliente = transaction.Result;
                    

                    modelMail.HoraInicio = model.HoraInicio;
                    modelMail.HoraFin = model.HoraFin;
                    modelMail.Titulo = model.Titulo;
                    modelMail.Cliente = nombreCliente;
                    // Date and place are joined with a semicolon, e.g. Lugar "Sala 2" gives "<date
                    // text>;Sala 2", where the date part is the default string conversion of
                    // Fecha.
                    modelMail.FechaReunionYLugar = string.Format("{0};{1}", model.Fecha, model.Lugar);
                    modelMail.Descripcion = model.Descripcion;

                    //Cargar a quien se le debe enviar el correo y con copia.
                    transaction = _InformeEntrevista.ListaCorreos<CorreoInformeEntrevistaViewModel>(id);
                    if (transaction.State == TransactionState.Error)
                    {
                        response.message = transaction.Message;
                        return Json(response, JsonRequestBehavior.AllowGet);

                    }
                    var correos = transaction.Result;

                    List<string> correosEnviar = new List<string>();
                    List<string> correosCopia = new List<string>();

                    // Stored recipients of this report are routed by their flag: Copia false goes
                    // to the To list, anything else to CC.
                    foreach (var item in correos)
                    {
                        if (item.Copia == false) { correosEnviar.Add(item.Correo); }
                        else
                        {
                            correosCopia.Add(item.Correo);
                        }
                    }

                    // llenando los correos por defecto, que van con copia
                    transaction = _InformeEntrevista.ListarCorreosPorDefecto<string>(Sesion.GetUnidadNegocioId() ?? 0);
                    if (transaction.State == TransactionState.Error)
                    {
                        response.message = transaction.Message;
                        return Json(response, JsonRequestBehavior.AllowGet);
                    }
                    // Every default address of the business unit is added as CC; a null result
                    // adds none. The unit id uses ?? 0, the same null-to-zero rule as the GET
                    // action.
                    var correosInformes = transaction.Result;
                    if (correosInformes != null)
                    {
                        foreach (var item in correosInformes)
                        {
                            correosCopia.Add(item);
                        }

                    }

                    // Client addresses from the form are appended after the stored and default
                    // ones, split by their own Copia flag; addresses repeated across sources are
                    // not merged.
                    if (model.ListaClientes != null)
                    {
                        foreach (var item in model.ListaClientes)
                        {
                            if (item.Copia == false)
                            {
                                correosEnviar.Add(item.Email);
                            }
                            else
                            {
                                correosCopia.Add(item.Email);
                            }

                        }
                    }

                    // enviar el correo electrónico
                    string mensaje = Mail.RenderView("~/Areas/Trafico/Views/InformeEntrevista/TemplateEmail.cshtml", modelMail, "~/Views/Shared/_LayoutMail.cshtml");
                    // The send result replaces the transaction, so on this path the response
                    // reports the email outcome even though the report is already stored.
                    transaction = Mail.EnviarConCopia(model.Titulo, mensaje, correosEnviar, correosCopia, null);

                }

                // When Crear itself failed, transaction still holds the save error and no email
                // was attempted.
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }


            // Every outcome of this POST, validation errors included, comes back as JSON with
            // state and message.
            return Json(response, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Two-step lookup: the work order gives a company id, and that company's report users
        /// become the default attendees. Only the first step's error returns early; the second
        /// step's state, message and result are passed through as they are.
        /// </summary>
        [HttpPost]
        [HasPermission("TRA-INFORME_ENTREVISTA_CREAR")]
        public ActionResult CargaAsistentesPredeterminados(long ordenTrabajoId)
        {
            var response = new ResponseP();

            var ordenTrabajoBl = new OrdenTrabajoBl();
            var transaccion = ordenTrabajoBl.ConsultarAsistenteEmpresaId(ordenTrabajoId);

            if (transaccion.State == TransactionState.Error)
            {
                response.message = transaccion.Message;
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            var empresaId = transaccion.Result;
            var usuarioInformeReunionBl = new UsuarioInfomeReunionBl();

            transaccion =
                usuarioInformeReunionBl.ListarUsuariosPorEmpresa<
                    CrearInformeEntrevistaViewModel.AsistenteEmpresaInformeReunionViewModel>(empresaId);

            response.message = transaccion.Message;
            response.state = transaccion.State == TransactionState.Ok;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Autocomplete of users by free-text filter; the result is returned whatever its state,
        /// with state showing whether the lookup succeeded.
        /// </summary>
        public ActionResult ListarUsuarios(string filtro)
        {
            var transaccion = _InformeEntrevista.FiltrarUsuarios<AutoCompletarViewModel>(filtro);
            var response = new ResponseP
            {
                message = transaccion.Message,
                state = transaccion.State == TransactionState.Ok,
                data = transaccion.Result
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("TRA-INFORME_ENTREVISTA_LISTAR")]
        public ActionResult Listar(long OtId, RequestDT request)
        {
            var result = _InformeEntrevista.ListarInformesEntrevista<ListarInformeEntrevistaViewModel>(request, OtId);
            var response = new ResponseDT();

            // error is set before the state check, so a message from a successful call is also
            // sent; on Error, recordsTotal and data are left unset.
            response.error = result.Message;
            if (result.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = result.RecordsTotal;
            response.data = result.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult UploadFile(HttpPostedFileBase file)
        {
            // Stores the upload as a temporary file with any file type accepted; the transaction's
            // Result goes back to the client as data.
            var transaction = UploadP.SaveTemporaryFile(file, UploadP.FileTypes.All);
            var response = new ResponseP { state = transaction.State == TransactionState.Ok, data = transaction.Result, message = transaction.Message };

            return Json(response, JsonRequestBehavior.AllowGet);
        }


        public ActionResult Ver(long id, string codigoOt, long idInforme) //id:ordenTrabajoId
        {
            var transaction = _InformeEntrevista.Ver<VerInformeEntrevistaViewModel, string, AsitentesAgenciaModel, AsitentesClienteModel, CompromisosAgencias>(idInforme);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // The work-order id and code come from the caller and are copied onto the loaded
            // report only for the view.
            transaction.Result.OtId = id;
            transaction.Result.CodigoOt = codigoOt;
            return PartialView(transaction.Result);
        }

        [HasPermission("TRA-INFORME_ENTREVISTA_CREAR")]
        public ActionResult CrearVersion(long id, string codigoOt, long idInforme)
        {
            var transaction = _InformeEntrevista.ListarTiposReunion<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var ListaTipoReunion = transaction.Result;

            transaction = _InformeEntrevista.ListarEntrevista<SelectListItem>();

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            var ListaTipoInforme = transaction.Result;
            DepartamentoBl _departamentoBl = new DepartamentoBl();
            transaction = _departamentoBl.ListarOpciones<SelectListItem>();

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            var ListaDepartamentos = transaction.Result;

            // The existing report is loaded into the version model, which gives the form its
            // current values and the department id needed for the cities.
            transaction = _InformeEntrevista.Ver<CrearVersionInformeEntrevistaViewModel, string, AsitentesAgenciaModel, AsitentesClienteModel, CompromisosAgencias>(idInforme);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            CiudadBl ciud = new CiudadBl();
            // Cities depend on the stored department, so this call must come after Ver; it fills
            // the city dropdown to match the saved department.
            var ciudades = ciud.ListarOpcionesPorDepartamento<SelectListItem>(transaction.Result.DeptoId);
            if (ciudades.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, ciudades.Message);

            transaction.Result.ListaCiudades = ciudades.Result;
            // The route values and the lookup lists are attached last, so the view gets both the
            // stored values and the options for each dropdown.
            transaction.Result.OtId = id;
            transaction.Result.CodigoOt = codigoOt;
            transaction.Result.ListaTipoReunion = ListaTipoReunion;
            transaction.Result.ListaTipoInforme = ListaTipoInforme;
            transaction.Result.ListaDepartamentos = ListaDepartamentos;

            return PartialView(transaction.Result);
        }

        #region Edita Informe
        [HttpPost]
        [HasPermission("TRA-INFORME_ENTREVISTA_CREAR")]
        public ActionResult CrearVersion(CrearVersionInformeEntrevistaViewModel model)
        {
            EmailInformeEntrevistaViewModel modelMail = new EmailInformeEntrevistaViewModel();

            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                // At least one meeting topic is required; this check runs only once the model is
                // valid.
                if (model.ListaTemas == null)
                {
                    response.message = "Debes diligenciar por lo menos un tema de la reunión";
                    return Json(response, JsonRequestBehavior.AllowGet);

                }

                // Ids 1, 2 and 3 map to the three meeting types; any other id leaves TipoReunion
                // unset, unlike Crear, where it falls to Correo.
                if (model.TipoReunionId == 1)
                {
                    modelMail.TipoReunion = "Presencial";
                }

                if (model.TipoReunionId == 2)
                {
                    modelMail.TipoReunion = "Telefónica";
                }

                if (model.TipoReunionId == 3)
                {
                    modelMail.TipoReunion = "Correo";
                }

                // Carga lista de asistentes
                if (model.ListaAsistentesAgencia != null)
                {
                    foreach (var asistente in model.ListaAsistentesAgencia)
                    {
                        // The version model posts attendees and clients with lowercase property
                        // names (nombre, email, copia), unlike the create model.
                        modelMail.ListaAsistentes.Add(asistente.nombre);
                    }
                }

                // Carga lista de terceros
                if (model.ListaClientesVersion != null)
                {
                    foreach (var cliente in model.ListaClientesVersion)
                    {
                        modelMail.ListaClientes.Add(cliente.nombre);
                    }
                }


                // Guarda la nueva version del informe en la BD.
                model.UsuariosId = Sesion.GetId();
                // The model carries the session user id set just before; Result holds the new
                // version id used by every lookup that follows.
                var transaction = _InformeEntrevista.CrearVersion(model);


                if (transaction.State == TransactionState.Ok)
                {
                    long id = transaction.Result;
                    // Commitments are reloaded by the new version id, so the email lists what was
                    // stored for this version.
                    transaction = _InformeEntrevista.ListarCompromisosAgencia<EmailInformeEntrevistaViewModel.CompromisoAgencia>(id);
                    modelMail.ListaCompromisosAgencia = transaction.Result;

                    transaction = _InformeEntrevista.ListarCompromisosCliente<EmailInformeEntrevistaViewModel.CompromisoCliente>(id);
                    modelMail.ListaCompromisosCliente = transaction.Result;

                    transaction = _InformeEntrevista.NombreCliente(model.OtId);

                    if (transaction.State == TransactionState.Error)
                    {
                        response.message = transaction.Message;
                        return Json(response, JsonRequestBehavior.AllowGet);
                    }
                    string nombreCliente = transaction.Result;
                    // Unlike Crear, the version email also carries the note and takes date, place
                    // and description from FechaReunion, LugarReunion and InformacionGeneral.
                    modelMail.Nota = model.Nota;
                    modelMail.HoraInicio = model.HoraInicio;
                    modelMail.HoraFin = model.HoraFin;
                    modelMail.Titulo = model.Titulo;
                    modelMail.Cliente = nombreCliente;
                    modelMail.FechaReunionYLugar = string.Format("{0};{1}", model.FechaReunion, model.LugarReunion);
                    modelMail.Descripcion = model.InformacionGeneral;

                    transaction = _InformeEntrevista.ListaCorreos<CorreoInformeEntrevistaViewModel>(id);
                    if (transaction.State == TransactionState.Error)
                    {
                        response.message = transaction.Message;
                        return Json(response, JsonRequestBehavior.AllowGet);
                    }
                    var correos = transaction.Result;

                    List<string> correosEnviar = new List<string>();
                    List<string> correosCopia = new List<string>();

                    // Same routing as Crear: Copia false goes to To, anything else to CC.
                    foreach (var item in correos)
                    {
                        if (item.Copia == false) { correosEnviar.Add(item.Correo); }
                        else
                        {
                            correosCopia.Add(item.Correo);
                        }
                    }

                    if (model.ListaClientesVersion != null)
                    {
                        foreach (var item in model.ListaClientesVersion)
                        {
                            if (item.copia == false)
                            {
                                correosEnviar.Add(item.email);
                            }
                            else
                            {
                                correosCopia.Add(item.email);

                            }
                        }
                    }

                    // enviar el correo electrónico
                    string mensaje = Mail.RenderView("~/Areas/Trafico/Views/InformeEntrevista/TemplateEmail.cshtml", modelMail, "~/Views/Shared/_LayoutMail.cshtml");
                    transaction = Mail.EnviarConCopia(model.Titulo, mensaje, correosEnviar, correosCopia, null);
                }
                // After a successful save this is the email send result; a failed save is reported
                // with its own message and no email.
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
