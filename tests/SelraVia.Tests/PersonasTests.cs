/*
 * Drives the people-management screens through HTTP as one default-session site client. It checks
 * three areas: people with an uploaded photo, personal contacts, and the companies and business
 * units tied to a user. Lookup rows such as document types, companies and units are inserted with
 * direct SQL, and each insert returns the new Id. The pages and JSON actions are then called with
 * those Ids. Each test builds its own rows from unique values, so the tests do not depend on one
 * another's data.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Gestión: personas (con foto), contactos personales y empresas/unidades de los usuarios.</summary>
    public class PersonasTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own default
        /// Sitio and no session is shared between tests.
        /// </summary>
        private readonly Sitio _admin = new Sitio();

        /// <summary>
        /// Used as the upload body for every photo. The same bytes are also sent as a PDF, so that
        /// rejection can only come from the declared name and type.
        /// </summary>
        private static readonly byte[] Gif = { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 1, 0, 1, 0, 0, 0, 0, 0x3b };

        /// <summary>
        /// Each call inserts a new TipoDocumento row with a name from Sitio.Unico and returns the
        /// Id that the insert yields through the CTE.
        /// </summary>
        private static string TipoDocumento() =>
            Sitio.Sql("WITH t AS (INSERT INTO TipoDocumento (Nombre) VALUES ('" + Sitio.Unico("Doc") + "') RETURNING Id) SELECT Id FROM t");

        /// <summary>
        /// The document doubles as the first surname, which is why the full name checked later is
        /// "Carla " plus the document. The photo fields are added only when an upload result is
        /// given, so null produces a form with no photo.
        /// </summary>
        private Dictionary<string, string> Persona(string documento, string tipo, JToken foto)
        {
            var campos = Campos("PrimerNombre", "Carla", "PrimerApellido", documento, "TipoDocumentoId", tipo, "Documento", documento, "SexoId", "1",
                "Correo", "carla@selravia.test", "FechaNacimiento", "03/04/1990", "RHId", "2");
            if (foto != null) { campos["Foto.Name"] = (string)foto["Name"]; campos["Foto.Path"] = (string)foto["Path"]; }
            return campos;
        }

        /// <summary>
        /// Uploads the byte array to the given upload action. The response goes through Exito, and
        /// its data token is returned; Persona later reads Name and Path from it.
        /// </summary>
        private JToken Foto(string accion)
        {
            var subida = (JObject)_admin.Json(_admin.PostArchivos("Gestion/Persona/" + accion, null, new Dictionary<string, string>(), ("file", "foto.gif", "image/gif", Gif)));
            Exito(subida);
            return subida["data"];
        }

        [Fact]
        public void PersonaSeCreaConFotoSeConsultaEditaEInactiva()
        {
            var documento = Sitio.Unico("P").Replace(" ", "");
            Exito(_admin.Enviar("Gestion/Persona/Crear", Persona(documento, TipoDocumento(), Foto("UploadFotoCrear"))));
            // Single makes the test fail unless exactly one listed row matches the unique
            // document.
            var id = (string)_admin.Listar("Gestion/Persona/Listar", documento).Single()["Id"];
            var consulta = (JObject)_admin.Json(_admin.Post("Gestion/Persona/Consultar/" + id, null, Campos()));
            Assert.Equal("Carla " + documento, (string)consulta["data"]["NombreCompleto"]);
            // The consulted photo comes back as a path under /Gestion/Persona/, not as inline
            // data.
            Assert.Contains("/Gestion/Persona/", (string)consulta["data"]["Foto"]);
            // The document lookup filtered by the document must return exactly one option, whose
            // Value is the document itself.
            Assert.Equal(documento, (string)((JObject)_admin.Json(_admin.Post("Gestion/Persona/ConsultarDocumentos", null, Campos("filtro", documento))))["data"].Single()["Value"]);

            // Reuses the type Id returned by Consultar, because calling TipoDocumento again would
            // insert another type. The photo is left out, so the edit must succeed without a new
            // upload.
            var editar = Persona(documento, (string)consulta["data"]["TipoDocumentoId"], null);
            editar["Id"] = id;
            editar["SegundoNombre"] = "María";
            Exito(_admin.Enviar("Gestion/Persona/Editar/" + id, editar));
            // Decoding the page lets accented text written as HTML entities compare as plain
            // "María".
            var detalle = System.Net.WebUtility.HtmlDecode(_admin.Pagina("Gestion/Persona/Detalle/" + id));
            Assert.Contains("Carla María " + documento, detalle);
            // Even though the edit sent no photo, the detail page still embeds the stored one as a
            // data URI.
            Assert.Contains("src=\"data:image", detalle);

            // A person with no user yet must appear in ListarNoUsuario when searched by document
            // through search.value.
            Assert.Contains((JArray)_admin.Json(_admin.Post("Gestion/Persona/ListarNoUsuario", null, Campos("search.value", documento)))["data"], f => (string)f["Id"] == id);
            // Unlike the other posts, CambiarEstado gets a token read from the Listar page.
            Exito((JObject)_admin.Json(_admin.Post("Gestion/Persona/CambiarEstado", Sitio.Token(_admin.Pagina("Gestion/Persona/Listar")), Campos("Id", id, "Estado", "false"))));
            Assert.False((bool)_admin.Listar("Gestion/Persona/Listar", documento).Single()["Estado"]);
            // Once inactive, the person's document is no longer offered on the user creation page.
            Assert.DoesNotContain(documento, _admin.Pagina("Gestion/Usuario/Crear"));
        }

        [Fact]
        public void PersonaRechazaDocumentoRepetidoYCampoVacio()
        {
            var documento = Sitio.Unico("P").Replace(" ", "");
            var tipo = TipoDocumento();
            Exito(_admin.Enviar("Gestion/Persona/Crear", Persona(documento, tipo, Foto("UploadFotoCrear"))));
            // The same document and type are sent again with a fresh photo upload, so the only
            // reason left for rejection is the repeated document.
            Assert.Equal("Ya existe una persona con ese documento.", (string)_admin.Enviar("Gestion/Persona/Crear", Persona(documento, tipo, Foto("UploadFotoCrear")))["message"]);
            // Appending "x" gives a new document, so this rejection comes from the missing photo.
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_admin.Enviar("Gestion/Persona/Crear", Persona(documento + "x", tipo, null))["message"]);
            // A new document with a photo but an empty first name shows that the generic form
            // message also covers blank required text.
            var vacio = Persona(documento + "x", tipo, Foto("UploadFotoCrear"));
            vacio["PrimerNombre"] = "";
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_admin.Enviar("Gestion/Persona/Crear", vacio)["message"]);
            var pdf = _admin.Json(_admin.PostArchivos("Gestion/Persona/UploadFotoCrear", null, new Dictionary<string, string>(), ("file", "foto.pdf", "application/pdf", Gif)));
            Assert.Equal("Este tipo de archivo no esta permitido.", (string)pdf["message"]);
        }

        /// <summary>
        /// The contact's email is unique, so the duplicate check, the listing filter and the
        /// visibility check all key on it.
        /// </summary>
        [Fact]
        public void ContactoPersonalSeCreaEditaYRechazaCorreoRepetidoOCampoVacio()
        {
            var correo = Sitio.Unico("c").Replace(" ", "") + "@selravia.test";
            var ruta = "Gestion/ContactoPersonal/";
            var contacto = Campos("PrimerNombre", "Pedro", "PrimerApellido", "Gómez", "Cargo", "Gerente", "CorreoElectronico", correo, "FechaCumpleanos", "15/06/1980");
            Exito(_admin.Enviar(ruta + "Crear", contacto));
            Assert.Equal("Ya existe un contacto con ese correo electrónico.", (string)_admin.Enviar(ruta + "Crear", contacto)["message"]);
            // The email is still a duplicate here, yet the reply is the form message, so form
            // validation is reported before the duplicate check.
            contacto["Cargo"] = "";
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_admin.Enviar(ruta + "Crear", contacto)["message"]);

            var fila = _admin.Listar(ruta + "Listar", correo).Single();
            // The birthday comes back in the same day/month/year text it was sent in.
            Assert.Equal("15/06/1980", (string)fila["FechaCumpleanos"]);
            var id = (string)fila["Id"];
            // The edit sends no FechaCumpleanos and sets Estado to false. The listing then shows
            // the joined name and "Inactivo".
            Exito(_admin.Enviar(ruta + "Editar/" + id, Campos("Id", id, "PrimerNombre", "Pedro", "PrimerApellido", "Gómez", "Cargo", "Director",
                "CorreoElectronico", correo, "Estado", "false")));
            fila = _admin.Listar(ruta + "Listar", correo).Single();
            Assert.Equal(new[] { "Pedro Gómez", "Inactivo" }, new[] { (string)fila["Nombre"], (string)fila["Estado"] });
            var otro = Sitio.Unico("u").Replace(" ", "");
            // Creates a second user through UsuariosTests.Usuario with the admin session.
            UsuariosTests.Usuario(_admin, otro, "1");
            // Logged in as that second user, the listing filtered by the contact's email returns
            // nothing.
            Assert.Empty(new Sitio(otro, "Clave1234*").Listar(ruta + "Listar", correo));
        }

        /// <summary>
        /// Inserts a company with the given commercial name and returns its Id.
        /// </summary>
        private static string Empresa(string nombre) =>
            Sitio.Sql("WITH e AS (INSERT INTO Empresa (NombreComercial) VALUES ('" + nombre + "') RETURNING Id) SELECT Id FROM e");

        [Fact]
        public void EmpresasYUnidadesDelUsuarioConSuPorDefecto()
        {
            var usuario = UsuariosTests.Usuario(_admin, Sitio.Unico("u").Replace(" ", ""), "1");
            var nombre = Sitio.Unico("Empresa");
            var empresa = Empresa(nombre);
            // The second name extends the first, so a search by the first name finds both
            // companies; later steps rely on getting two rows.
            var otra = Empresa(nombre + " otra");
            // Only the first company gets a unit, so pairing that unit with the second company
            // must fail.
            var unidad = Sitio.Sql("WITH u AS (INSERT INTO UnidadNegocio (EmpresaId, Nombre) VALUES (" + empresa + ", 'Unidad') RETURNING Id) SELECT Id FROM u");

            var ruta = "Gestion/UsuarioEmpresa/";
            Assert.Contains((JArray)_admin.Json(_admin.Post(ruta + "ListarEmpresasNoAsignadas/" + usuario, null, Campos("search.value", nombre)))["data"], f => (string)f["Id"] == empresa);
            // Campos holds one value per key, so the second Empresas value is passed as an extra
            // pair to assign both companies in one post.
            Exito(_admin.Enviar(ruta + "Crear", Campos("UsuarioId", usuario, "Empresas", empresa), new KeyValuePair<string, string>("Empresas", otra)));
            // Sending one company that is already assigned rejects the whole request.
            Assert.Equal("Alguna de las empresas ya está asignada al usuario.", (string)_admin.Enviar(ruta + "Crear", Campos("UsuarioId", usuario, "Empresas", empresa))["message"]);
            Assert.Empty((JArray)_admin.Json(_admin.Post(ruta + "ListarEmpresasNoAsignadas/" + usuario, null, Campos("search.value", nombre)))["data"]);
            var filas = _admin.Listar(ruta + "Listar", nombre);
            var id = (string)filas.Single(f => (string)f["Empresa"] == nombre)["Id"];
            // Sets the default to the first company and then to the other one. The check below
            // orders the first row first and expects "No" then "Sí", so only the last default
            // remains.
            Exito((JObject)_admin.Json(_admin.Post(ruta + "EditarPorDefecto", Sitio.Token(_admin.Pagina(ruta + "Listar")), Campos("Id", id, "Defecto", "true"))));
            Exito((JObject)_admin.Json(_admin.Post(ruta + "EditarPorDefecto", Sitio.Token(_admin.Pagina(ruta + "Listar")), Campos("Id", (string)filas.Single(f => (string)f["Id"] != id)["Id"], "Defecto", "true"))));
            Assert.Equal(new[] { "No", "Sí" }, _admin.Listar(ruta + "Listar", nombre).OrderBy(f => (string)f["Id"] == id ? 0 : 1).Select(f => (string)f["Defecto"]));
            // Deactivates the first company's assignment; the unit section below relies on this.
            Exito((JObject)_admin.Json(_admin.Post(ruta + "Editar", Sitio.Token(_admin.Pagina(ruta + "Listar")), Campos("Id", id, "Estado", "false"))));

            ruta = "Gestion/UsuarioUnidad/";
            // The inactive assignment keeps that company out of the unit screen's company list for
            // the user.
            Assert.DoesNotContain((JArray)_admin.Json(_admin.Post(ruta + "ListarEmpresas/" + usuario, null, Campos()))["data"], f => (string)f["Id"] == empresa);
            // The user has no units yet, so the only unassigned unit for this company and user is
            // the one inserted above.
            Assert.Equal("Unidad", (string)((JArray)_admin.Json(_admin.Post(ruta + "ListarUnidadesNoAsignadas", null, Campos("id", usuario, "id2", empresa)))["data"]).Single()["Unidad"]);
            // The unit belongs to the first company, so sending it with the second company is
            // rejected.
            Assert.Equal("Alguna de las unidades no es de la empresa.", (string)_admin.Enviar(ruta + "Crear", Campos("UsuarioId", usuario, "EmpresaId", otra, "Unidades", unidad))["message"]);
            Exito(_admin.Enviar(ruta + "Crear", Campos("UsuarioId", usuario, "EmpresaId", empresa, "Unidades", unidad)));
            // This post has no EmpresaId or Unidades and carries the Crear page token. The reply
            // is HTML, not JSON, and it contains the form message.
            Assert.Contains("Debes diligenciar el formulario correctamente.", Sitio.Html(_admin.Post(ruta + "Crear", Sitio.Token(_admin.Pagina(ruta + "Crear")), Campos("UsuarioId", usuario))));
            var fila = _admin.Listar(ruta + "Listar", nombre).Single();
            Exito((JObject)_admin.Json(_admin.Post(ruta + "EditarPorDefecto", Sitio.Token(_admin.Pagina(ruta + "Listar")), Campos("Id", (string)fila["Id"], "Defecto", "true"))));
            Exito((JObject)_admin.Json(_admin.Post(ruta + "Editar", Sitio.Token(_admin.Pagina(ruta + "Listar")), Campos("Id", (string)fila["Id"], "Estado", "false"))));
            // The single unit row keeps its default flag after being deactivated, so the listing
            // shows "Sí" and "Inactivo".
            Assert.Equal(new[] { "Sí", "Inactivo" }, _admin.Listar(ruta + "Listar", nombre).Select(f => new[] { (string)f["Defecto"], (string)f["Estado"] }).Single());
        }
    }
}
