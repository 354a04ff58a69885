namespace SelraVia.Areas.Gestion.Controllers
{
    using PPE.Utils;
    using System.Net;
    using System.Web.Mvc;
    using BL.General;
    using BL.Gestion;
    using BL.Parametrizacion;
    using Areas.Gestion.Models;

    [AuthorizeP]
    [Authorize]
    public class EmpresaBancoLibroController : Controller
    {
        private EmpresaBancoLibroBl _empresaBancoLiborBl;
        private TipoProductoBancoBl _tipoBancoProductoBl;

        public EmpresaBancoLibroController()
        {
            _empresaBancoLiborBl = new EmpresaBancoLibroBl();
            _tipoBancoProductoBl = new TipoProductoBancoBl();
        }

        [HasPermission("GES-EMPRESA_BANCO_LIBRO_LISTAR")]
        public ActionResult ListarProducto(long id)
        {
            var model = new ListarEmpresaBancoLibroViewModel();
            var tipoBancoProducto = _tipoBancoProductoBl.ConsultarLista<SelectListItem>();
            if (tipoBancoProducto.State == TransactionState.Error)
                return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, tipoBancoProducto.Message);
            model.ListaTiposProductos = tipoBancoProducto.Result;
            model.BancoId = id;
            return View(model);
        }

        [HasPermission("GES-EMPRESA_BANCO_LIBRO_LISTAR")]
        public ActionResult ListarCuentasAhorros(long Id, long BancoId)
        {
            ViewBag.TipoProducto = Id;
            ViewBag.BancoId = BancoId;
            return View();
        }

        [HttpPost]
        [HasPermission("PRO-LEGALIZACION_LISTAR")]
        public ActionResult ListarCuentasAhorros(long? Id, long BancoId, RequestDT request)
        {
            var transaction = _empresaBancoLiborBl.ListarCuentasAhorros<ListarCuentaAhorroEmpresaBancoLibroViewModel>(Id, BancoId, request);
            var responseDT = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error) return Json(responseDT, JsonRequestBehavior.AllowGet);
            responseDT.recordsTotal = transaction.RecordsTotal;
            responseDT.data = transaction.Result;
            return Json(responseDT, JsonRequestBehavior.AllowGet);
        }

        // Movimientos del libro: id es el tipo de producto del libro donde se crean.
        [HasPermission("GES-EMPRESA_BANCO_LIBRO_CREAR")]
        public ActionResult CrearCuentaAhorro(long id, long bancoId) => PartialView("CrearCuenta", new CrearCuentaAhorroEmpresaBancoLibroViewModel { BancoId = bancoId });

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_BANCO_LIBRO_CREAR")]
        public ActionResult CrearCuentaAhorro(long id, CrearCuentaAhorroEmpresaBancoLibroViewModel model) =>
            Json(ResponseP.Guardar(ModelState.IsValid, () => _empresaBancoLiborBl.CrearCuentaAhorro(id, model)));

        [HasPermission("GES-EMPRESA_BANCO_LIBRO_CREAR")]
        public ActionResult CrearCuentaCorriente(long id, long bancoId) => PartialView("CrearCuenta", new CrearCuentaCorrienteEmpresaBancoLibroViewModel { BancoId = bancoId });

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_BANCO_LIBRO_CREAR")]
        public ActionResult CrearCuentaCorriente(long id, CrearCuentaCorrienteEmpresaBancoLibroViewModel model) =>
            Json(ResponseP.Guardar(ModelState.IsValid, () => _empresaBancoLiborBl.CrearCuentaCorriente(id, model)));

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_BANCO_LIBRO_ELIMINAR")]
        public ActionResult EliminarCuentaAhorro(EliminarCuentaAhorroEmpresaBancoLibroViewModel model) =>
            Json(ResponseP.Guardar(true, () => _empresaBancoLiborBl.Eliminar(model.Id)));

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_BANCO_LIBRO_ELIMINAR")]
        public ActionResult EliminarCuentaCorriente(EliminarCuentaCorrienteEmpresaBancoLibroViewModel model) =>
            Json(ResponseP.Guardar(true, () => _empresaBancoLiborBl.Eliminar(model.Id)));
    }
}
