/*
 * Serves the work-order screens of the Trafico area. GET actions build view models and dropdown
 * lists into views, and POST actions pass submitted models to the shared OrdenTrabajoBl and wrap
 * its result as JSON. Every business call returns a transaction whose State, Message and Result
 * are copied out, plus RecordsTotal for paged lists. Views turn an Error state into HTTP 500,
 * while JSON endpoints report it through a state flag or error field. Several views load the order
 * first and then fetch option lists keyed by its fields, so that load must come first.
 */
using SelraVia.Areas.Trafico.Models;
using PPE.Utils;
using System.IO;
using System.IO.Compression;
using System.Web.Mvc;
using BL.General;
using BL.Gestion;
using BL.Trafico;

namespace SelraVia.Areas.Trafico.Controllers
{
    /// <summary>
    /// These class-level attributes apply to every action, including the option endpoints that
    /// carry no HasPermission of their own.
    /// </summary>
    [Authorize]
    [AuthorizeP]
    public class OrdenTrabajoController : Controller
    {
        /// <summary>
        /// Shared by all actions of one controller instance and built with the session model read
        /// at construction time, so each action works against that session.
        /// </summary>
        private OrdenTrabajoBl _ordenTrabajoBl;
        public OrdenTrabajoController()
        {
            _ordenTrabajoBl = new OrdenTrabajoBl(Sesion.GetSesionModel());
        }

        /// <summary>
        /// Combines static option lists from TraficoCustom with the year list from the database; if
        /// the year query fails, the page is not rendered and a 500 with the business message is
        /// returned instead.
        /// </summary>
        [HasPermission("TRA-ORDEN_TRABAJO_LISTAR")]
        public ActionResult Listar()
        {
            var model = new OrdenTrabajoListarViewModel
            {
                ListaEstados = TraficoCustom.ListaOrdenTrabajoEstadosConEstadoTrasladada,
                ListaTiposAsignaciones = TraficoCustom.ListaTareasTiposAsignacion,
                ListaTareasEstados = TraficoCustom.ListaTareaEstados,
                ListaTareaTiposCreacion = TraficoCustom.ListaTareaTiposCreacion,
                ListaTiposCreacion	= TraficoCustom.ListaOrdenesTrabajoTipoCreacion,
            };

            var transaction = _ordenTrabajoBl.ConsultarListaAnios<SelectListItem>();

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
               
            model.ListaAnios = transaction.Result;

            return View(model);
        }

        /// <summary>
        /// Paged list endpoint: the table request, creation type, optional state and optional year
        /// go to the business layer unchanged. The error field is filled from Message before the
        /// state check, so a successful call still carries that text. On Error, recordsTotal and
        /// data stay at their defaults.
        /// </summary>
        [HttpPost]
        [HasPermission("TRA-ORDEN_TRABAJO_LISTAR")]
        public ActionResult Listar(RequestDT request, long tipoCreacionId, long? estado, int? anio)
        {
            var transaction = _ordenTrabajoBl.Listar<OrdenTrabajoViewModel>(request, tipoCreacionId, estado, anio);
            ResponseDT response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Both option lists come from business classes bound to the current session, so they are
        /// filtered per user; the first failure stops with a 500 and the second query is never run.
        /// </summary>
        [HasPermission("TRA-ORDEN_TRABAJO_CREAR")]
        public ActionResult Crear()
        {
            UsuarioEmpresaBl _usuarioEmpresaBl = new UsuarioEmpresaBl(Sesion.GetSesionModel());
            var transaction = _usuarioEmpresaBl.ListarOpcionesPorUsuario<SelectListItem>();

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var model = new CrearOrdenTrabajoViewModel
            {
                ListaEmpresas = transaction.Result
            };

            UsuarioDirectorBl _usuarioDirectorBl = new UsuarioDirectorBl(Sesion.GetSesionModel());
            transaction = _usuarioDirectorBl.ListarOpcionesPorUsuario<SelectListItem>();

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            model.ListaDirectores = transaction.Result;

            return PartialView(model);
        }

        /// <summary>
        /// An invalid model returns the fixed validation message without reaching the business
        /// layer, leaving state unset. Otherwise Result is passed back in data so the client gets
        /// what Crear produced.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("TRA-ORDEN_TRABAJO_CREAR")]
        public ActionResult Crear(CrearOrdenTrabajoViewModel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            var transaction = _ordenTrabajoBl.Crear(model);
            response.state	= transaction.State == TransactionState.Ok;
            response.message = transaction.Message;
            response.data	= transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Read-only view: the order is loaded with the second argument false, as in CambiarEstado
        /// and Trasladar, while Editar passes true.
        /// </summary>
        [HasPermission("TRA-ORDEN_TRABAJO_CONSULTAR")]
        public ActionResult Consultar(long id)
        {
            var transaction = _ordenTrabajoBl.Consultar<ConsultarOrdenTrabajoViewModel>(id, false);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            ConsultarOrdenTrabajoViewModel model = transaction.Result as ConsultarOrdenTrabajoViewModel;
            return PartialView(model);
        }

        /// <summary>
        /// The order is loaded first because the executive and contact lists are filtered by its
        /// EmpresaId and ClienteId; a failure at any of the four steps returns a 500 and skips the
        /// rest.
        /// </summary>
        [HasPermission("TRA-ORDEN_TRABAJO_EDITAR")]
        public ActionResult Editar(long id)
        {
            var transaction = _ordenTrabajoBl.Consultar<EditarOrdenTrabajoViewModel>(id, true);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            // Modelo a editar
            EditarOrdenTrabajoViewModel model = transaction.Result as EditarOrdenTrabajoViewModel;
            //Directores
            UsuarioDirectorBl _usuarioDirectorBl = new UsuarioDirectorBl(Sesion.GetSesionModel());
            transaction = _usuarioDirectorBl.ListarOpcionesPorUsuario<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            model.ListaDirectores = transaction.Result;
            //Ejecutivos
            UsuarioEmpresaBl _usuarioEmpresaBl = new UsuarioEmpresaBl(Sesion.GetSesionModel());
            transaction = _usuarioEmpresaBl.ListarOpcionesUsuariosPorEmpresa<SelectListItem>(model.EmpresaId);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            model.ListaEjecutivos = transaction.Result;
            // Both dropdowns get the same list object from one query, so any change made to one
            // list also appears in the other.
            model.ListaProductoresEjecutivos = transaction.Result;

            //Contactos
            EmpresaClienteContactoBl _empresaClienteContactoBl = new EmpresaClienteContactoBl();
            transaction = _empresaClienteContactoBl.ListarOpciones<SelectListItem>(model.EmpresaId, model.ClienteId);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            model.ListaProfesionalesCliente = transaction.Result;

            return PartialView(model);
        }

        /// <summary>
        /// Same validation guard as Crear, but only state and message are returned; the edited data
        /// is not echoed back.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("TRA-ORDEN_TRABAJO_EDITAR")]
        public ActionResult Editar(EditarOrdenTrabajoViewModel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            var transaction = _ordenTrabajoBl.Editar(model);

            response.state = transaction.State == TransactionState.Ok;
            response.message = transaction.Message;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loads only the order code for the header; on failure it returns a bare 500 with no
        /// message. The id is kept in the model so the view can send it back to the POST action.
        /// </summary>
        [HasPermission("TRA-ORDEN_TRABAJO_EDITAR")]
        public ActionResult ListarHistorialCambios(long id)
        {
            var transaction = _ordenTrabajoBl.ConsultarCodigo(id);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500);

            var model = new OrdenTrabajoListarHistorialCambiosViewModel
            {
                Codigo			 = transaction.Result,
                OrdenTrabajoId	 = id
            };
            
            return PartialView(model);
        }

        /// <summary>
        /// Returns one page of the change history for the given order, with the same error and
        /// recordsTotal handling as the POST Listar.
        /// </summary>
        [HttpPost]
        [HasPermission("TRA-ORDEN_TRABAJO_EDITAR")]
        public ActionResult ListarHistorialCambios(long ordenTrabajoId, RequestDT request)
        {
            var transaction = _ordenTrabajoBl.ListarHistorialCambios<OrdenTrabajoHistorialCambioViewModel>(ordenTrabajoId, request);
            ResponseDT response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Chooses which reasons to offer from the current state.
        /// </summary>
        [HasPermission("TRA-ORDEN_TRABAJO_CAMBIAR_ESTADO")]
        public ActionResult CambiarEstado(long id)
        {
            var transaction = _ordenTrabajoBl.Consultar<OrdenTrabajoCambiarEstadoViewModel>(id, false);
            
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            OrdenTrabajoCambiarEstadoViewModel model = transaction.Result as OrdenTrabajoCambiarEstadoViewModel;

            // An order whose EstadoId equals the Abierta value gets the Cerrar reasons; any other
            // state gets the Abrir reasons. For example, an open order is offered closing reasons
            // and a closed one reopening reasons. GetHashCode is used here to compare the enum
            // members as numbers.
            var tipo = model.EstadoId == TraficoCustom.EstadoOrdenTrabajo.Abierta.GetHashCode()
                ? TraficoCustom.OrdenTrabajoTipoRazon.Cerrar.GetHashCode()
                : TraficoCustom.OrdenTrabajoTipoRazon.Abrir.GetHashCode();

            OrdenTrabajoRazonesBl _ordenTrabajoRazonesBl = new OrdenTrabajoRazonesBl();
            transaction = _ordenTrabajoRazonesBl.ListarOpcionesPorTipo<SelectListItem>((long)tipo);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            model.ListaRazones = transaction.Result;

            return PartialView(model);
        }

        /// <summary>
        /// The model carries the order id, target state and chosen reason from the form; the
        /// business layer applies them and only state and message come back.
        /// </summary>
        [HttpPost]
        [HasPermission("TRA-ORDEN_TRABAJO_CAMBIAR_ESTADO")]
        public ActionResult CambiarEstado(OrdenTrabajoCambiarEstadoViewModel model)
        {
            var transaction = _ordenTrabajoBl.CambiarEstado(model);
            ResponseP response = new ResponseP
            {
                state = transaction.State == TransactionState.Ok,
                message = transaction.Message,
            };
            
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The target clients are limited to those of the order's own company, so the order must be
        /// loaded before the list is fetched.
        /// </summary>
        [HasPermission("TRA-ORDEN_TRABAJO_TRASLADAR")]
        public ActionResult Trasladar(long id)
        {
            var transaction = _ordenTrabajoBl.Consultar<TrasladarOrdenTrabajoViewModel>(id, false);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            TrasladarOrdenTrabajoViewModel model = transaction.Result as TrasladarOrdenTrabajoViewModel;

            UsuarioClienteBl _usuarioClienteBl = new UsuarioClienteBl(Sesion.GetSesionModel());
            transaction = _usuarioClienteBl.ListarOpcionesPorEmpresa<SelectListItem>(model.EmpresaId);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            model.ListaClientes = transaction.Result;

            return PartialView(model);
        }

        /// <summary>
        /// Hands the chosen destination to the business layer and reports only whether it succeeded
        /// and its message.
        /// </summary>
        [HttpPost]
        [HasPermission("TRA-ORDEN_TRABAJO_TRASLADAR")]
        public ActionResult Trasladar(TrasladarOrdenTrabajoViewModel model)
        {
            var transaction = _ordenTrabajoBl.Trasladar(model);

            ResponseP response = new ResponseP
            {
                state = transaction.State == TransactionState.Ok,
                message = transaction.Message,
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns options for a product and company as JSON. data is set from Result whatever the
        /// state, so the client must check state before using it.
        /// </summary>
        [HttpPost]
        public ActionResult ListaOpcionesPorProducto(long id, long empresaId)
        {
            var transaction = _ordenTrabajoBl.ListarOpcionesPorProducto<SelectListItem>(id, empresaId);

            ResponseP response = new ResponseP
            {
                state = transaction.State == TransactionState.Ok,
                data = transaction.Result,
                message = transaction.Message,
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same JSON option shape, filtered by client and company.
        /// </summary>
        [HttpPost]
        public ActionResult ListaOpcionesPorClienteYEmpresa(long clienteId, long empresaId)
        {
            var transaction = _ordenTrabajoBl.ListaOpcionesPorClienteYEmpresa<SelectListItem>(clienteId, empresaId);

            ResponseP response = new ResponseP
            {
                data = transaction.Result,
                state = transaction.State == TransactionState.Ok,
                message = transaction.Message,
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same JSON option shape, filtered by company, client and state together.
        /// </summary>
        [HttpPost]
        public ActionResult ListarOpcionesPorEmpresaClienteEstado(long empresaId, long clienteId, long estadoId)
        {
            var transaction = _ordenTrabajoBl.ListarOpcionesPorEmpresaClienteEstado<SelectListItem>(empresaId, clienteId, estadoId);

            ResponseP response = new ResponseP
            {
                data = transaction.Result,
                message = transaction.Message,
                state = transaction.State == TransactionState.Ok,
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Writes straight to the response instead of returning an ActionResult. The zip at the
        /// configured uploads path is opened or created on disk, its Readme.txt is replaced, and
        /// the file is then sent as an attachment.
        /// </summary>
        [HasPermission("TRA-ORDEN_TRABAJO_LISTAR")]
        public void DescargarArchivos()
        {
            var ruta = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["UploadsPathBase"] + "release.zip");
            using (FileStream zipFile = new FileStream(ruta, FileMode.OpenOrCreate))
            {
                // Update mode allows entries to be removed and added in place; the archive writes
                // its changes when disposed, which must happen before the file is transmitted.
                using (ZipArchive o = new ZipArchive(zipFile, ZipArchiveMode.Update))
                {
                    // CreateEntry does not replace an entry of the same name, so the old
                    // Readme.txt is deleted first to keep one copy in the archive.
                    ZipArchiveEntry existente = o.GetEntry("Readme.txt");
                    if (existente != null)
                        existente.Delete();
                    ZipArchiveEntry readmeEntry = o.CreateEntry("Readme.txt");
                    using (StreamWriter writer = new StreamWriter(readmeEntry.Open()))
                    {
                        writer.WriteLine("Information about this package.");
                        writer.WriteLine("========================");

                    }
                }
            }
            // By this point every using block has closed the writer, the archive and the file
            // stream, so the file on disk is complete before TransmitFile reads it.
            Response.ContentType = "application/zip";
            Response.AddHeader("Content-Disposition", "attachment; filename=release.zip");
            Response.TransmitFile(ruta);
    }

        /// <summary>
        /// The optional state is passed on unchanged to Bloquear, which decides what a null value
        /// means; the result comes back with data, recordsTotal, message and a state flag.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("TRA-ORDEN_TRABAJO_BLOQUEO")]
        public ActionResult Bloqueo(long ordentrabajoId, long? estado)
        {
            var transaction = _ordenTrabajoBl.Bloquear(ordentrabajoId, estado);

            ResponseDT response = new ResponseDT
            {
                data = transaction.Result,
                recordsTotal = transaction.RecordsTotal,
                message = transaction.Message,
                state = transaction.State == TransactionState.Ok,
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the company's business-unit user options in the same JSON shape as the other
        /// option endpoints.
        /// </summary>
        [HttpPost]
        public ActionResult ListarOpcionesUsuariosUnidadNegocio(long empresaId)
        {
            var transaction = _ordenTrabajoBl.ListaOpcionesPorUnidadNegocioYEmpresa<SelectListItem>(empresaId);

            ResponseP response = new ResponseP
            {
                data = transaction.Result,
                state = transaction.State == TransactionState.Ok,
                message = transaction.Message,
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
