/*
 * Handles a company's payroll files: uploading an Excel payroll, listing, downloading and
 * deleting. Creating a payroll runs three steps in order. Archivo.GuardarArchivo stores the
 * upload, ArchivoExcel.TransformarEnLista reads the stored result into DatoNominaViewModel rows,
 * and NominaBl.Crear saves those rows with the company, month, year, stored path and original file
 * name. Descargar later reads the file back from that stored path, so the file written during
 * creation must stay where it was saved. Listing is scoped by the company id taken from the route.
 */
using BL.Gestion;
using SelraVia.Areas.Gestion.Models;
using PPE.Utils;
using SelraVia.Helpers;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class NominaController : Controller
    {
        /// <summary>
        /// Business-layer object created without a session model and shared by every action of this
        /// controller instance.
        /// </summary>
        private NominaBl _nominaBl;

        public NominaController()
        {
            _nominaBl = new NominaBl();
        }

        /// <summary>
        /// GET
        /// Vista de inicio del módulo
        /// </summary>
        [HasPermission("GES-NOMINA_MENU")]
        public ActionResult Menu(long id)
        {
            // In the GET views, the route id is the company id, and the view model carries it to
            // the page.
            MenuNominaViewModel model = new MenuNominaViewModel()
            {
                EmpresaId = id
            };

            return View(model);
        }

        /// <summary>
        /// GET
        /// Vista de crear nómina
        /// </summary>
        [HasPermission("GES-NOMINA_CREAR")]
        public ActionResult Crear(long id)
        {
            CargarNominaViewModel model = new CargarNominaViewModel
            {
                EmpresaId = id
            };

            return View(model);
        }

        /// <summary>
        /// POST
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-NOMINA_CREAR")]
        public ActionResult Crear(CargarNominaViewModel model)
        {
            // Results are reported through ModelState and the same view is re-rendered. Failures
            // use the key "Error", and the final outcome uses "Error" or "Success".
            if (!ModelState.IsValid)
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            else
            {
                // Se guarda el archivo
                Transaction transaction = Archivo.GuardarArchivo(
                    model.Nomina,
                    "Nomina",
                    Archivo.TipoArchivoPermitido.Excel,
                    (int)Archivo.PesoPermitido.SinLimite);

                // The upload is accepted only as an Excel type and has no size limit. If saving
                // fails, parsing is never attempted.
                if (transaction.State == TransactionState.Unsatisfactory) // Falló guardar el archivo
                {
                    ModelState.AddModelError("Error", transaction.Message);
                    return View(model);
                }

                // The saved result is used twice: it is the input to the Excel parser, and it is
                // cast to string as RutaArchivo. It must therefore be the stored path as a string,
                // or the cast throws.
                dynamic result = transaction.Result;

                // Carga de la lista de la nómina basado en el archivo excel
                transaction = ArchivoExcel.TransformarEnLista<DatoNominaViewModel>(result);

                // If parsing fails, the error is shown and no payroll is created.
                if (transaction.State == TransactionState.Unsatisfactory) // Falló cargar la lista
                {
                    ModelState.AddModelError("Error", transaction.Message);
                    return View(model);
                }

                // Guardar la nómina con todos los datos obtenidos
                string fileName = model.Nomina.FileName;
                // Datos is cast to List<DatoNominaViewModel>. NombreArchivo is the client's
                // original file name, which Descargar later uses as the download name.
                CrearNominaViewModel modelCrear = new CrearNominaViewModel()
                {
                    EmpresaId = model.EmpresaId,
                    Mes = model.Mes,
                    Ano = model.Ano,
                    Datos = (List<DatoNominaViewModel>)transaction.Result,
                    RutaArchivo = (string)result,
                    NombreArchivo = fileName
                };

                transaction = _nominaBl.Crear(modelCrear);

                // Success is also added as a model error, under the key "Success", so
                // ModelState.IsValid is false afterwards and the view tells the outcomes apart by
                // key.
                string stateName = transaction.State == TransactionState.Unsatisfactory ?
                    "Error" :
                    "Success";

                ModelState.AddModelError(stateName, transaction.Message);
            }

            return View(model);
        }

        /// <summary>
        /// GET
        /// Vista de listar nóminas
        /// </summary>
        [HasPermission("GES-NOMINA_LISTAR")]
        public ActionResult Listar(long id)
        {
            ListarNominaViewModel model = new ListarNominaViewModel()
            {
                EmpresaId = id
            };

            return View(model);
        }

        /// <summary>
        /// POST
        /// </summary>
        [HttpPost]
        [HasPermission("GES-NOMINA_LISTAR")]
        public ActionResult Listar(long id, RequestDT request)
        {
            // Table request for the payrolls of company id. Its response follows the same shape as
            // the other list actions: error is always set, and recordsTotal and data are set only
            // on success.
            Transaction transaction = _nominaBl.Listar<NominaViewModel>(id, request);

            ResponseDT response = new ResponseDT() { error = transaction.Message };

            if (transaction.State == TransactionState.Unsatisfactory)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// GET
        /// </summary>
        [HasPermission("GES-NOMINA_DESCARGAR")]
        public ActionResult Descargar(long id)
        {
            // Here id is the payroll id, not the company id.
            Transaction transaction = _nominaBl.ConsultarArchivo<NominaArchivoModel>(id);

            if (transaction.State == TransactionState.Unsatisfactory)
                return new HttpStatusCodeResult(500, transaction.Message);

            NominaArchivoModel model = transaction.Result as NominaArchivoModel;
            // The whole file is read into memory from the stored path. A missing file throws
            // instead of producing the 500 result above.
            byte[] bytes = System.IO.File.ReadAllBytes(model.RutaArchivo);

            // Sent as application/octet-stream under the name recorded when the file was uploaded.
            return File(bytes, "application/octet-stream", model.NombreArchivo);
        }

        /// <summary>
        /// POST
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-NOMINA_ELIMINAR")]
        public ActionResult Eliminar(EliminarNominaViewModel model)
        {
            Transaction transaction;
            ResponseP response = new ResponseP();

            // ModelState is not checked here, and only model.Id reaches the business layer.
            transaction = _nominaBl.Eliminar(model.Id);

            response.message = transaction.Message;
            // The state is false only for Unsatisfactory.
            response.state = transaction.State == TransactionState.Unsatisfactory ? false : true;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
