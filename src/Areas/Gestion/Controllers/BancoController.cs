/*
 * Serves the bank management screens: a bank list, view, create and edit forms, a bank menu with
 * its logo, and a credit simulation form. Each action asks a business-layer object for a
 * Transaction. An Error state either ends the request with an HTTP status code or is shown on the
 * form as a ModelState error, and a successful Result fills the view model. The create and edit
 * posts upload the welcome image and the logo through Archivo before passing the model to BancoBl,
 * then rebuild the country, department and city lists in cascade so the form can be shown again.
 * The only state kept across actions is the BancoBl instance made in the constructor.
 */
using System;
using System.Web;
using System.Web.Mvc;
using SelraVia.Areas.Gestion.Models;
using BL.Gestion;
using PPE.Utils;
using SelraVia.Helpers;
using BL.Parametrizacion;
using SelraVia.Areas.Parametrizacion.Models;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelraVia.Areas.Gestion.Controllers
{
    /// <summary>
    /// Both authorization attributes sit on the class, so they apply to every action; most actions
    /// also carry their own HasPermission code.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class BancoController : Controller
    {
        #region Variables

        /// <summary>
        /// One BancoBl is created per controller instance and reused by every action that queries
        /// or saves banks.
        /// </summary>
        private BancoBl _bancoBl;

        #endregion

        public BancoController()
        {
            _bancoBl = new BancoBl();
        }


        #region Acciones

        /// <summary>
        /// Action encargado de retornar la vista de Listar Banco
        /// </summary>
        /// <returns> Retorna vista ListarBanco </returns>
        [HasPermission("GES-BANCO_LISTAR")]
        public ActionResult Listar()
        {
            var model = new ListarBancoViewModel();

            // The generic arguments choose the item model and file model the business layer maps
            // each bank into; an Error ends the request with 500 and the message.
            Transaction trx = _bancoBl.ConsultarBancos<BancoViewModel, ArchivoModel>();
            if (trx.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trx.Message);
            
            model.ListaBancos = trx.Result;
            ViewBag.SubNavbarGestion = true;
            ViewBag.SubNavbarGestionItemActive = "BANCO";
            return View(model);
        }

        /// <summary>
        /// Action encargado de retornar la vista de Simular Credito
        /// </summary>
        /// <returns> Retorna vista SimularCredito </returns>
        public ActionResult SimularCredito(long id)
        {
            var model = new SimularCreditoViewModel();
            // The bank id is kept in the model so the post can restore ViewBag.Id, because ViewBag
            // does not survive between requests.
            model.bancoId = id; 
            ViewBag.Id = id;
            return View(model);
        }


        /// <summary>
        /// Calcula el credito en base a el monto y cantidad de meses
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SimularCredito(SimularCreditoViewModel model)
        {

            if (!ModelState.IsValid)
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            else
            {
                //Valor cuota = Capital + Intereses
                double? CapitalV = model.Valor / model.Duracion; 
                // Example with Valor 1,200,000, Duracion 12 and Tasa 0.02: capital 100,000, saldo
                // 1,100,000, interest 24,000 on the full amount, monthly payment 124,000. Being
                // nullable, every result is null if any input it uses is null.
                double? SaldoV = model.Valor - CapitalV;
                double? InteresV = model.Valor * model.Tasa;
                double? CuotaMensualV = InteresV + CapitalV;                

                string Pagodia;
                // Both texts are fixed labels placed in the summary; neither is computed from the
                // form.
                Pagodia = "Mismo día de inicio en cada mes ";

                string Meses;
                Meses = "Incremental cantidad de meses";

                // The summary is HTML built by concatenation, and each double is turned into text
                // with the current culture's default formatting.
                string msg = "<span> Resumen del crédito <br/> <br/> <B> Numero de cuota: </B> " + Meses + " <br/> <B> Fecha de pago: </B> " + Pagodia + " <br/> <B> Cuota mensual: </B> " + CuotaMensualV + " <br/> <B> Intereses: </B> " + InteresV + " <br/> <B> Capital: </B> " + CapitalV + " <br/> <B> Saldo: </B> " + SaldoV + " <br/> <br/> <br/> </span>";
                    
                // The summary travels to the view through ModelState under the key Success rather
                // than through the model.
                ModelState.AddModelError("Success", msg);
            }

            ViewBag.Id = model.bancoId;
            return View(model);
        }




        /// <summary>
        /// Action encargado de retornar la vista de Crear Banco
        /// </summary>
        /// <returns> Retorna la vista CrearBanco </returns>
        [HasPermission("GES-BANCO_CREAR")]
        public ActionResult Crear()
        {
            var model = new CrearBancoViewModel();

            PaisBl _paisBl = new PaisBl();
            // Only countries are listed here; departments and cities are filled on the post once a
            // country or department has been chosen.
            Transaction trx = _paisBl.ListarOpciones<SelectListItem>();
            
            model.ListaPaises = trx.Result;

            return View(model);
        }

        /// <summary>
        /// Action encargado de retornar la vista de Crear Banco
        /// </summary>
        /// <param name="model"> Modelo que contiene la informacion para crear el banco </param>
        /// <returns> Retorna la vista CrearBanco </returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-BANCO_CREAR")]
        public ActionResult Crear(CrearBancoViewModel model)
        {
            Transaction trx;
            if (!ModelState.IsValid)
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            else
            {
                // The welcome image is uploaded first as an image of at most one megabyte. The
                // logo is tried only if it succeeds, and the bank is created only if both succeed,
                // so the first failure is the only message shown.
                trx = Archivo.CargarArchivo(model.ImagenBienvenida, Archivo.TipoArchivoPermitido.Imagen, (int)Archivo.PesoPermitido.UnaMegaByte);
                if(trx.State == TransactionState.Error)
                    ModelState.AddModelError("Error", trx.Message);
                else
                {
                    model.ImagenModel = trx.Result;

                    trx = Archivo.CargarArchivo(model.Logo, Archivo.TipoArchivoPermitido.Imagen, (int)Archivo.PesoPermitido.UnaMegaByte);
                    if(trx.State == TransactionState.Error)
                        ModelState.AddModelError("Error", trx.Message);
                    else
                    {
                        model.LogoModel = trx.Result;

                        trx = _bancoBl.CrearBanco(model);
                        // The ModelState key is Error or Success depending on the transaction, so
                        // the view gets the outcome message either way.
                        string state = trx.State == TransactionState.Error ? "Error" : "Success";
                        ModelState.AddModelError(state, trx.Message);
                    }
                }
            }

            // This runs whether validation, upload or creation failed or succeeded, so the form
            // always comes back with its lists; a failure here ends the request with 500.
            PaisBl _paisBl = new PaisBl();
            trx = _paisBl.ListarOpciones<SelectListItem>();
            if (trx.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trx.Message);

            model.ListaPaises = trx.Result;

            // Cascade rule: a ParPaisId of zero or less stops after countries, departments load
            // only for a chosen country, and cities only for a chosen department.
            if (model.ParPaisId <= 0)
                return View(model);

            DepartamentoBl _departamentoBl = new DepartamentoBl();
            trx = _departamentoBl.ListarOpcionesPorPais<SelectListItem>(model.ParPaisId);
            if (trx.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trx.Message);

            model.ListaDepartamentos = trx.Result;

            if (model.ParDepartamentoId <= 0)
                return View(model);

            CiudadBl _ciudadBl = new CiudadBl();
            trx = _ciudadBl.ListarOpcionesPorDepartamento<SelectListItem>(model.ParDepartamentoId);
            if (trx.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trx.Message);

            model.ListaCiudades = trx.Result;

            return View(model);
        }

        /// <summary>
        /// Action encargado de retornar la vista Menu Banco
        /// </summary>
        /// <returns>Retorna la vista MenuBanco</returns>
        [HasPermission("GES-BANCO_MENU")]
        public ActionResult Menu(long id)
        {
            // Unlike the other actions, a failed logo lookup returns 400 without a message.
            Transaction trx = _bancoBl.ConsultarLogoBanco<ArchivoModel>(id);
            if (trx.State == TransactionState.Error)
                return new HttpStatusCodeResult(400);
            
            var model = new MenuBancoViewModel()
            {
                Id = id,
                LogoModel = trx.Result
            };

            return View(model);
        }

        /// <summary>
        /// Action encargado de retornar la vista Ver Banco
        /// </summary>
        /// <returns> Retorna la vista VerBanco </returns>
        [HasPermission("GES-BANCO_VER")]
        public ActionResult Ver(long id)
        {
            // Same lookup as the edit form but with false as the second argument; the result is
            // held as dynamic, so the view receives whatever runtime type the business layer
            // built.
            Transaction trx = _bancoBl.ConsultarBancoPorId<VerBancoViewModel, ArchivoModel>(id, false);
            if (trx.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trx.Message);

            dynamic model = trx.Result;

            return View(model);
        }

        /// <summary>
        /// Action encargado de retornar la vista Editar Banco
        /// </summary>
        /// <returns> Retorna la vista EditarBanco </returns>
        [HasPermission("GES-BANCO_EDITAR")]
        public ActionResult Editar(long id)
        {
            Transaction trx = _bancoBl.ConsultarBancoPorId<EditarBancoViewModel, ArchivoModel>(id, true);
            if (trx.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trx.Message);

            // Because the model is dynamic, the assignments and comparisons below are resolved at
            // run time against the object's real properties.
            dynamic model = trx.Result;

            PaisBl _paisBl = new PaisBl();
            trx = _paisBl.ListarOpciones<SelectListItem>();
            if (trx.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trx.Message);

            model.ListaPaises = trx.Result;

            // Same cascade as the create post: departments need a chosen country, cities a chosen
            // department.
            if (model.ParPaisId <= 0)
                return View(model);

            DepartamentoBl _departamentoBl = new DepartamentoBl();
            trx = _departamentoBl.ListarOpcionesPorPais<SelectListItem>(model.ParPaisId);
            if (trx.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trx.Message);

            model.ListaDepartamentos = trx.Result;

            if (model.ParDepartamentoId <= 0)
                return View(model);

            CiudadBl _ciudadBl = new CiudadBl();
            trx = _ciudadBl.ListarOpcionesPorDepartamento<SelectListItem>(model.ParDepartamentoId);
            if (trx.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trx.Message);

            model.ListaCiudades = trx.Result;

            return View(model);
        }

        /// <summary>
        /// Action encargado de retornar la vista Editar Banco
        /// </summary>
        /// <returns> Retorna la vista EditarBanco </returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-BANCO_EDITAR")]
        public ActionResult Editar(EditarBancoViewModel model)
        {
            Transaction trx;
            if (!ModelState.IsValid)
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            else
            {
                // Both files are optional on edit; each is uploaded only when a new one was
                // posted, with the same image type and one-megabyte limit.
                if (model.Logo != null)
                {
                    trx = Archivo.CargarArchivo(model.Logo, Archivo.TipoArchivoPermitido.Imagen, (int)Archivo.PesoPermitido.UnaMegaByte);
                    if (trx.State == TransactionState.Error)
                        ModelState.AddModelError("Error", trx.Message);
                    model.LogoModel = trx.Result;
                }

                if (model.ImagenBienvenida != null)
                {
                    trx = Archivo.CargarArchivo(model.ImagenBienvenida, Archivo.TipoArchivoPermitido.Imagen, (int)Archivo.PesoPermitido.UnaMegaByte);
                    if (trx.State == TransactionState.Error)
                        ModelState.AddModelError("Error", trx.Message);
                    model.ImagenBienvenidaModel = trx.Result;
                }

                // ModelState is checked again so that an upload error added above stops
                // EditarBanco from being called.
                if (ModelState.IsValid)
                {
                    trx = _bancoBl.EditarBanco(model);
                    string state = trx.State == TransactionState.Error ? "Error" : "Success";
                    ModelState.AddModelError(state, trx.Message);
                }
            }

            // The logo is read back from the stored bank whatever the outcome, replacing any
            // LogoModel set from the upload, so the view shows the logo as stored.
            trx = _bancoBl.ConsultarLogoBanco<ArchivoModel>(model.Id);
            if (trx.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trx.Message);
            
            model.LogoModel = trx.Result;

            PaisBl _paisBl = new PaisBl();
            trx = _paisBl.ListarOpciones<SelectListItem>();
            if (trx.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trx.Message);

            // As in the create post, the lists are rebuilt for every outcome, and failures in
            // these lookups end the request with 500.
            model.ListaPaises = trx.Result;

            if (model.ParPaisId <= 0)
                return View(model);

            DepartamentoBl _departamentoBl = new DepartamentoBl();
            trx = _departamentoBl.ListarOpcionesPorPais<SelectListItem>(model.ParPaisId);
            if (trx.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trx.Message);

            model.ListaDepartamentos = trx.Result;

            if (model.ParDepartamentoId <= 0)
                return View(model);

            CiudadBl _ciudadBl = new CiudadBl();
            trx = _ciudadBl.ListarOpcionesPorDepartamento<SelectListItem>(model.ParDepartamentoId);
            if (trx.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trx.Message);

            model.ListaCiudades = trx.Result;

            return View(model);
        }

        #endregion
    }
}
