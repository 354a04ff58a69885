/*
 * Exercises the Prueba pages through Sitio. A file is stored in the database, shown and downloaded
 * back. A mail's text must turn up in a file under App_Data/Mail. Two uploads run in two steps,
 * where the data returned by a temporary upload is posted back to the action that copies the file
 * or crops the image.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Página de pruebas: archivos en la base, correo, carga por AJAX y Dapper.</summary>
    public class PruebaTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own Sitio.
        /// </summary>
        private readonly Sitio _sitio = new Sitio();

        [Fact]
        public void ArchivoSeGuardaMuestraYDescarga()
        {
            var contenido = new byte[] { 0x25, 0x50, 0x44, 0x46, 1, 2, 3, 4 };
            var html = _sitio.Pagina("Prueba/UploadFile");
            // The upload carries the token of the UploadFile page and no other form fields.
            var respuesta = _sitio.PostArchivos("Prueba/UploadFile", Sitio.Token(html), new Dictionary<string, string>(), ("upload", "prueba.pdf", "application/pdf", contenido));
            Assert.Contains("Archivo guardado correctamente.", respuesta.Content.ReadAsStringAsync().Result);
            // Several runs can store files named prueba.pdf, so MAX(Id) takes the newest row.
            var id = Sitio.Sql("SELECT MAX(Id) FROM Archivo WHERE Nombre = 'prueba.pdf'");
            Assert.Contains("prueba.pdf", _sitio.Pagina("Prueba/ShowFile/" + id));
            Assert.Equal(contenido, _sitio.Get("Prueba/DownloadFile/" + id).Content.ReadAsByteArrayAsync().Result);
            // The Dapper query page is expected to answer with a server error.
            Assert.Equal(HttpStatusCode.InternalServerError, _sitio.Get("Prueba/DapperConsultar").StatusCode);
        }

        [Fact]
        public void CorreoDePruebaQuedaEnLaCarpetaDeCorreos()
        {
            // The relative path climbs from the test run's working folder to src/App_Data/Mail, so
            // it depends on how deep that folder sits.
            var carpeta = "../../../../../src/App_Data/Mail";
            var antes = Directory.GetFiles(carpeta).Length;
            var asunto = Sitio.Unico("Prueba");
            var campos = new Dictionary<string, string> { ["To"] = "prueba@selravia.co", ["Subject"] = asunto, ["Message"] = "Texto de " + asunto };
            var pagina = _sitio.Pagina("Prueba/SendMail");
            // The form must contain an input named after each posted field.
            Assert.All(campos.Keys, c => Assert.Contains("name=\"" + c + "\"", pagina));
            var html = _sitio.Post("Prueba/SendMail", null, campos).Content.ReadAsStringAsync().Result;
            Assert.Contains("mensaje-exito", html);
            // No required-field validation text may appear in the answer.
            Assert.DoesNotContain("field is required", html);
            Assert.Contains(Directory.GetFiles(carpeta), f => File.ReadAllText(f).Contains("Texto de " + asunto));
            // Besides holding the new text, the folder must have more files than before the send.
            Assert.True(Directory.GetFiles(carpeta).Length > antes);
        }

        [Fact]
        public void ArchivoTemporalSeCopiaALaCarpetaDePruebas()
        {
            var token = Sitio.Token(_sitio.Pagina("Prueba/UploadFileAjax"));
            // These pages are only requested.
            foreach (var ruta in new[] { "Prueba/UploadFile2", "Prueba/UploadExcel", "Prueba/Reporte", "Prueba/Charts", "Prueba/UploadImage", "Prueba/UploadImageModal", "Prueba/ModalConfirmation" })
                _sitio.Pagina(ruta);
            var temporal = (JObject)_sitio.Json(_sitio.PostArchivos("Prueba/UploadFileTemp", null, new Dictionary<string, string>(), ("file", "nota.txt", "text/plain", new byte[] { 104, 111, 108, 97 })));
            Assert.True((bool)temporal["state"], (string)temporal["message"]);
            // Posts the Name and Path returned by the temporary upload as File.Name and File.Path,
            // with the token of the UploadFileAjax page.
            var copia = (JObject)_sitio.Json(_sitio.Post("Prueba/UploadFileAjax", token, new Dictionary<string, string>
                { ["File.Name"] = (string)temporal["data"]["Name"], ["File.Path"] = (string)temporal["data"]["Path"] }));
            Assert.True((bool)copia["state"], (string)copia["message"]);
        }

        [Fact]
        public void ImagenTemporalSeRecortaConLoQueDevolvioLaCarga()
        {
            var png = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR42mM4wcUFRAwQCgAbFgNx0E3BywAAAABJRU5ErkJggg==");
            var temporal = (JObject)_sitio.Json(_sitio.PostArchivos("Prueba/UploadImageTemp", null, new Dictionary<string, string>(), ("file", "foto.png", "image/png", png)));
            // Each property of the temporary image's data is posted back under the "Image."
            // prefix.
            var campos = ((JObject)temporal["data"]).Properties().ToDictionary(p => "Image." + p.Name, p => (string)p.Value);
            // Picks the value by name length: x and y get 0, width and height get 1, which asks
            // for a one-by-one crop at the origin.
            foreach (var c in new[] { "x", "y", "width", "height" }) campos["DataCrop." + c] = c.Length == 1 ? "0" : "1";
            var recorte = (JObject)_sitio.Json(_sitio.Post("Prueba/UploadImage", null, campos));
            Assert.True((bool)recorte["state"], (string)recorte["message"]);
            // The crop answer's data must end with the temporary file's name.
            Assert.EndsWith((string)temporal["data"]["Name"], (string)recorte["data"]);
        }
    }
}
