using PPE.Utils;
using SelraVia.Areas.Gestion.Models.ProveedorContacto;
using System.Web;
using System.Web.Mvc;
namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class ProveedorContactoController : Controller
    {
        private BL.Gestion.ProveedorContactoBl _proveedorContactoBl;

        public ProveedorContactoController()
        {
            // The business layer is built once per controller instance with the session model read
            // at that moment, so every action in the request works with that session.
            _proveedorContactoBl = new BL.Gestion.ProveedorContactoBl(Sesion.GetSesionModel());
        }

        public ActionResult ListarProveedores()
        {
            return View();
        }

        /// <summary>
        /// GET: leer lista de contactos 
        /// </summary>
        ///<param name="id">identificado de proveedor para listar contactos</param>
        /// <returns></returns>
        public ActionResult Listar(long id)
        {
            // This GET only renders the page and hands it the supplier id; the rows are fetched by
            // the POST overload below.
            ViewBag.Id = id;
            return View();
        }

        /// <summary>
        /// POST: Listar contactos paginados desde el backend
        /// </summary>
        /// <param name="request"> Request en el que vienen los parametros de filtrado y paginación</param>
        /// <param name="id">identificado de proveedor para listar contactos</param>
        /// <returns>JSON</returns>
        [HttpPost]
        public ActionResult Listar(RequestDT request, long id)
        {
            //Listar
            var trans = _proveedorContactoBl.ListarPorProveedor<ProveedorContactoViewModel>(id, request);
            var response = new ResponseDT();
            // The message is copied even when the call succeeds. On error, this response is
            // dropped and a 500 carrying the same message is returned instead.
            response.error = trans.Message;


            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            // This is the total reported by the business layer, not the size of the returned page.
            response.recordsTotal = trans.RecordsTotal;
            response.data = trans.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// GET: Abre la ventana modal para crear un contacto
        /// </summary>
        public ActionResult Crear(long id)
        {
            //Nuevo contacto para proveedores
            RegistroProveedorContactoViewmodel model = new RegistroProveedorContactoViewmodel() { ProveedoresId = id };

            return PartialView(model);
        }

        /// <summary>
        /// POST: Creación de un nuevo contacto para proveedor
        /// </summary>
        /// <param name="model">Contacto para proveedores</param>
        [HttpPost]
        public ActionResult Crear(RegistroProveedorContactoViewmodel model)
        {
            ResponseP response = new ResponseP();

            // An invalid form never reaches the business layer; state is left unset, so the client
            // gets only this message.
            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                var trans = _proveedorContactoBl.Crear(model);

                response.state = trans.State == TransactionState.Ok;
                response.message = trans.Message;
            }

            // Validation and business failures still come back as ordinary JSON, so the client has
            // to read state rather than the HTTP status.
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// GET: Abre la ventana modal para editar un contacto
        /// </summary>
        /// <param name="id">id del contacto para proveedores</param>
        public ActionResult Editar(long id)
        {
            //Recupero lista de cargos
            var transLista = new BL.Gestion.CargoBl().ListarOpciones<SelectListItem>();
            // A failure loading the cargo options stops the modal with a 500 before the contact is
            // read.
            if (transLista.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transLista.Message);

            //Recupero la info del modelo
            var transModelo = _proveedorContactoBl.ConsultarPorId<RegistroProveedorContactoViewmodel>(id);
            if (transModelo.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transModelo.Message);

            return PartialView(transModelo.Result);
        }

        /// <summary>
        /// POST: Editar un nuevo contacto para proveedor
        /// </summary>
        /// <param name="model">Contacto para proveedores</param>
        [HttpPost]
        public ActionResult Editar(RegistroProveedorContactoViewmodel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                var trans = _proveedorContactoBl.Editar(model);

                response.state = trans.State == TransactionState.Ok;
                response.message = trans.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
