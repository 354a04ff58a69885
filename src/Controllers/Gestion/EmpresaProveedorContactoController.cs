/*
 * Manages a company's supplier contacts through full-page views rather than partials: a list view
 * with a supplier dropdown, a JSON feed for the list table, and create and edit pages whose posts
 * redirect back to the list on success. Listar and the create form load the company's supplier
 * options from EmpresaProveedorBl, while the edit form takes its options from the contact business
 * layer, using the company id stored on the contact. Failed reads return HTTP 500; failed posts
 * re-render the same view, with the error added to ModelState under the key "Error".
 */
using System;
using System.Web;
using System.Web.Mvc;

using utils = PPE.Utils;

using BL.Gestion;
using SelraVia.Areas.Gestion.Models;
using PPE.Utils;

namespace SelraVia.Areas.Gestion.Controllers
{
    /// <summary>
    /// Every action requires both authorization filters and also a HasPermission code for listing,
    /// creating or editing.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class EmpresaProveedorContactoController : Controller
    {

        /// <summary>
        /// Readonly after the constructor, so every action of one controller instance uses the same
        /// business-layer object.
        /// </summary>
        private readonly EmpresaProveedorContactoBl _empresaProveedorContactoBl;

        public EmpresaProveedorContactoController()
        {
            _empresaProveedorContactoBl = new EmpresaProveedorContactoBl();
        }

        #region Metodos Action

        /// <summary>
        /// Metodo para listar todos lo contactos de un proveedor
        /// </summary>
        /// <param name="id">Empresa actual</param>
        /// <returns>Vista con el listado de contactos de proveedores</returns>
        [HasPermission("GES-EMPRESA_PROVEEDOR_CONTACTO_LISTAR")]
        public ActionResult Listar(long id)
        {
            var empresaBl = new EmpresaBl(null);
            // Reads company data into a new list view model; as casts the Result back so the id
            // and supplier list can be set on it.
            var transaction = empresaBl.ConsultarNombreLogo<ListarEmpresaProveedorContactoViewModel>(id);
            if (transaction.State == utils.TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            var result = transaction.Result as ListarEmpresaProveedorContactoViewModel;
            result.EmpresaId = id;
            //agregar la lista de proveedores
            var empresaProveedorBl =  new EmpresaProveedorBl();
            // The same transaction variable is reused; a failure here also ends the request with
            // HTTP 500 and its message.
            transaction = empresaProveedorBl.ListarOpciones<SelectListItem>(id);
            if (transaction.State == utils.TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            // The company's supplier options fill the list page's dropdown.
            result.ListaProveedores = transaction.Result;

            return View(result);
        }

        /// <summary>
        /// Metodo que permite el listado de los contactos de proveedores por empresa en ajax
        /// </summary>
        /// <param name="id">Empresa actual</param>
        /// <returns>Json para la tabla</returns>
        [HttpPost]
        [HasPermission("GES-EMPRESA_PROVEEDOR_CONTACTO_LISTAR")]
        public ActionResult Listar(long id, utils.RequestDT request)
        {
            // id here is the company, as in the GET Listar; request carries the table's paging and
            // search fields.
            var transaction = _empresaProveedorContactoBl.Listar<VerEmpresaProveedorContactoViewModel>(id, request);

            // error always receives the business message, even when the query succeeds.
            var response = new utils.ResponseDT
            {
                error = transaction.Message
            };

            // On error no rows or record count are added.
            if (transaction.State == utils.TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Metodo que muestra el formulario para crear un contacto de proveedor
        /// </summary>
        /// <param name="id">Empresa actual</param>
        /// <returns>Vista con el formulario de crear</returns>
        [HasPermission("GES-EMPRESA_PROVEEDOR_CONTACTO_CREAR")]
        public ActionResult Crear(long id)
        {
            var model = new CrearEmpresaProveedorContactoViewModel
            {
                EmpresaId = id
            };
            var proveedorBl = new EmpresaProveedorBl();
            // Supplier options are looked up with the company id from the route, so the form
            // offers that company's suppliers.
            var transaction = proveedorBl.ListarOpciones<SelectListItem>(id);
            if (transaction.State == utils.TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            model.ListaProveedor = transaction.Result;
            // The month dropdown is filled from the shared GestionCustom.ListaMeses list.
            model.ListaMes = GestionCustom.ListaMeses;

            return View(model);
        }

        /// <summary>
        /// Handles the create post: success redirects to the company's contact list, and anything
        /// else returns the same view with a model error.
        /// </summary>
        [HttpPost]
        [HasPermission("GES-EMPRESA_PROVEEDOR_CONTACTO_CREAR")]
        public ActionResult Crear(CrearEmpresaProveedorContactoViewModel model)
        {
            // Invalid input adds a fixed message and skips the business layer entirely.
            if (!ModelState.IsValid) ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            else
            {
                var transaction = _empresaProveedorContactoBl.Crear(model);

                // The redirect names the Gestion area so that the route resolves to this area's
                // Listar with the company id.
                if (transaction.State == utils.TransactionState.Ok) return RedirectToAction("Listar", "EmpresaProveedorContacto", new { Area = "Gestion", id = model.EmpresaId });

                ModelState.AddModelError("Error", transaction.Message);
            }
            // Reached on invalid input or a failed create; the view shows the errors added under
            // "Error".
            return View(model);
        }

        /// <summary>
        /// Opens the edit form for contact id and fills its supplier and month dropdowns before
        /// rendering.
        /// </summary>
        [HasPermission("GES-EMPRESA_PROVEEDOR_CONTACTO_EDITAR")]
        public ActionResult Editar(long id)
        {
            // id is the contact record here, not the company; the company comes from the loaded
            // contact.
            var transaction = _empresaProveedorContactoBl.Consultar<EditarEmpresaProveedorContactoViewModel>(id);
            if (transaction.State == utils.TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            var model = transaction.Result;
            // Convert.ToInt64 gives the long that the options query takes, from the contact's
            // EmpresaId.
            var empresaId = Convert.ToInt64(model.EmpresaId);
            transaction = _empresaProveedorContactoBl.ListarOpciones<SelectListItem>(empresaId);
            if (transaction.State == utils.TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            model.ListaProveedor = transaction.Result;
            model.ListaMes = GestionCustom.ListaMeses;
            return View(model);
        }

        /// <summary>
        /// Handles the edit post with the same flow as create: redirect to the list on Ok,
        /// otherwise the same view with the error.
        /// </summary>
        [HttpPost]
        [HasPermission("GES-EMPRESA_PROVEEDOR_CONTACTO_EDITAR")]
        public ActionResult Editar(EditarEmpresaProveedorContactoViewModel model)
        {
            // Declared before the branches so it has a value on both paths, though only the valid
            // branch uses it.
            var transaction = new utils.Transaction();

            if (!ModelState.IsValid)
            {
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            }
            else
            {
                transaction = _empresaProveedorContactoBl.Editar(model);

                // The company id for the redirect comes from the posted model.
                if (transaction.State == utils.TransactionState.Ok) return RedirectToAction("Listar", "EmpresaProveedorContacto", new { Area = "Gestion", id = model.EmpresaId });

                ModelState.AddModelError("Error", transaction.Message);
            }

            // Shown when validation fails or the business layer does not return Ok.
            return View(model);
            
        }
        #endregion Metodos Action

    }
}
