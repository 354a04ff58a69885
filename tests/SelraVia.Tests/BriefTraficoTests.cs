/*
 * Tests the Tráfico brief, which attaches an answered Gestión questionnaire to a work order, can
 * open a task, and is later replaced by numbered versions. The order, company, unit, department,
 * user and task type come from the ContextoTarea class fixture, and xUnit shares one fixture
 * instance across the class. The constructor inserts a fresh question type, brief and question for
 * each test. Formulario opens the order's pages, Crear posts a full create form with that page's
 * token, and Fila finds the listed brief by its product. The main test walks through upload,
 * creation with a task and mails, listing, viewing and versioning.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Tráfico: briefs de una orden de trabajo (el cuestionario de Gestión diligenciado), sus versiones y la tarea que crean.</summary>
    public class BriefTraficoTests : IClassFixture<ContextoTarea>
    {
        private const string Ruta = "Trafico/Brief/";
        private readonly Sitio _sitio = new Sitio();
        private readonly ContextoTarea _c;
        private readonly string _brief, _pregunta;

        /// <summary>
        /// xUnit builds the class once per test, so each test gets its own brief and question,
        /// placed in the fixture's business unit.
        /// </summary>
        public BriefTraficoTests(ContextoTarea c)
        {
            _c = c;
            var tipo = Sitio.Sql("INSERT INTO TipoPreguntaBrief (Nombre) VALUES ('" + Sitio.Unico("Abierta") + "') RETURNING Id").Split('\n')[0];
            _brief = Sitio.Sql("INSERT INTO GesBrief (UnidadNegocioId, Nombre) VALUES (" + c.Unidad + ", '" + Sitio.Unico("Creativo") + "') RETURNING Id").Split('\n')[0];
            _pregunta = Sitio.Sql("INSERT INTO GesBriefPregunta (GesBriefId, Pregunta, TipoPreguntaBriefId) VALUES (" + _brief + ", 'Objetivo', " + tipo + ") RETURNING Id").Split('\n')[0];
        }

        /// <summary>
        /// The query argument is appended right after idEmpresa, so it must start with &amp;.
        /// </summary>
        private string Formulario(string accion, string query) => _sitio.Pagina(Ruta + accion + "/" + _c.Orden + "?idEmpresa=" + _c.Empresa + query);

        /// <summary>
        /// The defaults answer the single question and leave the task off. Extra pairs are appended
        /// after the defaults, so a test changes a default by repeating its key. The brief id is
        /// sent in UnidadNegocioId.
        /// </summary>
        private JObject Crear(params string[] pares) =>
            (JObject)_sitio.Json(_sitio.Post(Ruta + "Crear", Sitio.Token(Formulario("Crear", "")), Campos(new[] { "OtId", _c.Orden, "EmpresaId", _c.Empresa,
                "UnidadNegocioId", _brief, "Producto", "Gaseosa", "FechaElaboracion", "10/12/2026", "FechaEntrega", "18/12/2026", "DesarrolladoPor", "Ana",
                "ListaRtaBrief[0].preguntaid", _pregunta, "ListaRtaBrief[0].respuesta", "Lanzar la marca" }.Concat(pares).ToArray())));

        /// <summary>
        /// Lists the briefs of the fixture order filtered by product and expects exactly one row.
        /// </summary>
        private JObject Fila(string producto) =>
            (JObject)((JArray)_sitio.Json(_sitio.Post(Ruta + "Listar", null, Campos("otId", _c.Orden, "start", "0", "length", "50", "search.value", producto)))["data"]).Single();

        [Fact]
        public void BriefConTareaSeCreaVeYVersiona()
        {
            Assert.Contains("Brief/Listar/{Id}?idEmpresa={EmpresaId}", _sitio.Pagina("Trafico/OrdenTrabajo/Listar"));
            Assert.Contains("Crear brief", Formulario("Listar", ""));
            Assert.Contains("value=\"" + _brief + "\"", Formulario("Crear", ""));
            Assert.Equal("Objetivo", (string)_sitio.Json(_sitio.Get(Ruta + "ConsultarPreguntasPorUnidad/" + _brief))["data"].Single()["Pregunta"]);
            // Uploads a one-byte text file, whose returned Name and Path are then attached to the
            // brief.
            var subido = _sitio.Json(_sitio.PostArchivos(Ruta + "UploadFile", null, Campos(), ("file", "guia.txt", "text/plain", new byte[] { 65 })))["data"];
            // Counts the mail files under src/App_Data/Mail that contain the fixture user's
            // address, read before and after creation.
            System.Func<int> correos = () => System.IO.Directory.GetFiles(System.IO.Path.Combine(Sitio.Raiz, "src", "App_Data", "Mail")).Count(f => System.IO.File.ReadAllText(f).Contains(_c.Correo));
            var antes = correos();

            var titulo = Sitio.Unico("Piezas del brief");
            var producto = Sitio.Unico("Gaseosa");
            // Setting existeTarea to true turns on the task fields. The same user fills both the
            // director and the executive lists.
            var r = Crear("Producto", producto, "ListaArchivos[0].Name", (string)subido["Name"], "ListaArchivos[0].Path", (string)subido["Path"], "ListaArchivos[0].OriginalName", "guia.txt",
                "existeTarea", "true", "DeptoId", _c.Departamento, "TareaId", _c.Tipo, "Fecha", "20/12/2026", "Hora", "4:00 PM", "Titulo", titulo, "Descripcion", "Diseñar",
                "ListaDirectores", _c.Usuario, "ListaEjecutivos", _c.Usuario);
            Assert.True((bool)r["state"], (string)r["message"]);
            // The test expects two new mails and two TareaUsuario rows for the task, one per role
            // list, even though both lists hold the same user.
            Assert.Equal(antes + 2, correos());
            Assert.Equal("2", Sitio.Sql("SELECT COUNT(*) FROM TareaUsuario tu JOIN Tarea t ON t.Id = tu.TareaId JOIN BriefOt b ON b.TareaId = t.Id WHERE t.Titulo = '" + titulo + "'"));

            var fila = Fila(producto);
            Assert.Equal("18/12/2026", (string)fila["FechaEntrega"]);
            Assert.Contains("/Trafico/Brief/", (string)fila["UrlArchivo"]);
            var id = (string)fila["BriefId"];
            Assert.Contains("Lanzar la marca", Formulario("Ver", "&idBrief=" + id));

            var version = Formulario("CrearVersion", "&idBrief=" + id);
            Assert.Contains("Lanzar la marca", version);
            var cambio = Campos("OtId", _c.Orden, "EmpresaId", _c.Empresa, "BriefId", id, "Producto", producto + " v2", "FechaActualizacion", "12/12/2026",
                "ListaRtaBrief[0].preguntaid", _pregunta, "ListaRtaBrief[0].respuesta", "Relanzar la marca");
            // The version is rejected when no Observacion is sent.
            Assert.Equal("Debe diligenciar los campos obligatorios.", (string)_sitio.Json(_sitio.Post(Ruta + "CrearVersion", Sitio.Token(version), cambio))["message"]);
            cambio["Observacion"] = "El cliente cambió el objetivo";
            Assert.Equal("Versión 2 del brief creada correctamente.", (string)_sitio.Json(_sitio.Post(Ruta + "CrearVersion", Sitio.Token(version), cambio))["message"]);
            // Posting the same BriefId again fails, because that brief now has a newer version.
            Assert.Equal("El brief no existe o ya tiene una versión más reciente.", (string)_sitio.Json(_sitio.Post(Ruta + "CrearVersion", Sitio.Token(version), cambio))["message"]);
            // Fila searches by the original product, which the v2 name still contains, and now
            // returns the new version.
            fila = Fila(producto);
            Assert.Equal(producto + " v2", (string)fila["Producto"]);
            Assert.Contains("/Trafico/Brief/", (string)fila["UrlArchivo"]);
            Assert.Contains("Relanzar la marca", Formulario("Ver", "&idBrief=" + fila["BriefId"]));
        }

        [Fact]
        public void CrearRechazaFaltantes()
        {
            // Each call leaves one requirement unmet: first a blank DesarrolladoPor, then a task
            // with no directors, then a task with a director but no executive. The messages show
            // that directors are checked before executives.
            Assert.Equal("Debe diligenciar los campos obligatorios.", (string)Crear("DesarrolladoPor", "")["message"]);
            Assert.Equal("Debe ingresar un director", (string)Crear("existeTarea", "true")["message"]);
            Assert.Equal("Debe ingresar un ejecutivo", (string)Crear("existeTarea", "true", "ListaDirectores", _c.Usuario)["message"]);
        }
    }
}
