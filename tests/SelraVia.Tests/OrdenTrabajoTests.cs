/*
 * Tests work orders under Trafico/OrdenTrabajo against a fixture that builds its own company,
 * business unit, client, contact and director. ContextoTrafico inserts the linked rows in one SQL
 * statement, then adds the product and the user-unit and user-client links through the site's
 * pages. Crear loads the create form, checks that the fixture's company and director are offered,
 * and posts with that page's token. The tests then list, edit, close and reopen, transfer, lock
 * and download against orders made this way. Post and Filas send no token, and Filas returns only
 * the data array.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Datos que crean otras áreas (empresa, unidad, cliente, producto, contacto, director) para las pruebas de Tráfico.</summary>
    public class ContextoTrafico
    {
        /// <summary>
        /// Ids kept as text, ready to drop into form fields and SQL.
        /// </summary>
        public string Empresa, Unidad, Cliente, Producto, Contacto, Director;

        /// <summary>
        /// Chains data-modifying CTEs so each insert can use Ids returned by earlier ones. Every
        /// {0} gets the same suffix, so the names differ between runs. It also links user 1 to the
        /// new director and to the new company. The final SELECT cross joins the one-row CTEs and
        /// returns five Ids separated by spaces.
        /// </summary>
        private const string Sql =
            "WITH p AS (INSERT INTO Pais (Nombre, Moneda, SimboloMonetario) VALUES ('P {0}', 'Peso', 'COP') RETURNING Id), " +
            "d AS (INSERT INTO Departamento (Nombre, PaisId) SELECT 'D {0}', Id FROM p RETURNING Id), " +
            "ci AS (INSERT INTO Ciudad (Nombre, DepartamentoId) SELECT 'C {0}', Id FROM d RETURNING Id), " +
            "e AS (INSERT INTO Empresa (NombreComercial) VALUES ('Empresa {0}') RETURNING Id), " +
            "un AS (INSERT INTO UnidadNegocio (EmpresaId, Nombre) SELECT Id, 'Unidad {0}' FROM e RETURNING Id), " +
            "c AS (INSERT INTO Cliente (NombreLegal, NombreComercial, Nit, PaisId, DepartamentoId, CiudadId, Telefonos, Direccion) " +
            "  SELECT 'Cliente {0} SAS', 'Cliente {0}', 'C{0}', p.Id, d.Id, ci.Id, '555', 'Calle 2' FROM p, d, ci RETURNING Id), " +
            "ec AS (INSERT INTO EmpresaCliente (EmpresaId, ClienteId, Identificador) SELECT e.Id, c.Id, 'CL{0}' FROM e, c RETURNING Id), " +
            "ct AS (INSERT INTO ClienteContacto (EmpresaId, ClienteId, PrimerNombre, PrimerApellido, Cargo, Correo, Celular, Mes, Dia) " +
            "  SELECT e.Id, c.Id, 'Contacto', '{0}', 'Gerente', 'c@x.co', '300', 1, 1 FROM e, c RETURNING Id), " +
            "pe AS (INSERT INTO Persona (PrimerNombre, PrimerApellido) VALUES ('Director', '{0}') RETURNING Id), " +
            "u AS (INSERT INTO Usuario (UserName, PasswordHash, PersonaId, RolId) SELECT 'dir{0}', 'x', pe.Id, 1 FROM pe RETURNING Id), " +
            "ud AS (INSERT INTO UsuarioDirector (UsuarioId, UsuarioDirectorId) SELECT 1, Id FROM u RETURNING Id), " +
            "ue AS (INSERT INTO UsuarioEmpresa (UsuarioId, EmpresaId) SELECT 1, Id FROM e RETURNING Id) " +
            "SELECT e.Id || ' ' || un.Id || ' ' || c.Id || ' ' || ct.Id || ' ' || u.Id FROM e, un, c, ct, u, ud, ue ";

        public ContextoTrafico()
        {
            // Ten hex characters of a new GUID fill the placeholders. Splitting on spaces gives
            // the Ids in the final SELECT's order: company, unit, client, contact, director.
            var ids = Sitio.Sql(string.Format(Sql, System.Guid.NewGuid().ToString("N").Substring(0, 10))).Split(' ');
            (Empresa, Unidad, Cliente, Contacto, Director) = (ids[0], ids[1], ids[2], ids[3], ids[4]);
            // El producto, la unidad del director y el producto del administrador, por sus páginas.
            var sitio = new Sitio();
            // The product is created through ClientesTests.Producto. Then the director is linked
            // to the unit, and user 1 to the client with that product.
            Producto = ClientesTests.Producto(sitio, Cliente, "Producto");
            Exito(sitio.Enviar("Gestion/UsuarioUnidad/Crear", Campos("UsuarioId", Director, "EmpresaId", Empresa, "Unidades", Unidad)));
            Exito(sitio.Enviar("Gestion/UsuarioCliente/Crear", Campos("UsuarioId", "1", "ClienteId", Cliente, "Productos", Producto)));
        }
    }

    /// <summary>Tráfico: órdenes de trabajo.</summary>
    public class OrdenTrabajoTests : IClassFixture<ContextoTrafico>
    {
        private const string Ruta = "Trafico/OrdenTrabajo/";
        private readonly Sitio _sitio = new Sitio();
        private readonly ContextoTrafico _c;

        public OrdenTrabajoTests(ContextoTrafico c) => _c = c;

        /// <summary>
        /// Posts the pairs with no token and returns the whole JSON reply, so callers can read
        /// state, message or data.
        /// </summary>
        private JObject Post(string accion, params string[] pares) => (JObject)_sitio.Json(_sitio.Post(Ruta + accion, null, Campos(pares)));

        /// <summary>
        /// Prepends start 0 and length 100 to ask for the first 100 rows, and returns only the data
        /// array.
        /// </summary>
        private JArray Filas(string accion, params string[] pares) =>
            (JArray)_sitio.Json(_sitio.Post(Ruta + accion, null, Campos(new[] { "start", "0", "length", "100" }.Concat(pares).ToArray())))["data"];

        /// <summary>Crea una orden desde su formulario; devuelve su Id y código.</summary>
        private (string Id, string Codigo) Crear(string referencia)
        {
            // The create form must offer the fixture's company and director as option values
            // before anything is posted.
            var html = _sitio.Pagina(Ruta + "Crear");
            Assert.Contains("value=\"" + _c.Empresa + "\"", html);
            Assert.Contains("value=\"" + _c.Director + "\"", html);
            // The director Id fills both DirectorId and EjecutivoId.
            var r = (JObject)_sitio.Json(_sitio.Post(Ruta + "Crear", Sitio.Token(html), Campos("EmpresaId", _c.Empresa, "UnidadNegocioId", _c.Unidad, "ClienteId", _c.Cliente,
                "ProfesionalClienteId", _c.Contacto, "ProductoId", _c.Producto, "DirectorId", _c.Director, "EjecutivoId", _c.Director, "Referencia", referencia, "Descripcion", "Campaña de prueba")));
            Exito(r);
            return ((string)r["data"]["Id"], (string)r["data"]["Codigo"]);
        }

        [Fact]
        public void CrearListarConsultarYEditarConHistorial()
        {
            // The menu is loaded first; the list page must expose the tipoCreacionId filter.
            _sitio.Pagina("Trafico/Menu");
            Assert.Contains("tipoCreacionId", _sitio.Pagina(Ruta + "Listar"));
            // A unique reference lets the search match only this test's order.
            var referencia = Sitio.Unico("Ref");
            var (id, codigo) = Crear(referencia);
            // The code must look like OT-12-2026-0001: a prefix, then digits, four digits and four
            // digits.
            Assert.Matches(@"^OT-\d+-\d{4}-\d{4}$", codigo);
            // A search by the reference with tipoCreacionId 1 and estado 1 must find exactly one
            // row; with tipoCreacionId 2 it must find none.
            var fila = Filas("Listar", "tipoCreacionId", "1", "estado", "1", "search.value", referencia).Single();
            Assert.Equal(codigo, (string)fila["Codigo"]);
            Assert.Empty(Filas("Listar", "tipoCreacionId", "2", "search.value", referencia));
            Assert.Contains(referencia, _sitio.Pagina(Ruta + "Consultar/" + id));

            var editar = _sitio.Pagina(Ruta + "Editar/" + id);
            // A valid edit carrying Observaciones is recorded in the history. The next post leaves
            // Referencia blank and must be refused with the form message.
            Exito((JObject)_sitio.Json(_sitio.Post(Ruta + "Editar/" + id, Sitio.Token(editar), Campos("OrdenTrabajoId", id, "ProfesionalClienteId", _c.Contacto,
                "DirectorId", _c.Director, "EjecutivoId", _c.Director, "Referencia", referencia + " E", "Descripcion", "Otra", "Observaciones", "Cambio de referencia"))));
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_sitio.Json(_sitio.Post(Ruta + "Editar/" + id, Sitio.Token(editar),
                Campos("OrdenTrabajoId", id, "DirectorId", _c.Director, "EjecutivoId", _c.Director, "Referencia", "", "Descripcion", "Otra")))["message"]);
            Assert.Contains(codigo, _sitio.Pagina(Ruta + "ListarHistorialCambios/" + id));
            // Single proves that only the valid edit was recorded, with its observation and the
            // modifier's name.
            var cambio = Filas("ListarHistorialCambios", "ordenTrabajoId", id).Single();
            Assert.Equal("Cambio de referencia", (string)cambio["Observaciones"]);
            Assert.Equal("Admin SelraVia", (string)cambio["NombreModificador"]);
        }

        [Fact]
        public void CerrarYAbrirConRazonYNoEditarCerrada()
        {
            var (id, _) = Crear(Sitio.Unico("Ref"));
            // While the order is open, the state page offers Trabajo terminado, and a post with an
            // empty RazonId is refused.
            Assert.Contains("Trabajo terminado", _sitio.Pagina(Ruta + "CambiarEstado/" + id));
            Assert.Equal("Debe seleccionar una razón para cerrar la orden de trabajo.", (string)Post("CambiarEstado", "OrdenTrabajoId", id, "RazonId", "")["message"]);
            // Reason Ids are looked up by name, so these reason rows must already exist.
            var cerrar = Sitio.Sql("SELECT Id FROM OrdenTrabajoRazon WHERE Nombre = 'Trabajo terminado'");
            Exito(Post("CambiarEstado", "OrdenTrabajoId", id, "RazonId", cerrar, "Justificacion", "Entregado"));
            // Listing with estado 2 must show the order as Cerrada, and its edit page then answers
            // with status 500.
            Assert.Equal("Cerrada", (string)Filas("Listar", "tipoCreacionId", "1", "estado", "2").Single(f => (string)f["Id"] == id)["Estado"]);
            Assert.Equal(500, (int)_sitio.Get(Ruta + "Editar/" + id).StatusCode);
            // Once the order is closed, the state page offers Solicitud del cliente. Repeating the
            // closing reason fails, and the reopening reason sets EstadoId back to 1.
            Assert.Contains("Solicitud del cliente", _sitio.Pagina(Ruta + "CambiarEstado/" + id));
            Assert.False((bool)Post("CambiarEstado", "OrdenTrabajoId", id, "RazonId", cerrar)["state"]);
            Exito(Post("CambiarEstado", "OrdenTrabajoId", id, "RazonId", Sitio.Sql("SELECT Id FROM OrdenTrabajoRazon WHERE Nombre = 'Solicitud del cliente'")));
            Assert.Equal("1", Sitio.Sql("SELECT EstadoId FROM OrdenTrabajo WHERE Id = " + id));
        }

        [Fact]
        public void TrasladarCreaOtraOrdenYDejaLaAnteriorTrasladada()
        {
            var (id, _) = Crear(Sitio.Unico("Ref"));
            var html = _sitio.Pagina(Ruta + "Trasladar/" + id);
            // The transfer posts the company, client and product with the page token. Afterwards
            // the old order must have EstadoId 3, a second transfer of it is refused, and the new
            // order is found by its OrdenTrabajoOrigenId.
            var r = (JObject)_sitio.Json(_sitio.Post(Ruta + "Trasladar", Sitio.Token(html), Campos("OrdenTrabajoId", id, "EmpresaId", _c.Empresa,
                "ClienteId", _c.Cliente, "ProductoId", _c.Producto, "Observaciones", "Cambio de producto")));
            Exito(r);
            Assert.Equal("3", Sitio.Sql("SELECT EstadoId FROM OrdenTrabajo WHERE Id = " + id));
            Assert.False((bool)Post("Trasladar", "OrdenTrabajoId", id, "ClienteId", _c.Cliente, "ProductoId", _c.Producto)["state"]);
            var nueva = Sitio.Sql("SELECT Id FROM OrdenTrabajo WHERE OrdenTrabajoOrigenId = " + id);
            // The new order must appear in the option lists by product and by client and company,
            // and the old one in the list filtered by estadoId 3. The director is offered for the
            // company's units through the fixture's user-unit link.
            Assert.Contains((JArray)Post("ListaOpcionesPorProducto", "id", _c.Producto, "empresaId", _c.Empresa)["data"], o => (string)o["Value"] == nueva);
            Assert.Contains((JArray)Post("ListaOpcionesPorClienteYEmpresa", "clienteId", _c.Cliente, "empresaId", _c.Empresa)["data"], o => (string)o["Value"] == nueva);
            Assert.Contains((JArray)Post("ListarOpcionesPorEmpresaClienteEstado", "clienteId", _c.Cliente, "empresaId", _c.Empresa, "estadoId", "3")["data"], o => (string)o["Value"] == id);
            Assert.Contains((JArray)Post("ListarOpcionesUsuariosUnidadNegocio", "empresaId", _c.Empresa)["data"], o => (string)o["Value"] == _c.Director);
        }

        [Fact]
        public void BloqueoAlternaYDescargaZip()
        {
            var (id, _) = Crear(Sitio.Unico("Ref"));
            // El botón de la orden (Consultar) envía su formulario con el token.
            System.Func<JObject> bloqueo = () =>
            {
                // The lock form's action is read from the Consultar page on each call, so every
                // post carries a fresh token. The leading slash is dropped and &amp; is turned
                // back into &.
                var html = _sitio.Pagina(Ruta + "Consultar/" + id);
                return (JObject)_sitio.Json(_sitio.Post(System.Text.RegularExpressions.Regex.Match(html, "action=\"/([^\"]*Bloqueo[^\"]*)\"").Groups[1].Value.Replace("&amp;", "&"), Sitio.Token(html), Campos()));
            };
            // Each post toggles the lock: the first returns data 1, and the second answers with
            // the unlocked message.
            Assert.Equal(1, (int)bloqueo()["data"]);
            Assert.Equal("Orden de trabajo desbloqueada.", (string)bloqueo()["message"]);
            // A ZIP archive begins with the bytes PK, so the first byte must be P.
            var zip = _sitio.Get(Ruta + "DescargarArchivos");
            Assert.Equal("application/zip", zip.Content.Headers.ContentType.MediaType);
            Assert.Equal((byte)'P', zip.Content.ReadAsByteArrayAsync().Result[0]);
        }
    }
}
