/*
 * Drives the traffic meeting-report screens over HTTP. Ot creates a fresh work order through its
 * create form for each test. One test creates a report, finds the mail written to disk, lists,
 * views and versions the report; the other covers default attendees, user search and file upload.
 * Correo walks up from the test binary until a folder holding src/App_Data is found, then returns
 * the text of the first .eml under Mail containing the given text, or null when none does. Campos
 * and Exito come from ClientesTests through the static import.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Tráfico: informes de entrevista de una orden de trabajo, su correo (plantilla) y sus versiones.</summary>
    public class InformeEntrevistaTests : IClassFixture<ContextoTrafico>
    {
        private const string Ruta = "Trafico/InformeEntrevista/";
        private readonly Sitio _sitio = new Sitio();
        private readonly ContextoTrafico _c;

        public InformeEntrevistaTests(ContextoTrafico c) => _c = c;

        /// <summary>
        /// Posts to an action under Ruta without a token, with fields given as name/value pairs.
        /// </summary>
        private JToken Post(string accion, params string[] pares) => _sitio.Json(_sitio.Post(Ruta + accion, null, Campos(pares)));

        /// <summary>El correo (.eml) del programa que contiene el texto.</summary>
        private static string Correo(string texto)
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "src", "App_Data"))) dir = dir.Parent;
            return Directory.GetFiles(Path.Combine(dir.FullName, "src", "App_Data", "Mail"), "*.eml").Select(File.ReadAllText).FirstOrDefault(t => t.Contains(texto));
        }

        private string Ot()
        {
            var html = _sitio.Pagina("Trafico/OrdenTrabajo/Crear");
            // Posts the create form with the page's token, using the fixture director as both
            // director and executive, and returns the new order id from data.Id.
            return (string)_sitio.Json(_sitio.Post("Trafico/OrdenTrabajo/Crear", Sitio.Token(html), Campos("EmpresaId", _c.Empresa, "UnidadNegocioId", _c.Unidad,
                "ClienteId", _c.Cliente, "ProductoId", _c.Producto, "DirectorId", _c.Director, "EjecutivoId", _c.Director, "Referencia", "Con informe", "Descripcion", "x")))["data"]["Id"];
        }

        [Fact]
        public void InformeSeCreaEnviaVeYVersiona()
        {
            var ot = Ot();
            // An 8-hex-character suffix makes both addresses unique to this run, so Correo matches
            // only mail written by this test.
            var n = Guid.NewGuid().ToString("N").Substring(0, 8);
            var (correo, cliente) = ("asistente" + n + "@selravia.co", "laura" + n + "@cliente.co");
            // Gives the director's person record the unique address, so the client's mail is
            // expected to contain it.
            Sitio.Sql("UPDATE Persona SET Correo = '" + correo + "' WHERE Id = (SELECT PersonaId FROM Usuario WHERE Id = " + _c.Director + ")");
            // Takes the highest city id and its department id, joined by a space and split into
            // [city, department].
            var ciudad = Sitio.Sql("SELECT Id || ' ' || DepartamentoId FROM Ciudad ORDER BY Id DESC LIMIT 1").Split(' ');
            Assert.Contains("Crear informe", _sitio.Pagina(Ruta + "Listar/" + ot));
            var html = _sitio.Pagina(Ruta + "Crear/" + ot);
            Assert.Contains(">Presencial</option>", html);
            var titulo = Sitio.Unico("Reunión de arranque");
            // List fields use indexed names such as ListaTemas[0] and ListaClientes[0].Email.
            var campos = Campos("OtId", ot, "TipoReunionId", "1", "InformeId", "1", "Titulo", titulo, "Fecha", "15/12/2026", "Lugar", "Oficina del cliente",
                "HoraInicio", "9:00 AM", "HoraFin", "10:30 AM", "DepartamentoId", ciudad[1], "CiudadId", ciudad[0], "Descripcion", "Se revisó el brief",
                "ListaTemas[0]", "Alcance", "ListaAsistentesAgencia[0].Id", _c.Director, "ListaAsistentesAgencia[0].Nombre", "Director",
                "ListaClientes[0].Nombre", "Laura", "ListaClientes[0].Email", cliente, "ListaCompromisosAgencia[0].UsuarioId", _c.Director,
                "ListaCompromisosAgencia[0].Fecha", "20/12/2026", "ListaCompromisosAgencia[0].Descripcion", "Enviar propuesta",
                "ListaCompromisosCliente[0].Nombre", "Laura", "ListaCompromisosCliente[0].Descripcion", "Aprobar presupuesto");
            Exito((JObject)_sitio.Json(_sitio.Post(Ruta + "Crear", Sitio.Token(html), campos)));
            Assert.Contains(correo, Correo(cliente));
            // With the title blank, the same form is refused.
            campos["Titulo"] = "";
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_sitio.Json(_sitio.Post(Ruta + "Crear", Sitio.Token(html), campos))["message"]);

            var fila = ((JArray)Post("Listar", "OtId", ot)["data"]).Single();
            Assert.Equal(titulo, (string)fila["Nombre"]);
            var informe = (string)fila["Id"];
            var ver = _sitio.Pagina(Ruta + "Ver/" + ot + "?idInforme=" + informe);
            Assert.Contains("Enviar propuesta", ver);
            Assert.Contains("Aprobar presupuesto", ver);

            var version = _sitio.Pagina(Ruta + "CrearVersion/" + ot + "?idInforme=" + informe);
            Assert.Contains("Oficina del cliente", version);
            Assert.Contains("value=\"Enviar propuesta\"", version);
            // The version form uses field names of its own (FechaReunion, DeptoId, LugarReunion,
            // InformacionGeneral) and adds Motivo.
            var cambio = Campos("OtId", ot, "InformeId", informe, "TipoReunionId", "2", "TipoInformeId", "1", "Titulo", titulo + " v2", "FechaReunion", "15/12/2026",
                "HoraInicio", "9:00 AM", "HoraFin", "11:00 AM", "DeptoId", ciudad[1], "CiudadId", ciudad[0], "LugarReunion", "Llamada", "InformacionGeneral", "Ajustes", "Motivo", "Cambió la hora");
            // A version with no topics is refused before anything else is checked.
            Assert.Equal("Debes diligenciar por lo menos un tema de la reunión", (string)_sitio.Json(_sitio.Post(Ruta + "CrearVersion", Sitio.Token(version), cambio))["message"]);
            cambio["ListaTemas[0]"] = "Alcance";
            // The version's attendee and client keys are lowercase (id, nombre, email), unlike the
            // create form.
            cambio["ListaAsistentesAgencia[0].id"] = _c.Director;
            cambio["ListaClientesVersion[0].nombre"] = "Pedro";
            cambio["ListaClientesVersion[0].email"] = "v2" + cliente;
            Exito((JObject)_sitio.Json(_sitio.Post(Ruta + "CrearVersion", Sitio.Token(version), cambio)));
            fila = ((JArray)Post("Listar", "OtId", ot)["data"]).Single();
            // After the version, the single listed report shows Versión 2 and the given reason,
            // and the new client's mail also contains the director's address.
            Assert.Equal("Versión 2", (string)fila["Estado"]);
            Assert.Equal("Cambió la hora", (string)fila["Motivo"]);
            Assert.Contains(correo, Correo("v2" + cliente));
        }

        [Fact]
        public void AsistentesPredeterminadosUsuariosYArchivo()
        {
            var ot = Ot();
            // Registers the director as a default report attendee for the company, so loading
            // defaults for the order must return him.
            Sitio.Sql("INSERT INTO UsuarioInformeReunion (UsuarioId, EmpresaId) VALUES (" + _c.Director + ", " + _c.Empresa + ")");
            Assert.Contains((JArray)Post("CargaAsistentesPredeterminados", "ordenTrabajoId", ot)["data"], a => (string)a["UsuarioId"] == _c.Director);
            var apellido = Sitio.Sql("SELECT p.PrimerApellido FROM Persona p JOIN Usuario u ON u.PersonaId = p.Id WHERE u.Id = " + _c.Director);
            // Searches users by the director's first surname.
            Assert.Contains((JArray)_sitio.Json(_sitio.Get(Ruta + "ListarUsuarios?filtro=" + apellido))["data"], u => (string)u["Id"] == _c.Director);
            // Uploads a two-byte PDF with no other fields; the reply echoes the original file
            // name.
            var subido = _sitio.Json(_sitio.PostArchivos(Ruta + "UploadFile", null, Campos(), ("file", "acta.pdf", "application/pdf", new byte[] { 1, 2 })));
            Assert.Equal("acta.pdf", (string)subido["data"]["OriginalName"]);
        }
    }
}
