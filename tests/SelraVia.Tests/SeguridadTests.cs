/*
 * Tests of login, logout and role-based permissions, driven through HTTP sessions, with users
 * created directly in the database. The role test runs in a fixed order: it creates a role with
 * one permission, logs in a user holding that role, grants a second permission, then inactivates
 * the role. Each step checks which pages that user's sessions can open.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xunit;
using static SelraVia.Tests.Campos;

namespace SelraVia.Tests
{
    public class SeguridadTests
    {
        [Fact]
        public void IniciaYCierraSesion()
        {
            var sitio = new Sitio();
            Assert.Contains("Parametrizacion/Pais/Listar", sitio.Pagina("Parametrizacion/Menu"));
            // Logging out answers with a redirect, and after that the same session is sent to the
            // login page for a page it could open before.
            Assert.Equal(HttpStatusCode.Found, sitio.Get("Cuenta/CerrarSesion").StatusCode);
            var despues = sitio.Get("Parametrizacion/Menu");
            Assert.Equal(HttpStatusCode.Found, despues.StatusCode);
            Assert.Contains("Cuenta/IniciarSesion", despues.Headers.Location.ToString());
        }

        [Fact]
        public void RechazaContrasenaIncorrecta()
        {
            var sitio = new Sitio(null);
            var respuesta = sitio.IniciarSesion("admin", "otra");
            // A rejected login answers 200 and shows the form again rather than redirecting, and
            // the session stays unauthenticated.
            Assert.Equal(HttpStatusCode.OK, respuesta.StatusCode);
            // The response body is HTML-decoded first, because the accented "ñ" may arrive as an
            // HTML entity.
            Assert.Contains("Usuario o contraseña incorrectos", WebUtility.HtmlDecode(respuesta.Content.ReadAsStringAsync().Result));
            Assert.Equal(HttpStatusCode.Found, sitio.Get("Parametrizacion/Menu").StatusCode);
        }

        private static long Permiso(string codigo) => long.Parse(Sitio.Sql("SELECT Id FROM Permiso WHERE Codigo = '" + codigo + "'"));

        [Fact]
        public void RolDaSusPermisosAlIniciarSesionYSePuedeEditarEInactivar()
        {
            var admin = new Sitio();
            var nombre = Sitio.Unico("Rol");
            Assert.True((bool)admin.Enviar("Parametrizacion/Rol/Crear", new Dictionary<string, string> { ["Nombre"] = nombre },
                Par("ListaPermisosParametrizacion", Permiso("PAR-MENU")))["state"]);
            var rol = admin.Listar("Parametrizacion/Rol/Listar", nombre).Single();
            var id = (long)rol["Id"];

            var usuario = nombre.Replace(" ", "").ToLower();
            // Both inserts are sent in one call, so currval('persona_id_seq') gives the Persona
            // row just inserted as the user's PersonaId.
            Sitio.Sql("INSERT INTO Persona (PrimerNombre, PrimerApellido) VALUES ('Prueba', 'Rol');" +
                "INSERT INTO Usuario (UserName, PasswordHash, PersonaId, RolId) VALUES ('" + usuario + "', crypt('Clave123*', gen_salt('bf')), currval('persona_id_seq'), " + id + ")");
            var limitado = new Sitio(usuario, "Clave123*");
            limitado.Pagina("Parametrizacion/Menu");
            // The role grants only PAR-MENU, so the menu loads but the country list is refused
            // with 403.
            Assert.Equal(HttpStatusCode.Forbidden, limitado.Get("Parametrizacion/Pais/Listar").StatusCode);

            Assert.True((bool)admin.Enviar("Parametrizacion/Rol/Editar/" + id, new Dictionary<string, string> { ["Id"] = id.ToString(), ["Nombre"] = nombre, ["Estado"] = "true" },
                Par("ListaPermisosParametrizacion", Permiso("PAR-MENU")), Par("ListaPermisosParametrizacion", Permiso("PAR-PAIS_LISTAR")))["state"]);
            var arbol = (JArray)admin.Json(admin.Get("Parametrizacion/Permiso/ListarPorModuloPorRol/1/" + id));
            Assert.Equal(new[] { "MENU", "PAIS LISTAR" }, arbol.Where(n => (bool)n["checked"]).Select(n => (string)n["text"]).OrderBy(t => t));
            // The session opened before the edit is still refused, while a new login reaches the
            // page, so permissions are loaded at login rather than on each request.
            Assert.Equal(HttpStatusCode.Forbidden, limitado.Get("Parametrizacion/Pais/Listar").StatusCode);
            new Sitio(usuario, "Clave123*").Pagina("Parametrizacion/Pais/Listar");

            var token = Sitio.Token(admin.Pagina("Parametrizacion/Rol/Listar"));
            // CambiarEstado is posted with the anti-forgery token taken from the role list page.
            Assert.True((bool)admin.Json(admin.Post("Parametrizacion/Rol/CambiarEstado", token, new Dictionary<string, string> { ["Id"] = id.ToString(), ["Estado"] = "false" }))["state"]);
            // After inactivation the role's user gets the same 200 that a rejected login returns
            // in the wrong-password test.
            Assert.Equal(HttpStatusCode.OK, new Sitio(null).IniciarSesion(usuario, "Clave123*").StatusCode);
        }

        [Fact]
        public void RolRechazaNombreRepetidoOVacio()
        {
            var admin = new Sitio();
            var nombre = Sitio.Unico("Rol");
            Assert.True((bool)admin.Enviar("Parametrizacion/Rol/Crear", new Dictionary<string, string> { ["Nombre"] = nombre })["state"]);
            // The upper-case copy of the name is rejected, so the duplicate check ignores case.
            var repetido = admin.Enviar("Parametrizacion/Rol/Crear", new Dictionary<string, string> { ["Nombre"] = nombre.ToUpper() });
            Assert.Equal("Ya existe un rol con ese nombre.", (string)repetido["message"]);
            var vacio = admin.Enviar("Parametrizacion/Rol/Crear", new Dictionary<string, string> { ["Nombre"] = "" });
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)vacio["message"]);
        }

        [Fact]
        public void PermisoListaElArbolDelModulo()
        {
            var admin = new Sitio();
            var arbol = (JArray)admin.Json(admin.Get("Parametrizacion/Permiso/ListarPorModulo/1"));
            Assert.Contains(arbol, n => (string)n["text"] == "PAIS CREAR");
            // The tree for module 1 must contain PAIS CREAR and no node whose text starts with
            // "GES", so only that module's permissions are listed.
            Assert.DoesNotContain(arbol, n => ((string)n["text"]).StartsWith("GES"));
        }
    }
}
