/*
 * Serves reporting pages and their data as JSON, with the data drawn from ApiTraficoBL. Each data
 * action builds a fresh ApiTraficoBL with a null argument and calls one of its generic methods
 * with object as the type argument. It then checks the returned Transaction: an Error state
 * becomes an HTTP 500 carrying the transaction message, and any other state has its Result
 * serialized with Json. Some actions lift the JSON serializer's length cap and the rest keep the
 * default. The controller holds no fields, so no state is shared between requests or actions.
 */
using BL.Reportes;
using Newtonsoft.Json;
using PPE.Utils;
using System.IO.Compression;
using System.Net;
using System.Web.Mvc;

namespace SelraVia.Areas.Reportes.Controllers
{
    public class GestionController : Controller
    {
        /// <summary>
        /// Returns the view found by the action name, with no model.
        /// </summary>
        public ActionResult Menu()
        {
            return View();
        }


        /// <summary>
        /// Declared as object so that one method can return either an HttpStatusCodeResult or a
        /// JsonResult. MVC runs whichever ActionResult it gets back.
        /// </summary>
        public object Empresas()
        {
            // A new instance per request, as in every data action here. Nothing is cached between
            // calls.
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            Transaction transaction = blApi.Empresas<object>();
            // Only the Error state is tested. Any other state reaches Json even if Result is null,
            // and a JsonResult with null Data writes an empty body.
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            // AllowGet is required for GET requests. Without it, MVC throws
            // InvalidOperationException instead of sending the data.
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public object Clientes()
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            Transaction transaction = blApi.Clientes<object>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public object Usuarios()
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            Transaction transaction = blApi.Usuarios<object>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// idCliente is a non-nullable long, so a request that omits it or sends a non-numeric
        /// value fails model binding with an ArgumentException before the body runs.
        /// </summary>
        public object Productos(long idCliente)
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            Transaction transaction = blApi.Productos<object>(idCliente);
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public object EstadosPresupuesto()
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            // The action name and the BL method name differ (EstadosPresupuesto vs
            // EstadoPresupuesto). Renaming the action changes its URL but not the data source.
            Transaction transaction = blApi.EstadoPresupuesto<object>();
            
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public object ReporteEmpresasClientesFinal()
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            // This uses the same BL call as ReporteClientesEmpresasFinal but keeps the default
            // JSON length limit. A large result can therefore succeed there and fail here.
            Transaction transaction = blApi.ReporteEmpresaClienteFinal<object>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Passes no model, so the view receives no data from this action.
        /// </summary>
        public object ReporteEmpresasClientes()
        {
            return View();
        }

        public object ReporteDetalleEmpleadoFinal()
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            Transaction transaction = blApi.ReporteDetalleEmpleadoFinal<object>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            var jsonResult = Json(res, JsonRequestBehavior.AllowGet);
            // Lifts the JavaScriptSerializer cap, which defaults to 2,097,152 characters, to
            // int.MaxValue. For example, a 3,000,000-character result would throw
            // InvalidOperationException during serialization without this line.
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        public object ReportePersonalDown()
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            Transaction transaction = blApi.ReportePersonalDown<object>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            var jsonResult = Json(res, JsonRequestBehavior.AllowGet);
            // The length cap is lifted for the same reason as in ReporteDetalleEmpleadoFinal.
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        public object ReporteDetalleEmpleado()
        {
            return View();
        }

        /// <summary>
        /// Each of the following view actions renders the view whose name matches the action, with
        /// no model.
        /// </summary>
        public object ReporteAfiliacionesAEPS()
        {
            return View();
        }

        public object ReporteAfiliacionesARL()
        {
            return View();
        }

        public object ReporteAfiliacionesCajaDeCompensacion()
        {
            return View();
        }

        public object ReporteAfiliacionesFondoDePension()
        {
            return View();
        }

        /// <summary>
        /// The spelling of the action name is what MVC uses for both the URL and the view file
        /// lookup. Correcting it means renaming the view and updating any links that use it.
        /// </summary>
        public object ReporteCostoDeEmpelados()
        {
            return View();
        }

        public object ReporteAfiliacionesACesantias()
        {
            return View();
        }

        public object ReportePresupuestoGeneralFinal()
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            // This calls ReportePresupuestoGeneralFinal, a different BL method from
            // ReportePptoGeneralFinal used further down.
            Transaction transaction = blApi.ReportePresupuestoGeneralFinal<object>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            var jsonResult = Json(res, JsonRequestBehavior.AllowGet);
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        public object ReportePresupuestoGeneral()
        {
            return View();
        }

        public object ReporteClientesEmpresasFinal()
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            // The data source is shared with ReporteEmpresasClientesFinal. The only difference is
            // the lifted length cap.
            Transaction transaction = blApi.ReporteEmpresaClienteFinal<object>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            var jsonResult = Json(res, JsonRequestBehavior.AllowGet);
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        public object ReporteClientesEmpresas()
        {
            return View();
        }

        public object ReporteProveedorFinal()
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            // The result is serialized without a cap, like the other large report actions.
            Transaction transaction = blApi.ReporteProveedorFinal<object>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            var jsonResult = Json(res, JsonRequestBehavior.AllowGet);
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        /// <summary>
        /// MVC route matching ignores case, so this action and any request using
        /// "ReporteProveedores" resolve to the same method.
        /// </summary>
        public object Reporteproveedores()
        {
            return View();
        }

        public object ReportePptoGeneralFinal()
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            // This is not the same BL call as ReportePresupuestoGeneralFinal even though the names
            // are alike. Check which one a caller needs before merging them.
            Transaction transaction = blApi.ReportePptoGeneralFinal<object>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            var jsonResult = Json(res, JsonRequestBehavior.AllowGet);
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        public object Estadostodos()
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            // Takes no filter and sends the BL result with the default length cap.
            Transaction transaction = blApi.Estadostodos<object>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public object ListadoPresupuestosGenerales()
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            // The action name is plural and the BL method name singular. The JSON is returned with
            // the default length cap.
            Transaction transaction = blApi.ListadoPresupuestosGeneral<object>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// idPresupuestoG is nullable, so a missing or empty query value binds to null instead of
        /// failing. That null is passed on to ListadoGruposPGeneral as is.
        /// </summary>
        public object ReportePGeneralG(long? idPresupuestoG)
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            Transaction transaction = blApi.ListadoGruposPGeneral<object>(idPresupuestoG);
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            var jsonResult = Json(res, JsonRequestBehavior.AllowGet);
            // The length cap is lifted, as the grouped result may be large.
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }

        public object ApiEmpleadosPreGen()
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            // The result is serialized with the default length limit. A very large result throws
            // rather than being truncated.
            Transaction transaction = blApi.EmpleadosPreGen<object>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public object Reporteusuarios()
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            // This calls ReporteUsuariosApi, not Usuarios, so its data can differ from the
            // Usuarios action above.
            Transaction transaction = blApi.ReporteUsuariosApi<object>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public object Reporteclientes()
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            // This calls ReporteClientesApi, not Clientes, even though both actions return client
            // data as JSON.
            Transaction transaction = blApi.ReporteClientesApi<object>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public object ReporteProveedores2()
        {
            ApiTraficoBL blApi = new ApiTraficoBL(null);
            // The numeric suffix keeps this URL apart from Reporteproveedores. That action returns
            // a view, while this one returns ReporteProveedoresApi data as JSON.
            Transaction transaction = blApi.ReporteProveedoresApi<object>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var res = transaction.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }
    }
}
