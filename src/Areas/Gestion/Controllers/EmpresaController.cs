/*
 * Serves the Empresa screens of the Gestion area. It has pages that list, view, create and edit
 * Empresa records, and JSON endpoints for file uploads, director and social-network lookups, a
 * data-table feed and a legal-note query. Every action delegates to business-layer classes that
 * return a Transaction. The controller turns that Transaction's State, Result and Message into a
 * view, a ResponseP or ResponseDT JSON body, or an HTTP 500 carrying the message. Image handling
 * is two-step: CrearUpload or EditarUpload stores a posted file as a temporary file, and the Crear
 * or Editar post later crops the logo and copies temporary files into permanent folders before
 * saving.
 */
using SelraVia.Areas.Gestion.Models;
using BL.Gestion;
using BL.Parametrizacion;
using PPE.Utils;
using System.Web.Mvc;
using System.Web;
using SelraVia.Helpers;
using System.Linq;
using System.Collections.Generic;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class EmpresaController : Controller
    {
        /// <summary>
        /// Business-layer object built once per controller instance from the current session model.
        /// Every Empresa query and save below goes through it, while option lists for countries,
        /// people and locations use separate Bl objects constructed with null.
        /// </summary>
        private EmpresaBl _empresaBl;

        public EmpresaController()
        {
            // ASP.NET MVC creates a controller per request, so this reads the session of the
            // request being served.
            _empresaBl = new EmpresaBl(Sesion.GetSesionModel());
        }

        [HasPermission("GES-EMPLEADO_CREAR")]
        public ActionResult AgregarRedSocial()
        {
            // The partial view gets a newly constructed RedSocialEmpresaViewModel, so the fragment
            // starts with no values filled in.
            RedSocialEmpresaViewModel model = new RedSocialEmpresaViewModel();
            return PartialView(model);
        }

        /// <page>Gestion/Empresa/_Listar</page>
        [HasPermission("GES-EMPRESA_LISTAR")]
        public ActionResult Listar()
        {
            Transaction t = _empresaBl.Listar<EmpresaViewModel>();
            // A business-layer error ends the request with a 500 whose status description is the
            // Transaction message, and no view is rendered.
            if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);
            // The as-cast yields null instead of throwing if Result is not a
            // List<EmpresaViewModel>, in which case the view receives a null list.
            var lista = t.Result as List<EmpresaViewModel>;
            ListarEmpresaViewModel model = new ListarEmpresaViewModel
            {
                ListaEmpresas = lista
            };
            // These ViewBag entries turn on the Gestion sub-navigation bar and mark its AGENCIA
            // item as active.
            ViewBag.SubNavbarGestion = true;
            ViewBag.SubNavbarGestionItemActive = "AGENCIA";
            return View(model);
        }

        /// <page>Gestion/Empresa/_Crear</page>
        [HasPermission("GES-EMPRESA_CREAR")]
        public ActionResult Crear()
        {
            // Option lists load one after another and the first failure returns 500 before the
            // view is built. A failed person lookup therefore discards the country list already
            // loaded.
            PaisBl paisBl = new PaisBl(null);
            Transaction t = paisBl.ListarOpciones<SelectListItem>();
            if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);
            CrearEmpresaViewModel model = new CrearEmpresaViewModel
            {
                ListaPaises = t.Result
            };

            PersonaBl personaBl = new PersonaBl(null);
            t = personaBl.ListarOpciones<SelectListItem>();
            if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);
            model.ListaPersonas = t.Result;

            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_CREAR")]
        public ActionResult Crear(CrearEmpresaViewModel model)
        {
            ResponseP json = new ResponseP();
            // On validation failure only the message is set on the response; state and data are
            // not assigned here.
            if (!ModelState.IsValid)
                json.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                Transaction t = new Transaction();
                // The logo must already exist as a temporary upload. It is cropped first, then
                // copied into the Gestion/Empresa folder, and the copy's path is what LogoPath
                // stores. A failure in either step returns 500 before anything is saved.
                if (model.Logo != null)
                {
                    t = UploadP.ImageCrop(model.Logo);
                    if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);
                    t = UploadP.CopyTemporaryFile(model.Logo.Image.Name, model.Logo.Image.Path, "Gestion/Empresa");
                    if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);
                    model.LogoPath = t.Result.Path;
                }

                if (model.RedesSociales != null)
                {
                    // Each social-network logo is copied into Gestion/Empresa/RedSocial without
                    // cropping. Items without a logo keep whatever LogoRedSocialPath they were
                    // posted with. A failure partway through returns 500 after the earlier logos
                    // have already been copied.
                    foreach (var item in model.RedesSociales)
                    {
                        if (item.LogoRedSocial != null)
                        {
                            t = UploadP.CopyTemporaryFile(item.LogoRedSocial.Name, item.LogoRedSocial.Path, "Gestion/Empresa/RedSocial");
                            if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);
                            item.LogoRedSocialPath = t.Result.Path;
                        }
                    }
                }
                
                // The record is saved only after every file copy has succeeded, so the stored
                // paths refer to copied files. The Transaction result is returned to the client as
                // data.
                t = _empresaBl.Crear(model);

                json.state = t.State == TransactionState.Ok ? true : false;
                json.data = t.Result;
                json.message = t.Message;
            }
            // Validation and business errors both come back as HTTP 200 JSON; only crop and copy
            // failures produce a 500.
            return Json(json, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("GES-EMPRESA_CREAR")]
        public ActionResult CrearUpload(HttpPostedFileBase file)
        {
            // The response starts as a failure so that a post with no file reports that nothing
            // was selected.
            ResponseP json = new ResponseP{ state = false, data = null, message = "Ningún archivo fue seleccionado. Intente nuevamente." };
            if (file != null)
            {
                // Any file type is accepted. The saved temporary file's Result becomes the JSON
                // data, and the state is true only for an Ok Transaction.
                Transaction t = UploadP.SaveTemporaryFile(file, UploadP.FileTypes.All);
                json = new ResponseP { state = t.State == TransactionState.Ok ? true : false, data = t.Result, message = t.Message };
            }
            return Json(json, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-EMPRESA_CREAR")]
        public ActionResult CrearUploadImageEmpresa()
        {
            return PartialView();
        }

        /// <page>Gestion/Empresa/_Menu</page>
        [HasPermission("GES-EMPRESA_MENU")]
        public ActionResult Menu(long id)
        {
            // Only the name and logo are queried. The id is then set on the model from the route
            // value, not from the query result.
            Transaction t = _empresaBl.ConsultarNombreLogo<MenuEmpresaViewModel>(id);
            if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);

            MenuEmpresaViewModel model = t.Result as MenuEmpresaViewModel;
            model.Id = id;
            return View(model);
        }

        /// <page>Gestion/Empresa/_Ver</page>
        [HasPermission("GES-EMPRESA_VER")]
        public ActionResult Ver(long id)
        {
            // Ver and Editar call the same Consultar, with a second generic type for the
            // social-network rows. Ver passes false where Editar passes true.
            Transaction t = _empresaBl.Consultar<ConsultarEmpresaViewModel, RedSocialEmpresaViewModel>(id, false);
            if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);

            ConsultarEmpresaViewModel model = t.Result as ConsultarEmpresaViewModel;

            return View(model);
        }

        /// <page>Gestion/Empresa/_Editar</page>
        [HasPermission("GES-EMPRESA_EDITAR")]
        public ActionResult Editar(long id)
        {
            Transaction t = _empresaBl.Consultar<EditarEmpresaViewModel, RedSocialEmpresaViewModel>(id, true);
            if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);

            EditarEmpresaViewModel model = t.Result as EditarEmpresaViewModel;

            PaisBl paisBl = new PaisBl(null);
            t = paisBl.ListarOpciones<SelectListItem>();
            if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);
            model.ListaPaises = t.Result;

            // Dependent lists are loaded from the stored record: departments and compensation
            // funds by its PaisId, and cities by its DepartamentoId. As a result, the dropdowns
            // open matching the saved location.
            DepartamentoBl departamentoBl = new DepartamentoBl(null);
            t = departamentoBl.ListarOpcionesPorPais<SelectListItem>(model.PaisId);
            if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);
            model.ListaDepartamentos = t.Result;

            CiudadBl ciudadBl = new CiudadBl(null);
            t = ciudadBl.ListarOpcionesPorDepartamento<SelectListItem>(model.DepartamentoId);
            if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);
            model.ListaCiudades = t.Result;

            CajaCompensacionBl cajaCompensacionBl = new CajaCompensacionBl(null);
            t = cajaCompensacionBl.ListarOpcionesPorPais<SelectListItem>(model.PaisId);
            if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);
            model.ListaCajasCompensacion = t.Result;

            PersonaBl personaBl = new PersonaBl(null);
            t = personaBl.ListarOpciones<SelectListItem>();
            if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);
            model.ListaPersonas = t.Result;

            return View(model);
        }

        [HttpPost]
        [HasPermission("GES-EMPRESA_EDITAR")]
        public ActionResult ListarDirectoresPorEmpresa(long empresaId)
        {
            // Errors do not become a 500 here; a false state and the message are returned inside
            // the JSON body.
            Transaction t = _empresaBl.ListarDirectoresPorEmpresa<SelectListItem>(empresaId);
            ResponseP json = new ResponseP { data = t.Result, state = t.State == TransactionState.Ok ? true : false, message = t.Message };
            return Json(json, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("GES-EMPRESA_EDITAR")]
        public ActionResult ListarRedesSocialesPorEmpresa(long empresaId)
        {
            Transaction t = _empresaBl.ListarRedesSocialesPorEmpresa<RedSocialEmpresaViewModel>(empresaId);
            ResponseP json = new ResponseP { data = t.Result, state = t.State == TransactionState.Ok ? true : false, message = t.Message };
            return Json(json, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Copies a temporary file into the given folder and returns the copy's information. If the
        /// copy fails it returns null, so the caller does not receive the error message.
        /// </summary>
        public object CopiarImagenTemporal(FileP image, string path)
        {
            Transaction t = new Transaction();
            t = UploadP.CopyTemporaryFile(image.Name, image.Path, path);
            if (t.State == TransactionState.Error) return null;
            return t.Result;
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_EDITAR")]
        public ActionResult Editar(EditarEmpresaViewModel model)
        {
            ResponseP json = new ResponseP();
            if (!ModelState.IsValid)
            {
                json.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                Transaction t = new Transaction();
                // This follows the same crop, copy and then save order as Crear, with the same 500
                // on any file failure.
                if (model.Logo != null)
                {
                    t = UploadP.ImageCrop(model.Logo);
                    if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);
                    t = UploadP.CopyTemporaryFile(model.Logo.Image.Name, model.Logo.Image.Path, "Gestion/Empresa");
                    if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);
                    model.LogoPath = t.Result.Path;
                }

                if (model.RedesSociales != null)
                {
                    foreach (var item in model.RedesSociales)
                    {
                        if (item.LogoRedSocial != null)
                        {
                            t = UploadP.CopyTemporaryFile(item.LogoRedSocial.Name, item.LogoRedSocial.Path, "Gestion/Empresa/RedSocial");
                            if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);
                            item.LogoRedSocialPath = t.Result.Path;
                        }
                    }
                }

                t = _empresaBl.Editar(model);

                // Unlike Crear, the response carries only state and message, with no data from the
                // Transaction.
                json.state = t.State == TransactionState.Ok ? true : false;
                json.message = t.Message;
            }
            return Json(json, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-EMPRESA_EDITAR")]
        public ActionResult EditarUploadImageEmpresa()
        {
            return PartialView();
        }

        [HttpPost]
        [HasPermission("GES-EMPRESA_EDITAR")]
        public ActionResult EditarUpload(HttpPostedFileBase file)
        {
            // The posted file goes straight to SaveTemporaryFile, and its Transaction is mapped
            // field by field into the JSON response.
            Transaction t = UploadP.SaveTemporaryFile(file, UploadP.FileTypes.All);
            ResponseP json = new ResponseP{ state = t.State == TransactionState.Ok ? true : false, data = t.Result, message = t.Message };
            return Json(json, JsonRequestBehavior.AllowGet);
        }

        /// <page>Gestion/Empresa/Index</page>
        /// <summary>Lista para el dataTable del indes de empresas</summary>
        /// <returns type="JSON">Json con lista de empresas activas</returns>
        /// <param name="request" type="DtRequest">Interfaz para recibir información del data table</param>
        /// <param name="usuarioId" type="long">Código de usuario</param>
        [HttpPost]
        public ActionResult ListarActivos(RequestDT request, long? usuarioId)
        {
            // The data-table request and the optional user id are passed through as received.
            Transaction t = _empresaBl.ListarActivos<EmpresaActivaViewModel>(request, usuarioId);
            // error is filled from the message before the state is checked. On error a 500 is
            // returned instead, so this body is only sent after a successful query.
            ResponseDT response = new ResponseDT
            {
                error = t.Message
            };
            if (t.State == TransactionState.Error) return new HttpStatusCodeResult(500, t.Message);

            response.data = t.Result;
            // Only recordsTotal is copied from the Transaction; any other ResponseDT counts are
            // left unassigned here.
            response.recordsTotal = t.RecordsTotal;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ConsultarNotaLegalPorId(long id)
        {
            Transaction t = _empresaBl.ConsultarNotaLegalPorId(id);
            ResponseP json = new ResponseP
            {
                message = t.Message
            };
            // state becomes true only for Ok. Message and data are sent whatever the outcome, so
            // on failure data holds whatever Result contains.
            if (t.State == TransactionState.Ok)
                json.state = true;
            json.data = t.Result;
            return Json(json, JsonRequestBehavior.AllowGet);
        }
    }
}
