/*
 * Integration tests for the traffic reports: a class fixture writes one user, two orders, a task
 * and a budget straight into the database, and each test logs in as that user and checks the
 * numbers that report endpoints return. The fixture is built once per test class, while the test
 * constructor opens a new session for every test. The tests read chart endpoints through Torta and
 * table endpoints through Post, so every request carries the same paging fields and a flat list of
 * name/value pairs.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Un usuario nuevo (ejecutivo y creador) con dos órdenes de la empresa del contexto (una abierta, una cerrada),
    /// una tarea y un presupuesto con un ítem de 2 x 3 x 1000 = 6000 externo.</summary>
    public class ContextoReportes : ContextoTrafico
    {
        /// <summary>
        /// Usuario holds the new user's id and Orden holds the id of the order with EstadoId 1;
        /// both are read from the text the insert returns.
        /// </summary>
        public string Usuario, Login, Orden;

        public ContextoReportes()
        {
            // Ten hex characters from a new GUID keep the login, the order codes and the
            // department and task type names distinct from earlier runs against the same database.
            var u = System.Guid.NewGuid().ToString("N").Substring(0, 10);
            Login = "rep" + u;
            // Everything is inserted in one statement of chained CTEs, so each row can take its
            // parent's id from RETURNING. The VALUES (1), (2) join creates two orders, coded 'R' +
            // suffix + state and differing only in EstadoId. The task, the budget
            // (EstadoPresupuestoId 5) and its version hang only from the order with EstadoId 1.
            // The item is 2 days x 3 units x 1000 = 6000. The final SELECT joins t and i, so it
            // returns a row only if the task and the item were inserted, as the text "userId
            // orderId".
            var ids = Sitio.Sql(string.Format("WITH pe AS (INSERT INTO Persona (PrimerNombre, PrimerApellido) VALUES ('Ejecutivo', '{0}') RETURNING Id), " +
                "u AS (INSERT INTO Usuario (UserName, PasswordHash, PersonaId, RolId) SELECT '{1}', crypt('Clave123*', gen_salt('bf')), Id, 1 FROM pe RETURNING Id), " +
                "ue AS (INSERT INTO UsuarioEmpresa (UsuarioId, EmpresaId) SELECT Id, {2} FROM u RETURNING Id), " +
                "ot AS (INSERT INTO OrdenTrabajo (Codigo, EmpresaId, UnidadNegocioId, ClienteId, ProductoId, DirectorId, EjecutivoId, Referencia, Descripcion, UsuarioCreacionId, EstadoId) " +
                "  SELECT 'R{0}' || e, {2}, {3}, {4}, {5}, u.Id, u.Id, 'Campaña', 'Piezas', u.Id, e FROM u, (VALUES (1), (2)) v(e) RETURNING Id, EstadoId), " +
                "dt AS (INSERT INTO DepartamentoTrafico (Nombre) VALUES ('Dpto R{0}') RETURNING Id), " +
                "tt AS (INSERT INTO TipoTareaTrafico (Nombre, DepartamentoTraficoId) SELECT 'Diseño R{0}', Id FROM dt RETURNING Id), " +
                "t AS (INSERT INTO Tarea (OrdenTrabajoId, Numero, DepartamentoTraficoId, TipoId, Titulo, Descripcion, FechaEntrega, HoraEntrega, UsuarioCreacionId) " +
                "  SELECT ot.Id, 'R{0}-1', dt.Id, tt.Id, 'Afiche', 'Afiche', current_date, '10:00', u.Id FROM ot, dt, tt, u WHERE ot.EstadoId = 1 RETURNING Id), " +
                "p AS (INSERT INTO Presupuesto (EmpresaId, TipoPresupuestoId, ClasificacionPresupuestoId, CentroCostoId, ClienteId, OrdenTrabajoId, EstadoPresupuestoId, UsuarioId) " +
                "  SELECT {2}, 1, 1, 1, {4}, ot.Id, 5, u.Id FROM ot, u WHERE ot.EstadoId = 1 RETURNING Id, UsuarioId), " +
                "v AS (INSERT INTO PresupuestoVersion (PresupuestoId, VersionInterna, VersionExterna, Referencia, VigenciaInicial, VigenciaFinal, UsuarioId) " +
                "  SELECT Id, 1, 1, 'Ref', current_date, current_date, UsuarioId FROM p RETURNING Id), " +
                "i AS (INSERT INTO PresupuestoItem (PresupuestoVersionId, Orden, Dias, Cantidad, ValorUnitarioExterno) SELECT Id, 1, 2, 3, 1000 FROM v RETURNING Id) " +
                "SELECT u.Id || ' ' || (SELECT Id FROM ot WHERE EstadoId = 1) FROM u, t, i", u, Login, Empresa, Unidad, Cliente, Producto)).Split(' ');
            (Usuario, Orden) = (ids[0], ids[1]);
        }
    }

    /// <summary>Tráfico: reportes de órdenes, consolidado del usuario y estado de presupuestos.</summary>
    public class ReportesTraficoTests : IClassFixture<ContextoReportes>
    {
        private readonly Sitio _sitio;
        private readonly ContextoReportes _c;

        /// <summary>
        /// Each test gets its own logged-in session as the fixture user, so the reports are scoped
        /// to the data this fixture created.
        /// </summary>
        public ReportesTraficoTests(ContextoReportes c) => (_c, _sitio) = (c, new Sitio(c.Login, "Clave123*"));

        private JToken Post(string ruta, params string[] pares)
        {
            // Every request carries start=0 and length=100, so each table returns its first 100
            // rows.
            var campos = new List<KeyValuePair<string, string>> { Campos.Par("start", 0), Campos.Par("length", 100) };
            // pares is read as alternating name and value, so it must have an even length or
            // pares[i + 1] goes out of range.
            for (var i = 0; i < pares.Length; i += 2) campos.Add(Campos.Par(pares[i], pares[i + 1]));
            return _sitio.Json(_sitio.Post(ruta, null, new Dictionary<string, string>(), campos.ToArray()));
        }

        /// <summary>Los valores de una torta (indexLabel: y).</summary>
        private Dictionary<string, string> Torta(string ruta, params string[] pares) =>
            ((JArray)Post(ruta, pares)["dataPoints"]).ToDictionary(p => (string)p["indexLabel"], p => (string)p["y"]);

        [Fact]
        public void ReporteTraficoCuentaOrdenesPorNivel()
        {
            const string Ruta = "Trafico/ReporteTrafico/";
            Assert.Contains("value=\"" + _c.Empresa + "\"", _sitio.Pagina(Ruta + "Listar"));
            var hoy = System.DateTime.Today.ToString("yyyy-MM-dd");
            // The same filter is sent under several spellings of each parameter name, so that
            // every action finds a value whatever name it binds to; both dates are today, when the
            // fixture created the orders.
            var filtro = new[] { "fechaInicial", hoy, "fechaFinal", hoy, "fechaFin", hoy, "empresasId", _c.Empresa, "empresaId", _c.Empresa, "EmpresasId", _c.Empresa };
            // The company total is only required to be at least 2, because other orders of the
            // same company may also fall on today.
            Assert.True(int.Parse(Torta(Ruta + "PieEmpresas", filtro).Single().Value) >= 2);
            Assert.Equal(_c.Unidad, (string)Post(Ruta + "TablaUnidadesFiltro", filtro)["data"].Single()["Value"]);
            // Limiting to the fixture's business unit yields exactly the two fixture orders, one
            // open and one closed.
            Assert.Equal("2", Torta(Ruta + "UnidadesNegocioPie", filtro.Concat(new[] { "ListaUnidadesNegocioId", _c.Unidad }).ToArray()).Single().Value);
            var estados = Torta(Ruta + "PieEstadosUnidades", filtro.Concat(new[] { "UnidadNegocioId", _c.Unidad }).ToArray());
            Assert.Equal("1", estados["Abierta"]);
            Assert.Equal("1", estados["Cerrada"]);
            // The filter narrows to state 1 and the fixture client, so the client, executive and
            // product tables below each reduce to the single open order.
            var abiertas = filtro.Concat(new[] { "unidadId", _c.Unidad, "unidadNegocioId", _c.Unidad, "estado", "1", "EstadoUnidad", "1", "clienteId", _c.Cliente, "ClienteId", _c.Cliente }).ToArray();
            Assert.Equal(_c.Cliente, (string)Post(Ruta + "ClientesArrayId", abiertas)["data"].Single()["ClienteId"]);
            Assert.Equal(_c.Usuario, (string)Post(Ruta + "ListaEjecutivos", abiertas)["data"].Single()["EjecutivoId"]);
            Assert.Equal("1", Torta(Ruta + "EjecutivoPie", abiertas).Single().Value);
            var productos = Post(Ruta + "ProductosDataTable", abiertas.Concat(new[] { "ejecutivoId", _c.Usuario }).ToArray())["data"].Single();
            Assert.Equal(1, (int)productos["Cant"]);
        }

        /// <summary>
        /// Consolidado receives no filters here, so its data comes only from the session user, who
        /// is both executive and creator of the two orders.
        /// </summary>
        [Fact]
        public void ConsolidadoDelUsuarioYEstadoDePresupuestos()
        {
            const string Ruta = "Trafico/Consolidado/";
            Assert.Contains("Ejecutivo", _sitio.Pagina(Ruta + "Listar"));
            _sitio.Pagina(Ruta + "Productos/" + _c.Cliente);
            _sitio.Pagina(Ruta + "SumatoriaPresupuesto");
            var estados = Torta(Ruta + "PieOtCreada");
            Assert.Equal(("1", "1"), (estados["Abierta"], estados["Cerrada"]));
            var cliente = Post(Ruta + "TablaClienteCreada")["data"].Single();
            Assert.Equal((1, 1), ((int)cliente["Activas"], (int)cliente["Cerradas"]));
            var producto = Post(Ruta + "ProdcustosTabla", "clienteId", _c.Cliente)["data"].Single();
            // The product shows Cantidad 2 because both orders use it, but Tarea 1 because only
            // the open order has a task.
            Assert.Equal((2, 1), ((int)producto["Cantidad"], (int)producto["Tarea"]));
            // Only rows with a Numero are considered, and that value must start with the 'R' that
            // the fixture's order and task codes begin with.
            Assert.Equal("R", ((string)Post(Ruta + "ListaOt", "clienteId", _c.Cliente)["data"].Single(o => (string)o["Numero"] != null)["Numero"]).Substring(0, 1));
            var presupuestos = Post(Ruta + "PresupuestoTablaTotal")["data"].Single();
            // Budget state 5 is shown as "Aprobado por el cliente", and the value 6000 is the
            // item's 2 x 3 x 1000.
            Assert.Equal(("Aprobado por el cliente", 6000), ((string)presupuestos["Estado"], (int)presupuestos["Valor"]));

            Assert.Contains("value=\"" + _c.Empresa + "\"", _sitio.Pagina("Trafico/EstadoPresupuesto/Listar"));
            var empresa = Post("Trafico/EstadoPresupuesto/TablaEmpresas", "empresasId", _c.Empresa)["data"].Single();
            Assert.Equal((1, 6000), ((int)empresa["Cantidad"], (int)empresa["Total"]));
        }

        [Fact]
        public void LasDemasTortasYTablasRespondenConDatos()
        {
            var filtro = new[] { "empresasId", _c.Empresa, "empresaId", _c.Empresa, "EmpresasId", _c.Empresa, "unidadId", _c.Unidad, "unidadNegocioId", _c.Unidad,
                "UnidadNegocioId", _c.Unidad, "estado", "1", "EstadoUnidad", "1", "clienteId", _c.Cliente, "ClienteId", _c.Cliente, "ejecutivoId", _c.Usuario };
            // Each action only has to return a non-empty data or dataPoints array under the
            // combined filter; the list is split on spaces, so an action name cannot contain one.
            foreach (var accion in ("ReporteTrafico/TablaEmpresas ReporteTrafico/PieUnidades ReporteTrafico/UnidadesArrayId ReporteTrafico/TablaUnidadesNegocio " +
                "ReporteTrafico/TablaEstadosUnidadesNegocio ReporteTrafico/TablaClientes ReporteTrafico/ClientesPie ReporteTrafico/DataTablaClientes " +
                "ReporteTrafico/EjecutivosDatetable ReporteTrafico/TablaEjecutivosPorCliente ReporteTrafico/ProductosPie EstadoPresupuesto/PieEmpresas " +
                "Consolidado/TablaOtCreada Consolidado/ReporteClientePie Consolidado/ReporteClientePieCerrada Consolidado/ClienteProductos Consolidado/ClienteTareas " +
                "Consolidado/TareasTabla Consolidado/SumatoriaProductosPie Consolidado/TareasTablaSumatoria Consolidado/SumatoriaTareasPie " +
                "Consolidado/TareaSumatoriaDatatable Consolidado/PresupuestosPie Consolidado/PresupuestoTabla Consolidado/SumatoriaPresupuestoPie").Split(' '))
            {
                var r = Post("Trafico/" + accion, filtro);
                // The action name is passed as the failure message, so a failing assert names the
                // endpoint that returned nothing.
                Assert.True(((JArray)(r["data"] ?? r["dataPoints"])).Count > 0, accion);
            }
            // Sin unidad de negocio, las tablas de clientes y ejecutivos cuentan todas las unidades.
            foreach (var accion in new[] { "DataTablaClientes", "TablaEjecutivosPorCliente" })
                Assert.NotEmpty((JArray)Post("Trafico/ReporteTrafico/" + accion, "empresaId", _c.Empresa, "estado", "1", "clienteId", _c.Cliente)["data"]);
            // These pages are only requested; their content is not checked.
            foreach (var pagina in new[] { "Tarea/" + _c.Cliente, "DetalleTareas/" + _c.Cliente, "Presupuestos/" + _c.Cliente, "SumatoriaProductos", "SumatoriaTareas" })
                _sitio.Pagina("Trafico/Consolidado/" + pagina);
        }
    }
}
