using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>
    /// Cliente HTTP del programa iniciado (SELRAVIA_URL), con sesión de un usuario.
    /// </summary>
    public class Sitio
    {
        /// <summary>
        /// Base address of the running program. The trailing slash makes relative routes append to
        /// it.
        /// </summary>
        public static readonly string Url = Environment.GetEnvironmentVariable("SELRAVIA_URL") ?? "http://127.0.0.1:8080/";

        /// <summary>Carpeta del repositorio (la que tiene src/): los correos quedan en src/App_Data/Mail.</summary>
        public static readonly string Raiz = Enumerable.Range(0, 8).Select(n => System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Concat(Enumerable.Repeat("../", n)))))
            .First(d => System.IO.File.Exists(System.IO.Path.Combine(d, "src", "SelraVia.csproj")));
        private readonly HttpClient _cliente;

        public Sitio(string usuario = "admin", string password = "Admin123*")
        {
            // The cookie container keeps the session and antiforgery cookies. Redirects are not
            // followed so tests can assert 302 and Location.
            _cliente = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
            { BaseAddress = new Uri(Url), Timeout = TimeSpan.FromMinutes(5) };
            // A login that does not redirect (302) fails the constructor.
            if (usuario != null)
                Assert.Equal(HttpStatusCode.Found, IniciarSesion(usuario, password).StatusCode);
        }

        /// <summary>Un nombre que no se repite entre corridas.</summary>
        public static string Unico(string prefijo) => prefijo + " " + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// The login form is fetched first for its token. That GET also sets the antiforgery cookie
        /// the POST must match.
        /// </summary>
        public HttpResponseMessage IniciarSesion(string usuario, string password) =>
            Post("Cuenta/IniciarSesion", Token(Pagina("Cuenta/IniciarSesion")), new Dictionary<string, string> { ["Usuario"] = usuario, ["Password"] = password });

        public HttpResponseMessage Get(string ruta) => _cliente.GetAsync(ruta).Result;

        /// <summary>GET de una página que debe mostrarse (200).</summary>
        public string Pagina(string ruta)
        {
            var respuesta = Get(ruta);
            var html = respuesta.Content.ReadAsStringAsync().Result;
            Assert.True(respuesta.StatusCode == HttpStatusCode.OK, ruta + ": " + (int)respuesta.StatusCode + " " + html);
            return html;
        }

        /// <summary>
        /// Depends on the rendered attribute order: name, type, value.
        /// </summary>
        public static string Token(string html) =>
            Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;

        /// <summary>El valor con que la página muestra el campo (input de ese nombre).</summary>
        public static string Valor(string html, string campo) =>
            Regex.Match(html, "name=\"" + campo + "\"[^>]*value=\"([^\"]*)\"").Groups[1].Value;

        /// <summary>
        /// Order is campos, then token, then mas. mas can repeat a key, as multi-select lists do.
        /// </summary>
        public HttpResponseMessage Post(string ruta, string token, IDictionary<string, string> campos, params KeyValuePair<string, string>[] mas)
        {
            var datos = campos.ToList();
            if (token != null) datos.Add(new KeyValuePair<string, string>("__RequestVerificationToken", token));
            datos.AddRange(mas);
            return _cliente.PostAsync(ruta, new FormUrlEncodedContent(datos)).Result;
        }

        /// <summary>POST multipart (formularios con archivos); cada archivo: campo, nombre, tipo y contenido.</summary>
        public HttpResponseMessage PostArchivos(string ruta, string token, IDictionary<string, string> campos, params (string campo, string nombre, string tipo, byte[] contenido)[] archivos)
        {
            var datos = new MultipartFormDataContent();
            // A null value is sent as an empty field.
            foreach (var campo in campos) datos.Add(new StringContent(campo.Value ?? ""), campo.Key);
            if (token != null) datos.Add(new StringContent(token), "__RequestVerificationToken");
            foreach (var a in archivos)
            {
                var archivo = new ByteArrayContent(a.contenido);
                archivo.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(a.tipo);
                datos.Add(archivo, a.campo, a.nombre);
            }
            return _cliente.PostAsync(ruta, datos).Result;
        }

        /// <summary>El HTML de una respuesta que debe ser 200.</summary>
        public static string Html(HttpResponseMessage respuesta)
        {
            var html = respuesta.Content.ReadAsStringAsync().Result;
            Assert.True(respuesta.StatusCode == HttpStatusCode.OK, (int)respuesta.StatusCode + " " + html);
            return html;
        }

        /// <summary>Envía los campos (nombre, valor) por POST y devuelve el JSON de la respuesta.</summary>
        public JToken Json(string ruta, string token, params (string, object)[] campos) =>
            Json(Post(ruta, token, campos.Select(c => Campos.Par(c.Item1, c.Item2)).ToDictionary(c => c.Key, c => c.Value)));

        public JToken Json(HttpResponseMessage respuesta)
        {
            var texto = respuesta.Content.ReadAsStringAsync().Result;
            // Any 2xx status is accepted.
            Assert.True(respuesta.IsSuccessStatusCode, (int)respuesta.StatusCode + " " + texto);
            return JToken.Parse(texto);
        }

        /// <summary>Abre el formulario (GET) y lo envía (POST) con su token; devuelve el ResponseP.</summary>
        public JObject Enviar(string ruta, IDictionary<string, string> campos, params KeyValuePair<string, string>[] mas) =>
            (JObject)Json(Post(ruta, Token(Pagina(ruta)), campos, mas));

        /// <summary>Abre la lista y pide sus filas (DataTables) filtradas por el texto.</summary>
        public JArray Listar(string ruta, string buscar)
        {
            Pagina(ruta);
            var respuesta = Json(Post(ruta, null, new Dictionary<string, string> { ["start"] = "0", ["length"] = "50", ["search.value"] = buscar }));
            // DataTables reports server failures in an error property even with status 200.
            Assert.Null((string)respuesta["error"]);
            return (JArray)respuesta["data"];
        }

        /// <summary>Ejecuta SQL en la base del programa (para preparar datos que ninguna página de este módulo crea).</summary>
        public static string Sql(string sql)
        {
            // -tA prints tuples only, unaligned, so a one-value query returns just that value.
            // Double quotes are escaped because the SQL is wrapped in double quotes as one
            // argument.
            var psi = new ProcessStartInfo("psql", "-h 127.0.0.1 -U selravia -d " + (Environment.GetEnvironmentVariable("SELRAVIA_DB") ?? "selravia") + " -tAc \"" + sql.Replace("\"", "\\\"") + "\"")
            { RedirectStandardOutput = true, UseShellExecute = false };
            // PGPASSWORD avoids an interactive password prompt.
            psi.EnvironmentVariables["PGPASSWORD"] = "selravia";
            using (var p = Process.Start(psi))
            {
                // Output is read fully before waiting, so a full pipe cannot block the child.
                // Standard error is not captured, so a failing statement only shows as missing
                // output.
                var salida = p.StandardOutput.ReadToEnd().Trim();
                p.WaitForExit();
                return salida;
            }
        }
    }

    public static class Campos
    {
        /// <summary>
        /// Invariant culture keeps numbers culture-neutral, e.g. 1.5 is sent with a dot.
        /// </summary>
        public static KeyValuePair<string, string> Par(string clave, object valor) => new KeyValuePair<string, string>(clave, Convert.ToString(valor, System.Globalization.CultureInfo.InvariantCulture));
    }
}
