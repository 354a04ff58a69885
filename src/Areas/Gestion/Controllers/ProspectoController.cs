/*
 * Serves the prospect screens of one empresa in ASP.NET MVC: a DataTables-style JSON list, a
 * creation form and its save, a read-only view, and an edit form with its save. Every action calls
 * business-layer classes that return a transaction object, and each checks that object's State
 * before using Result. GET actions that fail return HTTP 500 with the transaction message, while
 * most POST actions answer with a JSON object holding state and message. The prospect business
 * object is shared by the actions and is built once per controller instance from the current
 * session.
 */
using BL.General;
using BL.Gestion;
using BL.Parametrizacion;
using BL.Reportes;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class ProspectoController : Controller
    {
        //BL
        private ProspectoBl _prospectoBl;
        public ProspectoController()
        {
            // MVC creates a controller per request by default, so the business object here is
            // bound to the session model of the request being served.
            _prospectoBl = new ProspectoBl(Sesion.GetSesionModel());
        }

        #region LISTAR
        /// <summary>
        /// Returns JSON even when the query fails, so the client table always gets a body to read.
        /// </summary>
        [HttpPost, HasPermission("GES-PROSPECTO_LISTAR")]
        public ActionResult Listar(long empresaId, RequestDT request)
        {
            var trans = _prospectoBl.Listar<ProspectoViewModel>(empresaId, request);
            var response = new ResponseDT();
            // The message is copied before the state check, so on success the response carries
            // whatever message the business layer returned.
            response.error = trans.Message;

            // On error only error is filled; recordsTotal and data stay at their defaults.
            if (trans.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = trans.RecordsTotal;
            response.data = trans.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion

        // GET: Gestion/Prospecto/Crear
        [HasPermission("GES-PROSPECTO_CREAR")]
        public ActionResult Crear(long id)
        {
            //Datos Basicos y NombreEmpresa
            EmpresaBl empresaBl = new EmpresaBl(null);
            // The company name and logo lookup supplies the base model, and every later step
            // attaches one option list to it.
            var trans = empresaBl.ConsultarNombreLogo<CrearProspectoViewModel>(id);

            // Each lookup below uses the same guard: the first failing step ends the action with
            // 500, and no later list is loaded.
            if (trans.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, trans.Message);
            }
            CrearProspectoViewModel model = trans.Result as CrearProspectoViewModel;
            model.EmpresaId = id;

            //Sexo
            SexoBl sexoBl = new SexoBl();
            trans = sexoBl.ListarOpciones<SelectListItem>();
            if (trans.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, trans.Message);
            }
            model.DatosBasicos.ListaSexos = (List<SelectListItem>)trans.Result;

            //TipoDocumento
            TipoDocumentoBl tipoDocumentoBl = new TipoDocumentoBl();
            trans = tipoDocumentoBl.ListarOpciones<SelectListItem>();
            if (trans.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, trans.Message);
            }
            model.DatosBasicos.ListaTiposDocumento = (List<SelectListItem>)trans.Result;

            //EstadoCivil
            EstadoCivilBl estadoCivilBl = new EstadoCivilBl();
            trans = estadoCivilBl.ListarOpciones<SelectListItem>();
            if (trans.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, trans.Message);
            }
            model.DatosBasicos.ListaEstadosCiviles = (List<SelectListItem>)trans.Result;

            //Rh
            RHBl RHBl = new RHBl();
            trans = RHBl.ListarOpciones<SelectListItem>();
            if (trans.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, trans.Message);
            }
            model.DatosBasicos.ListaRH = (List<SelectListItem>)trans.Result;

            //Pais
            trans = empresaBl.ConsultarPaisPorId(id);
            if (trans.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, trans.Message);
            }
            long paisId = (long)trans.Result;

            //Informacion Laboral

            //Unidades de Negocio
            UnidadDeNegocioBl unidadDeNegocioBl = new UnidadDeNegocioBl(null);
            // Business units are filtered by the company id, unlike sex, document type, civil
            // status, RH, position and payment mode, which are requested with no filter.
            trans = unidadDeNegocioBl.ListarOpcionesPorEmpresa<SelectListItem>(id);
            if (trans.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, trans.Message);
            }
            model.InformacionLaboral.UnidadesNegocio = (List<SelectListItem>)trans.Result;

            //Tipo de Contrato
            BL.Parametrizacion.TipoContratoBl _tipoContratoBl = new BL.Parametrizacion.TipoContratoBl(null);
            trans = _tipoContratoBl.ListarOpciones<SelectListItem>(paisId);
            if (trans.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, trans.Message);
            }
            model.InformacionLaboral.TiposContratos = (List<SelectListItem>)trans.Result;

            //Cargo
            CargoBl cargoBl = new CargoBl();
            trans = cargoBl.ListarOpciones<SelectListItem>();
            if (trans.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, trans.Message);
            }
            model.InformacionLaboral.Cargos = (List<SelectListItem>)trans.Result;

            //Modalidad de Pago
            ModalidadPagoBl modalidadPagoBl = new ModalidadPagoBl();
            trans = modalidadPagoBl.ListarOpciones<SelectListItem>();
            if (trans.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, trans.Message);
            }
            model.InformacionLaboral.ModalidadesPagos = (List<SelectListItem>)trans.Result;

            //Informacion Salarial

            //Empresa para Salario
            trans = empresaBl.ListarOpcionesPorEstadoActivo<SelectListItem>();
            if (trans.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, trans.Message);
            }


            model.InformacionSalarial.EmpresasSalario = (List<SelectListItem>)trans.Result;
            return View(model);
        }


        // POST: Gestion/Prospecto/Create
        [HttpPost, HasPermission("GES-PROSPECTO_CREAR")]
        public ActionResult Crear(long empresaId, CrearProspectoDatosBasicosViewModel DatosBasicos,
            CrearProspectoSeguridadSocialViewModel SeguridadSocial,
            CrearProspectoInfoLaboralViewModel InformacionLaboral,
            CrearProspectoInfoSalarialViewModel InformacionSalarial,
            CrearProspectoDeduccionViewModel ProspectoDeduccion)
        {
            // response.state is only set in the valid branch, so a validation failure returns the
            // default state with the joined messages.
            ResponseP response = new ResponseP();
            //Validar modelo
            if (!ModelState.IsValid)
            {
                // Gathers every validation error across all fields; for example errors "A" and "B"
                // give "Verificar el formulario. A. B".
                response.message = "Verificar el formulario. " + string.Join(". ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage));
            }
            else
            {
                // The five form sections arrive as separately bound parameters, matched by
                // parameter name, and are merged here with the company id into one model for the
                // business layer.
                CrearProspectoViewModel prospectoVM = new CrearProspectoViewModel(empresaId, DatosBasicos,
                    InformacionLaboral, InformacionSalarial, SeguridadSocial, ProspectoDeduccion);

                var trans = new Transaction();
                //Guardamos la imagen
                if (prospectoVM.DatosBasicos.Foto != null)
                {
                    // A photo is moved from its temporary upload location into "Gestion/Empleado"
                    // before the record is written, so the stored file exists before the prospect
                    // points to it.
                    trans = UploadP.CopyTemporaryFile(prospectoVM.DatosBasicos.Foto.Name, prospectoVM.DatosBasicos.Foto.Path,
                    "Gestion/Empleado");

                    // A failed copy returns 500 rather than JSON, and no prospect is created.
                    if (trans.State == TransactionState.Error)
                        return new HttpStatusCodeResult(500, trans.Message);

                    // The returned file description replaces the uploaded one, so the record saves
                    // the copied file's name and path.
                    prospectoVM.DatosBasicos.Foto = (FileP)trans.Result;
                }

                //Creamos el prospecto en BD
                trans = _prospectoBl.Crear(prospectoVM);

                //Setting
                response.state = trans.State == TransactionState.Ok;
                response.message = trans.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

       

        // GET: Ver Prospecto
        [HasPermission("GES-PROSPECTO_LISTAR")]
        public ActionResult Ver(long id)
        {
            // Viewing is guarded by the list permission, not a separate one.
            var trans = _prospectoBl.Ver<VerProspectoViewModel>(id);
            if (trans.State == TransactionState.Error) return new HttpStatusCodeResult(500, trans.Message);

            VerProspectoViewModel model = trans.Result as VerProspectoViewModel;

            return PartialView(model);
        }

        //GET: Editar Prospecto
        [HasPermission("GES-PROSPECTO_EDITAR")]
        public ActionResult Editar(long id)
        {
            // The edit model must be loaded first because the payment options are attached to it
            // afterwards.
            var trans = _prospectoBl.ConsultarEdicion<EditarProspectoViewModel>(id);
            if (trans.State == TransactionState.Error) return new HttpStatusCodeResult(500, trans.Message);

            EditarProspectoViewModel prospectoModel = trans.Result as EditarProspectoViewModel;

            ModalidadPagoBl modalidaPagoBl = new ModalidadPagoBl();
            trans = modalidaPagoBl.ListarOpciones<SelectListItem>();
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            // Payment modes are the only option list the edit form receives.
            prospectoModel.ModalidadesPagos = (List<SelectListItem>)trans.Result;

            return PartialView(prospectoModel);
        }

        //POST: Editar Prospecto
        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-PROSPECTO_EDITAR")]
        public ActionResult Editar(EditarProspectoViewModel model)
        {
            ResponseP response = new ResponseP();

            // An invalid model gets a fixed message instead of the individual validation errors.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var trans = _prospectoBl.Editar(model);

                response.state = trans.State == TransactionState.Ok;
                response.message = trans.Message;
            }

            // Success and failure of the save both return JSON; only the state flag and message
            // differ.
            return Json(response, JsonRequestBehavior.AllowGet);
        }


    }
}
