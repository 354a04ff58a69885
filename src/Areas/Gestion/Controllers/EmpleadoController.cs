/*
 * Serves the employee screens of one company: a paged employee list, a creation form, an edit page
 * built from separately loaded sections, a read-only view, and the retire and reintegrate dialogs.
 * Every action follows the same path: it creates business objects, calls a method that returns a
 * transaction with State, Message and Result, and checks State before using Result. Full pages and
 * partials answer an error state with HTTP 500 carrying the message, while the JSON endpoints put
 * the message in the response object instead. The only shared state is the employee business
 * object built from the session in the constructor. A photo is first stored as a temporary file by
 * EditarUpload, and the create and edit posts copy it into its final folder before saving.
 */
using BL.General;
using BL.Gestion;
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    /// <summary>
    /// Authorize requires an authenticated user for every action here; AuthorizeP is applied at
    /// class level as well, and most actions add their own HasPermission code on top.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class EmpleadoController : Controller
    {
        /// <summary>
        /// The employee business object is the only one built with the session model; every other
        /// business object in this controller is created with a parameterless constructor inside
        /// the action that uses it.
        /// </summary>
        private EmpleadoBl _empleadoBl;
        #region Constructor
        public EmpleadoController()
        {
            // The session model is read once, when the controller instance is constructed, so all
            // employee calls made through this instance use that snapshot.
            _empleadoBl = new EmpleadoBl(Sesion.GetSesionModel());
        }
        #endregion
        #region Template
        /// <summary>
        /// Builds the list page for the company given by id. The company query must run first
        /// because it creates the view model, and the later calls only fill its option lists. Any
        /// failed query stops the action with HTTP 500 and the query message.
        /// </summary>
        [HasPermission("GES-EMPLEADO_LISTAR")]
        public ActionResult Listar(long id)
        {
            EmpresaBl empresaBl = new BL.Gestion.EmpresaBl();
            // The type argument selects which view model the business layer fills with the company
            // name and logo.
            var transaction = empresaBl.ConsultarNombreLogo<ListarEmpleadoViewModel>(id);
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            //Obtiene la información de la empresa, para mostrar en la vista.
            ListarEmpleadoViewModel model = transaction.Result as ListarEmpleadoViewModel;
            // The company id is taken from the route, not from the query result.
            model.EmpresaId = id;
            UnidadDeNegocioBl unidadesDeNegocioBl = new BL.Gestion.UnidadDeNegocioBl();
            // Business units are limited to the same company id, while the position options
            // requested below are not filtered by company.
            transaction = unidadesDeNegocioBl.ListarOpcionesPorEmpresa<SelectListItem>(id);
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.UnidadesNegocio = transaction.Result;
            CargoBl cargoBl = new CargoBl();
            transaction = cargoBl.ListarOpciones<SelectListItem>();
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.Cargos = transaction.Result;
            //Retorna la vista
            return View(model);
        }
        /// <summary>
        /// Returns one page of employees as JSON for the grid of the company given by id.
        /// </summary>
        [HttpPost, HasPermission("GES-EMPLEADO_LISTAR")]
        public ActionResult Listar(long id, RequestDT request)
        {
            var transaction = _empleadoBl.Listar<EmpleadoViewModel>(id, request);
            // The error text is copied from the transaction on both outcomes, so a successful
            // response may still carry whatever message the business layer set.
            ResponseDT response = new ResponseDT
            {
                error = transaction.Message
            };
            // On failure the client gets the error with no rows and no total, because recordsTotal
            // and data are filled only after this check.
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Returns area options as JSON for the given id. The state flag is set to true only after
        /// a successful query; on failure only the error message is filled.
        /// </summary>
        [HttpPost]
        public ActionResult ListarOpcionesAreas(long id)
        {
            AreaBl areaBl = new AreaBl();
            var transaction = areaBl.ListarOpciones<SelectListItem>(id);
            ResponseDT response = new ResponseDT
            {
                error = transaction.Message
            };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.data = transaction.Result;
            response.state = true;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        [HttpPost]
        public ActionResult ListarOpcionesDepto(long id)
        {
            // The id is handed to the business layer as a country id, so the options returned are
            // the departments of that country.
            DepartamentoBl departamentoBl = new BL.Parametrizacion.DepartamentoBl();
            var transaction = departamentoBl.ListarOpcionesPorPais<SelectListItem>(id);
            ResponseDT response = new ResponseDT()
            {
                state = false,
                error = transaction.Message
            };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.data = transaction.Result;
            response.state = true;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        [HttpPost]
        public ActionResult ListarOpcionesMpio(long id)
        {
            CiudadBl ciudadBl = new BL.Parametrizacion.CiudadBl();
            // The id is used as a department id and the result is the cities of that department.
            var transaction = ciudadBl.ListarOpcionesPorDepartamento<SelectListItem>(id);
            ResponseDT response = new ResponseDT()
            {
                error = transaction.Message,
                state = false

            };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.data = transaction.Result;
            response.state = true;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        [HttpPost]
        public ActionResult ListarOpcionesEmpresas(long id)
        {
            BL.Gestion.EmpresaBl empresaBl = new BL.Gestion.EmpresaBl();
            // The id is used as a city id, and the result is the companies linked to that city.
            var transaction = empresaBl.ListarOpcionesPorCiudadId<SelectListItem>(id);
            ResponseDT response = new ResponseDT()
            {
                error = transaction.Message,
                state = false
            };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.data = transaction.Result;
            response.state = true;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        [HttpPost]
        public ActionResult ListarOpcionesUnidadesNegocio(long id)
        {
            UnidadDeNegocioBl unidadDeNegocioBl = new UnidadDeNegocioBl();
            // The id is used as a company id, and the result is that company's business units.
            var transaction = unidadDeNegocioBl.ListarOpcionesPorEmpresa<SelectListItem>(id);
            ResponseDT response = new ResponseDT()
            {
                error = transaction.Message,
                state = false
            };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.data = transaction.Result;
            response.state = true;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Returns the children recorded for the employee given by id as JSON rows.
        /// </summary>
        [HttpPost]
        public ActionResult ListarHijosEmpleados(long id)
        {
             AreaBl areaBl = new AreaBl();
            PersonaBl personaBl = new PersonaBl();
            // The type argument decides the row shape the business layer fills for each child.
            var transaction = _empleadoBl.ConsultarDatosHijos<CrearEmpleadoHijoViewModel>(id);
            ResponseDT response = new ResponseDT
            {
                error = transaction.Message
            };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            // Result is handled as dynamic, so Count is resolved at run time and the result must
            // expose a Count member.
            dynamic model = transaction.Result;
            // The null test short-circuits before Count is read. For example, a list of three
            // children gives recordsTotal 3, and a null or empty result gives 0.
            response.recordsTotal = (model != null && model.Count > 0)
                                          ? model.Count
                                          : 0;
            response.data = model;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same JSON shape as the children endpoint, but for the salary distribution rows of the
        /// employee given by id.
        /// </summary>
        [HttpPost]
        public ActionResult ListarDistribucionSalarialEmpleados(long id)
        {
            AreaBl areaBl = new AreaBl();
            PersonaBl personaBl = new PersonaBl();
            var transaction1 = _empleadoBl.ConsultarDistribucionSalarial<CrearEmpleadoDetInfoSalariaDistrbucionlViewModel>(id);
            ResponseDT response = new ResponseDT
            {
                error = transaction1.Message
            };
            if (transaction1.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            dynamic model1 = transaction1.Result;
            // A null result or an empty list gives recordsTotal 0; a list of two distribution rows
            // gives 2.
            response.recordsTotal = (model1 != null && model1.Count > 0)
                                          ? model1.Count
                                          : 0;
            response.data = model1;
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Builds the full creation form for the company given by id. The order matters: the
        /// company query creates the model, and the company's country has to be known before the
        /// health, severance, occupational risk, pension, compensation fund and contract type lists
        /// can be fetched, because all of them are filtered by that country.
        /// </summary>
        [HasPermission("GES-EMPLEADO_CREAR")]
        public ActionResult Crear(long id)
        {
            BL.Gestion.EmpresaBl empresaBl = new BL.Gestion.EmpresaBl();
            var transaction = empresaBl.ConsultarNombreLogo<CrearEmpleadoViewModel>(id);
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            //Obtiene la información de la empresa, para mostrar en la vista.
            CrearEmpleadoViewModel model = transaction.Result as CrearEmpleadoViewModel;
            // The company id comes from the route and is stored on the model alongside the queried
            // company data.
            model.EmpresaId = id;
            SexoBl sexoBl = new BL.General.SexoBl();
            transaction = sexoBl.ListarOpciones<SelectListItem>();
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            // The same sex option list is assigned to basic data, emergency contact and spouse, so
            // the three sections share one list instance.
            model.DatosBasicos.ListaSexos = transaction.Result;
            model.ContactoEmergencia.ListaSexos = transaction.Result;
            model.Conyugue.ListaSexos = transaction.Result;
            TipoDocumentoBl tipoDocumnetoBl = new TipoDocumentoBl();
            transaction = tipoDocumnetoBl.ListarOpciones<SelectListItem>();
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            // As with sexes, a single document type list is shared by the three person sections.
            model.DatosBasicos.ListaTiposDocumento = transaction.Result;
            model.ContactoEmergencia.ListaTiposDocumento = transaction.Result;
            model.Conyugue.ListaTiposDocumento = transaction.Result;
            // The spouse detail starts as an empty object, so a new employee has a non-null spouse
            // section.
            model.Conyugue.DetalleConyugue = new CrearEmpleadoDetalleConyugueViewModel();
            EstadoCivilBl estadoCivilBl = new BL.General.EstadoCivilBl();
            transaction = estadoCivilBl.ListarOpciones<SelectListItem>();
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            // Marital status and blood type options are needed only in the basic data section.
            model.DatosBasicos.ListaEstadosCiviles = transaction.Result;
            RHBl rhBl = new RHBl();
            transaction = rhBl.ListarOpciones<SelectListItem>();
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.DatosBasicos.ListaRH = transaction.Result;
            ParentescoBl parentescoBl = new ParentescoBl();
            transaction = parentescoBl.ListarOpciones<SelectListItem>();
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            // The cast assumes the business layer returns a concrete List of SelectListItem; any
            // other collection type would throw InvalidCastException.
            List<SelectListItem> parentescosGenericos = (List<SelectListItem>)transaction.Result;
            // The emergency contact list drops every item whose Text is exactly "Conyugue". The
            // string comparison is ordinal and case-sensitive, so an item spelled with a different
            // case would stay in the list.
            model.ContactoEmergencia.ListaTiposParentescos = parentescosGenericos.Where(item => item.Text != "Conyugue").ToList();
            // The same company id is now used to look up its country.
            transaction = empresaBl.ConsultarPaisPorId(id);
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            // This country id is reused by the six country-filtered queries that follow.
            long PaisId = transaction.Result;
            EntidadSaludBl entidadSaludBl = new BL.Parametrizacion.EntidadSaludBl();
            transaction = entidadSaludBl.ListarOpciones<SelectListItem>(PaisId);
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.SeguridadSocial.ListaTiposEps = transaction.Result;
            EntidadCesantiaBl entidadCesantiaBl = new EntidadCesantiaBl();
            transaction = entidadCesantiaBl.ListarOpcionesPorPais<SelectListItem>(PaisId);
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.SeguridadSocial.ListaTiposCesantias = transaction.Result;
            ARLBl arlBl = new ARLBl();
            transaction = arlBl.ListarOpcionesPorPais<SelectListItem>(PaisId);
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.SeguridadSocial.ListaTiposArl = transaction.Result;
            EntidadPensionBl entidadPensionBl = new EntidadPensionBl();
            transaction = entidadPensionBl.ListarOpcionesPorPais<SelectListItem>(PaisId);
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.SeguridadSocial.ListaTiposFondosPensiones = transaction.Result;
            CajaCompensacionBl cajaCompensacionBl = new CajaCompensacionBl();
            transaction = cajaCompensacionBl.ListarOpcionesPorPais<SelectListItem>(PaisId);
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.SeguridadSocial.ListaTiposCajasComp = transaction.Result;

            UnidadDeNegocioBl unidadesDeNegocioBl = new BL.Gestion.UnidadDeNegocioBl();
            // Business units are fetched by company id, not by country.
            transaction = unidadesDeNegocioBl.ListarOpcionesPorEmpresa<SelectListItem>(id);
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.InformacionLaboral.UnidadesNegocio = transaction.Result;
            TipoContratoBl tipoContratoBl = new BL.Parametrizacion.TipoContratoBl();
            // Contract types are filtered by the company's country.
            transaction = tipoContratoBl.ListarOpciones<SelectListItem>(PaisId);
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.InformacionLaboral.TiposContratos = transaction.Result;
            CargoBl cargoBl = new CargoBl();
            // Positions are not filtered at all, so every option the business layer returns is
            // offered.
            transaction = cargoBl.ListarOpciones<SelectListItem>();
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.InformacionLaboral.Cargos = transaction.Result;
            PaisBl paisBl = new BL.Parametrizacion.PaisBl();
            // The salary section offers every country, independent of the company's own country.
            transaction = paisBl.ListarOpciones<SelectListItem>();
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.InformacionSalarial.Paises = transaction.Result;
            empresaBl = new BL.Gestion.EmpresaBl();
            // The salary section offers all companies in active state, not just the company being
            // edited.
            transaction = empresaBl.ListarOpcionesPorEstadoActivo<SelectListItem>();
            //Verifica que la consulta esté correcta.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.InformacionSalarial.EmpresasSalario = transaction.Result;
            //Redirige a la vista.
            return View(model);
        }
      
        /// <summary>
        /// Returns an empty spouse detail partial with only its sex and document type options
        /// filled.
        /// </summary>
        [HasPermission("GES-EMPLEADO_CREAR")]
        public ActionResult CrearConyugue()
        {
            CrearEmpleadoDetalleConyugueViewModel model = new CrearEmpleadoDetalleConyugueViewModel();
            SexoBl sexoBl = new BL.General.SexoBl();
            var transaction = sexoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaSexos = transaction.Result;
            TipoDocumentoBl tipoDocumnetoBl = new TipoDocumentoBl();
            transaction = tipoDocumnetoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaTiposDocumento = transaction.Result;
            return PartialView(model);
        }
        /// <summary>
        /// Renders a salary distribution partial, keeping any values already bound from the request
        /// and adding the country list.
        /// </summary>
        [HasPermission("GES-EMPLEADO_CREAR")]
        public ActionResult CrearDistribucionSalarial(CrearEmpleadoInfoSalariaDistrbucionlViewModel model)
        {
            PaisBl paisBl = new BL.Parametrizacion.PaisBl();
            // A null model is replaced by a fresh one so that the country list can always be
            // assigned.
            model = model ?? new CrearEmpleadoInfoSalariaDistrbucionlViewModel();
            var transaction = paisBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.Paises = transaction.Result;

            return PartialView(model);
        }
        /// <summary>
        /// Returns an empty child partial with the document type and sex options.
        /// </summary>
        [HasPermission("GES-EMPLEADO_CREAR")]
        public ActionResult AgregarHijo()
        {
            CrearEmpleadoHijoViewModel model = new CrearEmpleadoHijoViewModel();
            TipoDocumentoBl tipoDocumnetoBl = new TipoDocumentoBl();
            var transaction = tipoDocumnetoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaTiposDocumento = transaction.Result;
            SexoBl sexoBl = new BL.General.SexoBl();
            transaction = sexoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaSexos = transaction.Result;
            return PartialView(model);
        }
        /// <summary>
        /// No child data is queried here; the model holds only option lists, and the doc value
        /// reaches the view solely through ViewBag.DocumentoDetalle.
        /// </summary>
        [HasPermission("GES-EMPLEADO_CREAR")]
        public ActionResult EditarHijo(string doc)
        {
            CrearEmpleadoHijoViewModel model = new CrearEmpleadoHijoViewModel();
            TipoDocumentoBl tipoDocumnetoBl = new TipoDocumentoBl();
            var transaction = tipoDocumnetoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaTiposDocumento = transaction.Result;
            SexoBl sexoBl = new BL.General.SexoBl();
            transaction = sexoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaSexos = transaction.Result;
            ViewBag.DocumentoDetalle = doc;
            return PartialView(model);
        }



        /// <summary>
        /// Receives the creation form as separate sections. The default model binder fills each
        /// parameter from the fields prefixed with its name, so the form field prefixes must match
        /// these parameter names.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-EMPLEADO_CREAR")]
        public ActionResult Crear(
                                    long empresaId,
                                    CrearEmpleadoDatosBasicosViewModel DatosBasicos,
                                    CrearEmpleadoContactoEmergenciaViewModel ContactoEmergencia,
                                    CrearEmpleadoConyugueViewModel Conyugue,
                                    CrearEmpleadoHijosViewModel Hijos,
                                    CrearEmpleadoSeguridadSocialViewModel SeguridadSocial,
                                    CrearEmpleadoInfoLaboralViewModel InformacionLaboral,
                                    CrearEmpleadoInfoSalarialViewModel InformacionSalarial
                                  )
        {
            ResponseP response = new ResponseP();
            if (!ModelState.IsValid)
            {
                // All validation messages are joined with ". ". For example, two errors "A" and
                // "B" produce "Verificar el formulario. A. B". The response state keeps its
                // default value because nothing assigns it on this path.
                response.message = "Verificar el formulario. " + string.Join(". ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage));
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            // The sections and the company id are combined into one creation model before the
            // photo step and the save.
            var model = new Models.CrearEmpleadoViewModel(empresaId, DatosBasicos, ContactoEmergencia, Conyugue, Hijos, SeguridadSocial, InformacionLaboral, InformacionSalarial) ;

            // A photo must already exist as a temporary file given by Name and Path, which is the
            // shape EditarUpload stores. A failed copy returns HTTP 500 instead of the JSON
            // response that the validation and save outcomes use.
            if (model.DatosBasicos.Foto != null)
            {
                // Copy file from temporal folder to real folder
                var transaction = UploadP.CopyTemporaryFile(model.DatosBasicos.Foto.Name, model.DatosBasicos.Foto.Path, "Gestion/Empleado");
                if (transaction.State == TransactionState.Error)
                    return new HttpStatusCodeResult(500, transaction.Message);
                // The copied file reference replaces the temporary one, so the business layer
                // saves the final location.
                model.DatosBasicos.Foto = transaction.Result;
            }

            var transaction2 = _empleadoBl.Crear(model);
            // The JSON state is true only when the save reports Ok, and the business layer message
            // is passed through on both outcomes.
            response.state = transaction2.State == TransactionState.Ok;
            response.message = transaction2.Message;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the basic data partial of the employee given by id. A failure in either of the
        /// two lookups is not reported: the form just stays empty, while any failure when loading
        /// the option lists returns HTTP 500.
        /// </summary>
        public ActionResult CargarDatosBasicos(long id, string edicion = "No")
        {
            PersonaBl personaBl = new BL.Gestion.PersonaBl();
            CrearEmpleadoDatosBasicosViewModel modelo1 = new CrearEmpleadoDatosBasicosViewModel();

            #region Lista las opciones del formulario en modo edición.

            var transaction = _empleadoBl.ConsultarDetalleEmpleado<EditarEmpleadoViewModel>(id);
            if (transaction.State == TransactionState.Ok)
            {
                // The employee detail supplies only the person id here; the person data itself
                // comes from the second query.
                long personaId = transaction.Result.PersonaId;
                transaction = personaBl.Consultar<EditarPersonaViewModel>(personaId, false);
                if (transaction.State == TransactionState.Ok)
                {
                    modelo1.PersonaId = transaction.Result.Id;
                    modelo1.Documento = transaction.Result.Documento;
                    // Convert.ToInt32 yields 0 for a null object and throws OverflowException for
                    // values outside the int range; the same holds for the sex, blood type and
                    // marital status ids below.
                    modelo1.TipoDocumentoId = Convert.ToInt32(transaction.Result.TipoDocumentoId);
                    modelo1.PrimerNombre = transaction.Result.PrimerNombre;
                    modelo1.SegundoNombre = transaction.Result.SegundoNombre;
                    modelo1.PrimerApellido = transaction.Result.PrimerApellido;
                    modelo1.SegundoApellido = transaction.Result.SegundoApellido;
                    modelo1.SexoId = Convert.ToInt32(transaction.Result.SexoId);
                    modelo1.FechaNacimiento = transaction.Result.FechaNacimiento;
                    modelo1.Correo = transaction.Result.Correo;
                    modelo1.Direccion = transaction.Result.Direcciones;
                    modelo1.Telefono = transaction.Result.Telefonos;
                    modelo1.Celular = transaction.Result.Celulares;
                    modelo1.RHId = Convert.ToInt32(transaction.Result.RHId);
                    modelo1.EstadoCivilId = Convert.ToInt32(transaction.Result.EstadoCivilId);
                    // A person without a stored photo path gets the default image. Url.Content
                    // resolves the "~/" app-relative path to a URL the browser can use.
                    if (transaction.Result.FotoPath == null)
                    {
                        modelo1.FotoPath = Url.Content("~/Content/images/foto-por-defecto.jpg");
                    }
                    else
                    {
                        modelo1.FotoPath = Url.Content(transaction.Result.FotoPath);
                    }
                }
            }
            SexoBl sexoBl = new BL.General.SexoBl();
            transaction = sexoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo1.ListaSexos = transaction.Result;
            TipoDocumentoBl tipoDocumnetoBl = new TipoDocumentoBl();
            transaction = tipoDocumnetoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo1.ListaTiposDocumento = transaction.Result;
            EstadoCivilBl estadoCivilBl = new BL.General.EstadoCivilBl();
            transaction = estadoCivilBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo1.ListaEstadosCiviles = transaction.Result;
            RHBl rhBl = new RHBl();
            transaction = rhBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo1.ListaRH = transaction.Result;

            // The edit mode flag reaches the view as a string, with "No" as the default value when
            // the caller does not pass one.
            ViewBag.Edicion = edicion;

            #endregion
            // The full view path is given because the partial's name differs from the action name.
            return PartialView("~/Areas/Gestion/Views/Empleado/_DatosBasicos.cshtml", modelo1);
        }

        /// <summary>
        /// Builds the emergency contact partial for the employee given by id. When the contact
        /// query fails or returns null, a blank contact is used instead.
        /// </summary>
        public ActionResult CargarContactoEmergencia(long id)
        {
            PersonaBl personaBl = new BL.Gestion.PersonaBl();
            CrearEmpleadoContactoEmergenciaViewModel modelo2 = new CrearEmpleadoContactoEmergenciaViewModel();

            #region Lista las opciones del formulario en modo edición.

            var transaction = _empleadoBl.ConsultarDatosContactoEmergencia<CrearEmpleadoContactoEmergenciaViewModel>(id);
            if (transaction.State == TransactionState.Ok)
            {
                // The queried contact replaces the whole model, which is why the option lists are
                // assigned after this step; assigning them earlier would lose them.
                if ((CrearEmpleadoContactoEmergenciaViewModel)transaction.Result != null)
                    modelo2 = (CrearEmpleadoContactoEmergenciaViewModel)transaction.Result;
            }

            SexoBl sexoBl = new BL.General.SexoBl();
            transaction = sexoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo2.ListaSexos = transaction.Result;
            TipoDocumentoBl tipoDocumnetoBl = new TipoDocumentoBl();
            transaction = tipoDocumnetoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo2.ListaTiposDocumento = transaction.Result;
            ParentescoBl parentescoBl = new ParentescoBl();
            transaction = parentescoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            List<SelectListItem> parentescosGenericos = (List<SelectListItem>)transaction.Result;
            // As in the creation form, items whose Text is exactly "Conyugue" are excluded from
            // the relationship options.
            modelo2.ListaTiposParentescos = parentescosGenericos.Where(item => item.Text != "Conyugue").ToList();

            #endregion
            return PartialView("~/Areas/Gestion/Views/Empleado/_ContactoEmergencia.cshtml", modelo2);
        }

        /// <summary>
        /// Builds the spouse partial for the employee given by id. The spouse is treated as
        /// registered only when the query returns a non-empty spouse document.
        /// </summary>
        public ActionResult CargarConyugue(long id)
        {
            PersonaBl personaBl = new BL.Gestion.PersonaBl();
            CrearEmpleadoConyugueViewModel modelo3 = new CrearEmpleadoConyugueViewModel();

            #region Lista las opciones del formulario en modo edición.

            var transaction = _empleadoBl.ConsultarDatosConyugue<CrearEmpleadoDetalleConyugueViewModel>(id);
            // The detail starts empty, so the view receives a non-null spouse detail even when
            // nothing is registered.
            modelo3.DetalleConyugue = new CrearEmpleadoDetalleConyugueViewModel();
            if (transaction.State == TransactionState.Ok)
            {
                if ((CrearEmpleadoDetalleConyugueViewModel)transaction.Result != null)
                {
                    
                    if (transaction.Result != null)
                    {
                        if (!String.IsNullOrEmpty(transaction.Result.DocumentoConyugue))
                        {
                            // The registration is recorded twice, once as a boolean and once as
                            // the string "True".
                            modelo3.RegistroConyugue = true;
                            modelo3.EstadoRegistroConyugue = "True";
                            modelo3.DetalleConyugue = (CrearEmpleadoDetalleConyugueViewModel)transaction.Result;
                        }
                    }
                }

                
            }

            SexoBl sexoBl = new BL.General.SexoBl();
            transaction = sexoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            // The option lists go on the outer spouse model, not on DetalleConyugue.
            modelo3.ListaSexos = transaction.Result;
            TipoDocumentoBl tipoDocumnetoBl = new TipoDocumentoBl();
            transaction = tipoDocumnetoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo3.ListaTiposDocumento = transaction.Result;

            #endregion
            return PartialView("~/Areas/Gestion/Views/Empleado/_Conyugue.cshtml", modelo3);
        }

        /// <summary>
        /// No model is passed to this partial; child rows are served separately as JSON by
        /// ListarHijosEmpleados.
        /// </summary>
        public ActionResult CargarHijos()
        {
            return PartialView("~/Areas/Gestion/Views/Empleado/_Hijos.cshtml");
        }

        /// <summary>
        /// Builds the social security partial for the employee given by id. The employee's company
        /// decides which country filters the entity lists, so the detail query must come before the
        /// country lookup.
        /// </summary>
        public ActionResult CargarSeguridadSocial(long id)
        {
            PersonaBl personaBl = new BL.Gestion.PersonaBl();
            CrearEmpleadoSeguridadSocialViewModel modelo4 = new CrearEmpleadoSeguridadSocialViewModel();

            #region Lista las opciones del formulario en modo edición.

            var transaction = _empleadoBl.ConsultarDetalleEmpleado<CrearEmpleadoSeguridadSocialViewModel>(id);
            if (transaction.State == TransactionState.Ok)
            {
                // The queried detail replaces the blank model. If the query fails, the blank
                // model's EmpresaId is what gets passed to the country lookup.
                modelo4 = transaction.Result;
            }
            EmpresaBl empresaBl = new BL.Gestion.EmpresaBl();
            // Unlike in Crear, the country here comes from the employee's stored company, not from
            // the route id.
            transaction = empresaBl.ConsultarPaisPorId(modelo4.EmpresaId);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            long PaisId = transaction.Result;

            EntidadSaludBl entidadSaludBl = new BL.Parametrizacion.EntidadSaludBl();
            transaction = entidadSaludBl.ListarOpciones<SelectListItem>(PaisId);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo4.ListaTiposEps = transaction.Result;
            EntidadCesantiaBl entidadCesantiaBl = new EntidadCesantiaBl();
            transaction = entidadCesantiaBl.ListarOpcionesPorPais<SelectListItem>(PaisId);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo4.ListaTiposCesantias = transaction.Result;
            ARLBl ARlBl = new BL.Parametrizacion.ARLBl();
            transaction = ARlBl.ListarOpcionesPorPais<SelectListItem>(PaisId);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo4.ListaTiposArl = transaction.Result;
            EntidadPensionBl entidadPensionBl = new EntidadPensionBl();
            transaction = entidadPensionBl.ListarOpcionesPorPais<SelectListItem>(PaisId);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo4.ListaTiposFondosPensiones = transaction.Result;
            CajaCompensacionBl cajaCompensacionBl = new CajaCompensacionBl();
            transaction = cajaCompensacionBl.ListarOpcionesPorPais<SelectListItem>(PaisId);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo4.ListaTiposCajasComp = transaction.Result;
            #endregion
            return PartialView("~/Areas/Gestion/Views/Empleado/_SeguridadSocial.cshtml", modelo4);
        }

        /// <summary>
        /// Builds the employment partial for the employee given by id. Business units follow the
        /// employee's company, and contract types follow that company's country.
        /// </summary>
        public ActionResult CargarInformacionLaboral(long id)
        {
            PersonaBl personaBl = new BL.Gestion.PersonaBl();
            EmpresaBl empresaBl = new BL.Gestion.EmpresaBl();
            CrearEmpleadoInfoLaboralViewModel modelo5 = new CrearEmpleadoInfoLaboralViewModel();

            #region Lista las opciones del formulario en modo edición.

            // On a failed detail query the blank model stays in place, and its EmpresaId is used
            // for both the country lookup and the business unit lookup.
            var transaction = _empleadoBl.ConsultarDetalleEmpleado<CrearEmpleadoInfoLaboralViewModel>(id);
            if (transaction.State == TransactionState.Ok)
            {
                modelo5 = transaction.Result;
            }

            transaction = empresaBl.ConsultarPaisPorId(modelo5.EmpresaId);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            long PaisId = transaction.Result;

            UnidadDeNegocioBl unidadDeNegocioBl = new UnidadDeNegocioBl();
            transaction = unidadDeNegocioBl.ListarOpcionesPorEmpresa<SelectListItem>(modelo5.EmpresaId);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo5.UnidadesNegocio = transaction.Result;
            TipoContratoBl tipoContratoBl = new BL.Parametrizacion.TipoContratoBl();
            transaction = tipoContratoBl.ListarOpciones<SelectListItem>(PaisId);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo5.TiposContratos = transaction.Result;
            CargoBl cargoBl = new CargoBl();
            transaction = cargoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo5.Cargos = transaction.Result;

            #endregion
            return PartialView("~/Areas/Gestion/Views/Empleado/_InformacionLaboral.cshtml", modelo5);
        }

        /// <summary>
        /// Builds the salary partial for the employee given by id. Its country and active company
        /// lists do not depend on the employee's company, so no country lookup is needed.
        /// </summary>
        public ActionResult CargarInformacionSalarial(long id)
        {
            PersonaBl personaBl = new BL.Gestion.PersonaBl();
            PaisBl paisBl = new BL.Parametrizacion.PaisBl();
            EmpresaBl empresaBl = new BL.Gestion.EmpresaBl();
            CrearEmpleadoInfoSalarialViewModel modelo6 = new CrearEmpleadoInfoSalarialViewModel();

            #region Lista las opciones del formulario en modo edición.

            var transaction = _empleadoBl.ConsultarDetalleEmpleado<CrearEmpleadoInfoSalarialViewModel>(id);
            if (transaction.State == TransactionState.Ok)
            {
                modelo6 = transaction.Result;
            }
            transaction = paisBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo6.Paises = transaction.Result;
            transaction = empresaBl.ListarOpcionesPorEstadoActivo<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            modelo6.EmpresasSalario = transaction.Result;
            #endregion
            return PartialView("~/Areas/Gestion/Views/Empleado/_InformacionSalarial.cshtml", modelo6);
        }




        #endregion
        #region Ver

        /// <summary>
        /// Read-only view of the employee given by id; a failed query returns HTTP 500.
        /// </summary>
        [HasPermission("GES-EMPLEADO_VER")]
        public ActionResult Ver(long id)
        {
            var transaction = _empleadoBl.Consultar<VerEmpleadoViewModel>(id, false);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            // Because the model is dynamic, the View overload is chosen at run time from the
            // actual type of the result.
            dynamic model = transaction.Result;
            return View(model);
        }

        #endregion

        #region Editar

        // Function for return View with model
        [HasPermission("GES-EMPLEADO_EDITAR")]
        public ActionResult Editar(long id)
        {
            // No employee data is read here. The sections are served by the Cargar* actions, each
            // keyed by the employee id stored on this model.
            EditarEmpleadoViewModel model = new EditarEmpleadoViewModel
            {
                EmpleadoId = id
            };
            return View(model);
        }

        /// <summary>
        /// Unlike Crear, an invalid model does not return early; it falls through to the single
        /// JSON return, with only the message filled.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken]
        [HasPermission("GES-EMPLEADO_EDITAR")]
        public ActionResult Editar(
                                    long empleadoId,
                                    CrearEmpleadoDatosBasicosViewModel DatosBasicos,
                                    CrearEmpleadoContactoEmergenciaViewModel ContactoEmergencia,
                                    CrearEmpleadoConyugueViewModel Conyugue,
                                    CrearEmpleadoHijosViewModel Hijos,
                                    CrearEmpleadoSeguridadSocialViewModel SeguridadSocial,
                                    CrearEmpleadoInfoLaboralViewModel InformacionLaboral,
                                    CrearEmpleadoInfoSalarialViewModel InformacionSalarial
                                    )
        {
            ResponseP response = new ResponseP();
             if (!ModelState.IsValid)
                response.message = "Verificar el formulario. " + string.Join(". ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage));
            else
            {

                // This initial Transaction is overwritten either by the photo copy or by the save
                // before it is read.
                var transaction = new Transaction();
                var model = new Models.EditarEmpleadoViewModel(empleadoId, DatosBasicos, ContactoEmergencia, Conyugue, Hijos, SeguridadSocial, InformacionLaboral, InformacionSalarial);

                // A photo is copied from its temporary location exactly as in Crear, and a failed
                // copy likewise returns HTTP 500 instead of JSON.
                if (model.DatosBasicos.Foto != null)
                {
                    transaction = UploadP.CopyTemporaryFile(model.DatosBasicos.Foto.Name, model.DatosBasicos.Foto.Path, "Gestion/Empleado");
                    if (transaction.State == TransactionState.Error)
                        return new HttpStatusCodeResult(500, transaction.Message);
                    model.DatosBasicos.Foto = transaction.Result;
                }

                transaction = _empleadoBl.Editar(model);
                // The state is true only when the edit reports Ok.
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Stores an uploaded file as a temporary file accepting any file type. The data returned
        /// is the temporary file reference that the Crear and Editar posts later copy into its
        /// final folder.
        /// </summary>
        [HttpPost]
        [HasPermission("GES-EMPLEADO_EDITAR")]
        public ActionResult EditarUpload(HttpPostedFileBase file)
        {
            var transaction = UploadP.SaveTemporaryFile(file, UploadP.FileTypes.All);
            ResponseP response = new ResponseP
            {
                state = transaction.State == TransactionState.Ok,
                data = transaction.Result,
                message = transaction.Message
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion
        #region Retirar

        [HasPermission("GES-EMPLEADO_RETIRAR")]
        public ActionResult Retirar(long id)
        {
            // Loads the data for the retire dialog of the employee given by id and renders it as a
            // partial; a failed query returns HTTP 500.
            var transaction = _empleadoBl.ConsultarDatosRetirar<RetirarEmpleadoViewModel>(id);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            dynamic model = transaction.Result;
            return PartialView(model);
        }

        /// <summary>
        /// A failed validation returns a fixed message without listing the individual errors, and
        /// the state is only set when the business call runs.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-EMPLEADO_RETIRAR")]
        public ActionResult Retirar(RetirarEmpleadoViewModel model)
        {
            ResponseP response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _empleadoBl.Retirar(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion
        #region Reintegrar

        [HasPermission("GES-EMPLEADO_REINTEGRAR")]
        public ActionResult Reintegrar(long id)
        {
            // Loads the reintegrate dialog data for the employee given by id, with the same error
            // handling as the retire dialog.
            var transaction = _empleadoBl.ConsultarDatosReintegrar<ReintegrarEmpleadoViewModel>(id);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            dynamic model = transaction.Result;
            return PartialView(model);
        }

        /// <summary>
        /// Same flow as Retirar: a fixed message when validation fails, otherwise the state and
        /// message of the reintegrate call.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-EMPLEADO_REINTEGRAR")]
        public ActionResult Reintegrar(ReintegrarEmpleadoViewModel model)
        {
            ResponseP response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _empleadoBl.Reintegrar(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
