/*
 * Exercises the traffic task pages against a shared fixture: ContextoTarea seeds, in one chained
 * SQL statement, a department with its task type, a user who is its responsible and the assignee
 * recorded for user 1, and two work orders for that user. xUnit creates the fixture once for
 * TareaTests, so every test reuses those Ids while creating its own tasks with unique titles.
 * Tasks are created through Crear, found again through Tarea's filtered list query, and then
 * answered, cancelled, finished or rescheduled by posting action forms with tokens taken from
 * their GET pages. Some checks log in as the seeded user or count mail files under
 * src/App_Data/Mail.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Una orden de trabajo abierta y otra cerrada, un departamento de tráfico con su tipo de tarea y un usuario (con correo) que es su director y asignado del administrador.</summary>
    public class ContextoTarea : ContextoTrafico
    {
        /// <summary>
        /// Ids and credentials read from the seeding query; the Empresa, Unidad, Cliente and
        /// Producto it uses come from ContextoTrafico.
        /// </summary>
        public string Orden, OrdenCerrada, Departamento, Tipo, Usuario, Login, Correo;

        public ContextoTarea()
        {
            // Ten hex characters of a new GUID keep the login, the persona's surname and its
            // address unique across runs; Correo mirrors the 'dis{0}@x.co' address inserted below.
            var u = System.Guid.NewGuid().ToString("N").Substring(0, 10);
            Login = "tar" + u;
            Correo = "dis" + u + "@x.co";
            // TareaController no envía correo a los usuarios 11 y 21: el usuario de la prueba queda después de ellos
            Sitio.Sql("SELECT setval(pg_get_serial_sequence('usuario', 'id'), 21) WHERE nextval(pg_get_serial_sequence('usuario', 'id')) < 21");
            // Each CTE inserts one row except ot, which inserts two orders for the new user as
            // director and executive, one per value of e, with EstadoId equal to e. The password
            // is hashed with pgcrypto's crypt and a bcrypt salt so tests can log in with
            // Clave123*. The final SELECT joins single-row CTEs into one line: both order Ids
            // ascending, then department, task type and user, which Split(' ') maps onto the five
            // fields in that order.
            var ids = Sitio.Sql(string.Format("WITH dt AS (INSERT INTO DepartamentoTrafico (Nombre) VALUES ('Dpto {0}') RETURNING Id), " +
                "tt AS (INSERT INTO TipoTareaTrafico (Nombre, DepartamentoTraficoId) SELECT 'Diseño {0}', Id FROM dt RETURNING Id), " +
                "pe AS (INSERT INTO Persona (PrimerNombre, PrimerApellido, Correo) VALUES ('Diseñador', '{0}', 'dis{0}@x.co') RETURNING Id), " +
                "u AS (INSERT INTO Usuario (UserName, PasswordHash, PersonaId, RolId) SELECT '{1}', crypt('Clave123*', gen_salt('bf')), Id, 1 FROM pe RETURNING Id), " +
                "ur AS (INSERT INTO UsuarioResponsable (UsuarioId, DepartamentoTraficoId) SELECT u.Id, dt.Id FROM u, dt RETURNING Id), " +
                "ua AS (INSERT INTO UsuarioAsignado (UsuarioId, DepartamentoTraficoId, UsuarioAsignadoId) SELECT 1, dt.Id, u.Id FROM dt, u RETURNING Id), " +
                "ot AS (INSERT INTO OrdenTrabajo (Codigo, EmpresaId, UnidadNegocioId, ClienteId, ProductoId, DirectorId, EjecutivoId, Referencia, Descripcion, UsuarioCreacionId, EstadoId) " +
                "  SELECT 'OT{0}' || e, {2}, {3}, {4}, {5}, u.Id, u.Id, 'Campaña {0}', 'Piezas', 1, e FROM u, (VALUES (1), (2)) v(e) RETURNING Id) " +
                "SELECT (SELECT string_agg(Id::text, ' ' ORDER BY Id) FROM ot) || ' ' || dt.Id || ' ' || tt.Id || ' ' || u.Id FROM dt, tt, u, ur, ua",
                u, Login, Empresa, Unidad, Cliente, Producto)).Split(' ');
            (Orden, OrdenCerrada, Departamento, Tipo, Usuario) = (ids[0], ids[1], ids[2], ids[3], ids[4]);
        }
    }

    /// <summary>Tráfico: tareas de las órdenes de trabajo.</summary>
    public class TareaTests : IClassFixture<ContextoTarea>
    {
        private const string Ruta = "Trafico/Tarea/";
        /// <summary>
        /// Each test gets its own admin session, while the seeded data comes from the shared
        /// fixture in _c.
        /// </summary>
        private readonly Sitio _sitio = new Sitio();
        private readonly ContextoTarea _c;

        public TareaTests(ContextoTarea c) => _c = c;

        /// <summary>
        /// Returns the data array of a DataTables query (first 100 rows) to the action, under
        /// whichever session is passed, so lists can also be read as the seeded user.
        /// </summary>
        private JArray Filas(Sitio sitio, string accion, params string[] pares) =>
            (JArray)sitio.Json(sitio.Post(Ruta + accion, null, Campos(new[] { "start", "0", "length", "100" }.Concat(pares).ToArray())))["data"];

        /// <summary>Abre el formulario de la acción y lo envía con sus campos.</summary>
        private JObject Enviar(string accion, string id, params string[] pares) =>
            (JObject)_sitio.Json(_sitio.Post(Ruta + accion, Sitio.Token(_sitio.Pagina(Ruta + accion + "/" + id)), Campos(pares)));

        /// <summary>
        /// A complete task for the fixture department and type, due 20/12/2026 at 3:30 PM; with
        /// conUsuarios false both user lists are left out, and the pairs in mas are appended last.
        /// </summary>
        private JObject Crear(string orden, string titulo, bool conUsuarios = true, params string[] mas) =>
            Enviar("Crear", orden, new[] { "OrdenTrabajoId", orden, "DepartamentoTraficoId", _c.Departamento, "TipoId", _c.Tipo, "FechaEntrega", "20/12/2026",
                "HoraEntrega", "3:30 PM", "Titulo", titulo, "Descripcion", "Diseñar las piezas" }
                .Concat(conUsuarios ? new[] { "ListaResponsables", _c.Usuario, "ListaAsignados", _c.Usuario } : new string[0]).Concat(mas).ToArray());

        /// <summary>
        /// With no filter pairs the list is narrowed to the fixture's open order; otherwise the
        /// given pairs are used, and the title is always added as search text. Single() demands
        /// exactly one matching row, which is why titles come from Sitio.Unico.
        /// </summary>
        private JObject Tarea(string titulo, Sitio sitio = null, string accion = "Listar", params string[] pares) =>
            (JObject)Filas(sitio ?? _sitio, accion, pares.Length == 0 ? new[] { "ordenTrabajoId", _c.Orden, "search.value", titulo } : pares.Concat(new[] { "search.value", titulo }).ToArray()).Single();

        [Fact]
        public void CrearConArchivoListarConsultarYDescargar()
        {
            // The create form for the open order must offer the fixture department, and the
            // department's responsible and assignee lists must each return only the seeded user.
            Assert.Contains("value=\"" + _c.Departamento + "\"", _sitio.Pagina(Ruta + "Crear/" + _c.Orden));
            Assert.Equal(_c.Usuario, (string)Filas(_sitio, "ListarResponsables", "departamentoTraficoId", _c.Departamento).Single()["UsuarioId"]);
            Assert.Equal(_c.Usuario, (string)Filas(_sitio, "ListarAsignados", "departamentoTraficoId", _c.Departamento).Single()["UsuarioId"]);
            // The single upload returns the stored Name and Path that Crear later sends as
            // ListaArchivos[0]; the multi upload must echo both original names in order.
            var subido = (JObject)_sitio.Json(_sitio.PostArchivos(Ruta + "UploadFileCrear", null, new Dictionary<string, string>(), ("file", "brief.txt", "text/plain", System.Text.Encoding.UTF8.GetBytes("brief"))));
            Assert.True((bool)subido["state"], (string)subido["message"]);
            var varios = (JArray)_sitio.Json(_sitio.PostArchivos(Ruta + "UploadMultiFilesCrear", null, new Dictionary<string, string>(),
                ("file", "a.txt", "text/plain", new byte[] { 65 }), ("file", "b.txt", "text/plain", new byte[] { 66 })));
            Assert.Equal(new[] { "a.txt", "b.txt" }, varios.Select(v => (string)v["data"]["OriginalName"]));
            // Counts mail files whose text contains the seeded user's address, so the count before
            // creation can be compared with the count after.
            System.Func<int> correos = () => System.IO.Directory.GetFiles(System.IO.Path.Combine(Sitio.Raiz, "src", "App_Data", "Mail")).Count(f => System.IO.File.ReadAllText(f).Contains(_c.Correo));
            var antes = correos();

            var titulo = Sitio.Unico("Piezas");
            var r = Crear(_c.Orden, titulo, true, "ListaArchivos[0].Name", (string)subido["data"]["Name"], "ListaArchivos[0].Path", (string)subido["data"]["Path"], "ListaArchivos[0].OriginalName", "brief.txt");
            Assert.True((bool)r["state"], (string)r["message"]);
            // Creation is expected to write two mail files naming that address, and the task to
            // list two user entries, though the same user fills both lists.
            Assert.Equal(antes + 2, correos());

            var tarea = Tarea(titulo);
            Assert.Equal("Pendiente", (string)tarea["Estado"]);
            Assert.Equal("20/12/2026", (string)tarea["FechaEntrega"]);
            Assert.Equal(1, (int)tarea["TotalArchivos"]);
            Assert.Equal(2, ((JArray)tarea["Usuarios"]).Count);
            var id = (string)tarea["Id"];
            Assert.Equal(id, (string)Tarea(titulo, null, "ListarAsignadas")["Id"]);
            Assert.Equal(2, Filas(_sitio, "ListarUsuariosAsignados", "id", id).Count);
            // El asignado la ve entre sus pendientes; al abrirla para responder queda leída.
            var asignado = new Sitio(_c.Login, "Clave123*");
            Assert.Equal(id, (string)Tarea(titulo, asignado, "ListarPendientes", "tipoAsignacionId", "2")["Id"]);
            asignado.Pagina(Ruta + "Responder/" + id);
            Assert.True((bool)((JArray)Tarea(titulo)["Usuarios"]).First()["Lectura"]);

            // Cumpleanios must answer with that literal text, and Ver, given a view path in the
            // query string, must return a page containing the reports menu heading.
            Assert.Equal("feliz cumpleanios", _sitio.Pagina(Ruta + "Cumpleanios/" + id));
            Assert.Contains("Reportes de tráfico", _sitio.Pagina(Ruta + "Ver?url=~/Areas/Trafico/Views/Reportes/Menu.cshtml"));
            var consulta = _sitio.Pagina(Ruta + "Consultar/" + id);
            Assert.Contains(titulo, consulta);
            Assert.Contains("brief.txt", consulta);
            // The download must be a 200 whose body starts with 'P', the first byte of the ZIP
            // signature.
            var zip = _sitio.Get(Ruta + "DescargarArchivos/" + id);
            Assert.Equal(System.Net.HttpStatusCode.OK, zip.StatusCode);
            Assert.Equal((byte)'P', zip.Content.ReadAsByteArrayAsync().Result[0]);
        }

        [Fact]
        public void CrearRechazaFaltantesYOrdenCerrada()
        {
            // An empty title fails validation, leaving out both user lists gives the
            // director/assignee message, and a task for the second seeded order is refused with
            // state false because that order is closed.
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)Crear(_c.Orden, "")["message"]);
            Assert.Equal("Debes escoger al menos un director y un asignado.", (string)Crear(_c.Orden, Sitio.Unico("T"), false)["message"]);
            var r = Crear(_c.OrdenCerrada, Sitio.Unico("T"));
            Assert.False((bool)r["state"]);
            Assert.Equal("La orden de trabajo se encuentra cerrada", (string)r["message"]);
        }

        [Fact]
        public void ResponderCancelarYFinalizar()
        {
            var titulo = Sitio.Unico("Original");
            Assert.True((bool)Crear(_c.Orden, titulo)["state"]);
            var id = (string)Tarea(titulo)["Id"];
            var respuesta = Sitio.Unico("Respuesta");
            // Answering sends a full task form with a new title and a piece/quantity pair;
            // afterwards the original is Contestada and the answer exists as its own task, found
            // with tareaTipoCreacionId 2.
            var r = Enviar("Responder", id, "Id", id, "OrdenTrabajoId", _c.Orden, "DepartamentoTraficoId", _c.Departamento, "TipoId", _c.Tipo, "FechaEntrega", "21/12/2026",
                "HoraEntrega", "9:00 AM", "Titulo", respuesta, "Descripcion", "Listo", "ListaResponsables", _c.Usuario, "ListaAsignados", _c.Usuario, "PiezaArteId", "1", "CantidadPiezaArte", "3");
            Assert.True((bool)r["state"], (string)r["message"]);
            Assert.Equal("Contestada", (string)Tarea(titulo)["Estado"]);
            Assert.Equal(id, (string)Tarea(titulo, new Sitio(_c.Login, "Clave123*"), "ListarContestadas", "tipoAsignacionId", "1")["Id"]);
            var idRespuesta = (string)Tarea(respuesta, null, "Listar", "ordenTrabajoId", _c.Orden, "tareaTipoCreacionId", "2")["Id"];
            // Piece 1 with quantity 3 is expected to show on the answer's detail page as Afiche:
            // 3.
            Assert.Contains("Afiche: 3", _sitio.Pagina(Ruta + "Consultar/" + idRespuesta));

            // Cancelling needs Observaciones; once cancelled the answer is no longer pending, so a
            // second cancel is refused.
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)Enviar("Cancelar", idRespuesta, "Id", idRespuesta)["message"]);
            Assert.True((bool)Enviar("Cancelar", idRespuesta, "Id", idRespuesta, "Observaciones", "Ya no se necesita")["state"]);
            Assert.Equal("Cancelada", (string)Tarea(respuesta)["Estado"]);
            Assert.Equal("Solo se puede cancelar una tarea pendiente.", (string)Enviar("Cancelar", idRespuesta, "Id", idRespuesta, "Observaciones", "Otra vez")["message"]);

            // The original, already Contestada, can still be finished, and its observation shows
            // on the detail page.
            Assert.True((bool)Enviar("Finalizar", id, "Id", id, "Observaciones", "Entregada")["state"]);
            Assert.Equal("Finalizada", (string)Tarea(titulo)["Estado"]);
            Assert.Contains("Entregada", _sitio.Pagina(Ruta + "Consultar/" + id));
        }

        [Fact]
        public void CambiarFechaDeEntregaYStatusDelCliente()
        {
            var titulo = Sitio.Unico("Fecha");
            Assert.True((bool)Crear(_c.Orden, titulo)["state"]);
            var id = (string)Tarea(titulo)["Id"];
            // Rescheduling sends the new date and hour with both user lists; one change row is
            // then expected, holding the earlier 20/12/2026 from Crear and the new hour 10:15 AM.
            var r = Enviar("EditarFechaHoraEntrega", id, "Id", id, "FechaEntregaNueva", "28/12/2026", "HoraEntregaNueva", "10:15 AM", "Observaciones", "El cliente pidió más tiempo",
                "ListaResponsables", _c.Usuario, "ListaAsignados", _c.Usuario);
            Assert.True((bool)r["state"], (string)r["message"]);
            Assert.Equal("28/12/2026", (string)Tarea(titulo)["FechaEntrega"]);
            _sitio.Pagina(Ruta + "ListarCambiosFechaHoraEntrega/" + id);
            var cambio = (JObject)Filas(_sitio, "ListarCambiosFechaHoraEntrega", "tareaId", id).Single();
            Assert.Equal("20/12/2026", (string)cambio["FechaAntigua"]);
            Assert.Equal("10:15 AM", (string)cambio["HoraNueva"]);

            // A client status without Observaciones fails validation; with it, the status list
            // returns that observation.
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)Enviar("CrearStatusCliente", id, "TareaId", id, "StatusClienteId", "1", "FechaEntrega", "30/12/2026")["message"]);
            Assert.True((bool)Enviar("CrearStatusCliente", id, "TareaId", id, "StatusClienteId", "1", "FechaEntrega", "30/12/2026", "Observaciones", "En revisión")["state"]);
            _sitio.Pagina(Ruta + "ListarStatusCliente/" + id);
            Assert.Equal("En revisión", (string)Filas(_sitio, "ListarStatusCliente", "tareaId", id).Single()["Observaciones"]);
        }

        [Fact]
        public void TimeTableMuestraTareasYCumpleaniosYAvisaARecursosHumanos()
        {
            var u = System.Guid.NewGuid().ToString("N").Substring(0, 10);
            // Seeds an employee born 30 years before today, in a new area named Recursos Humanos
            // plus the suffix, with corporate address rh{u}@x.co; the chained CTEs insert every
            // row in one statement.
            Sitio.Sql(string.Format("WITH pe AS (INSERT INTO Persona (PrimerNombre, PrimerApellido, FechaNacimiento) VALUES ('Cumple', '{0}', current_date - interval '30 years') RETURNING Id), " +
                "a AS (INSERT INTO Area (UnidadNegocioId, Nombre) VALUES ({1}, 'Recursos Humanos {0}') RETURNING Id), " +
                "ca AS (INSERT INTO Cargo (Nombre, Descripcion, RolId) VALUES ('Analista {0}', 'RRHH', 1) RETURNING Id), " +
                "tc AS (INSERT INTO TipoContrato (Nombre, PaisId) SELECT 'Fijo {0}', MIN(Id) FROM Pais RETURNING Id) " +
                "INSERT INTO Empleado (EmpresaId, PersonaId, FechaIngreso, UnidadNegocioId, AreaId, CargoId, CorreoInstitucional, Extension, FechaPeriodoPrueba, TipoContratoId, ValorSalario) " +
                "SELECT {2}, pe.Id, current_date, {1}, a.Id, ca.Id, 'rh{0}@x.co', '1', current_date, tc.Id, 1000 FROM pe, a, ca, tc", u, _c.Unidad, _c.Empresa));
            var titulo = Sitio.Unico("Calendario");
            Assert.True((bool)Crear(_c.Orden, titulo)["state"]);
            var asignado = new Sitio(_c.Login, "Clave123*");
            asignado.Pagina("Trafico/TimeTable/Listar");
            // The December 2026 calendar must place the task at 15:30 on the 20th, the 3:30 PM
            // delivery Crear sends; a query for today alone must include the seeded birthday.
            var eventos = (JArray)asignado.Json(asignado.Post("Trafico/TimeTable/Listar", null, Campos("start", "2026-12-01", "end", "2026-12-31")));
            Assert.Equal(new System.DateTime(2026, 12, 20, 15, 30, 0), (System.DateTime)eventos.Single(e => ((string)e["title"]).EndsWith(titulo))["start"]);
            var hoy = System.DateTime.Today.ToString("yyyy-MM-dd");
            eventos = (JArray)asignado.Json(asignado.Post("Trafico/TimeTable/Listar", null, Campos("start", hoy, "end", hoy)));
            Assert.Contains(eventos, e => (string)e["title"] == "Cumpleaños: Cumple " + u);

            System.Func<int> correos = () => System.IO.Directory.GetFiles(System.IO.Path.Combine(Sitio.Raiz, "src", "App_Data", "Mail")).Count(f => System.IO.File.ReadAllText(f).Contains("rh" + u + "@x.co"));
            var antes = correos();
            // Calling Cumpleanos is expected to write exactly one new mail file containing the
            // employee's corporate address.
            _sitio.Json(_sitio.Get("Trafico/TimeTable/Cumpleanos"));
            Assert.Equal(antes + 1, correos());
        }
    }
}
