/*
 * End-to-end tests for client contracts, client legal documents and company-client contracts. Each
 * test uploads a small PDF, lists it and downloads it back. Clients, locations and the
 * company-client pair come from helpers imported from ClientesTests, while catalog rows are
 * inserted straight with SQL. Listings are read as DataTables JSON through Filas, and each
 * download is compared as text with the uploaded content.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Text;
using Xunit;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Contratos y documentos legales de los clientes, con su PDF.</summary>
    public class ClienteDocumentosTests
    {
        private readonly Sitio _sitio = new Sitio();
        /// <summary>
        /// The file body is plain ASCII, so the download can be compared as a string.
        /// </summary>
        private static readonly (string, string, string, byte[]) Pdf = ("Documento", "contrato.pdf", "application/pdf", Encoding.ASCII.GetBytes("%PDF-1.4 contrato"));

        /// <summary>
        /// Only the first 50 rows are requested; each test expects a single row.
        /// </summary>
        private JArray Filas(string ruta) => (JArray)_sitio.Json(_sitio.Post(ruta, null, Campos("start", 0, "length", 50)))["data"];

        [Fact]
        public void ContratoDelClienteSeCargaDescargaYEdita()
        {
            var ubicacion = Ubicacion();
            var cliente = Cliente(_sitio, ubicacion);
            // The contract type is tied to the first element of the location, and the next
            // assertion expects it on this client's create form.
            var tipo = Sitio.Sql("INSERT INTO TipoContrato (Nombre, PaisId) VALUES ('" + Sitio.Unico("Contrato") + "', " + ubicacion[0] + ") RETURNING Id").Split('\n')[0];
            var ruta = "Gestion/ClienteContrato/";
            var crear = _sitio.Pagina(ruta + "Crear/" + cliente);
            Assert.Contains("value=\"" + tipo + "\"", crear);
            var contrato = Campos("ClienteId", cliente, "TipoContratoId", tipo, "Nombre", "Contrato anual", "FechaFirma", "01/01/2024", "FechaInicio", "02/01/2024",
                "FechaFin", "31/12/2024", "Valor", "1000000", "Estado", "true");
            Assert.Contains("Contrato creado correctamente.", Sitio.Html(_sitio.PostArchivos(ruta + "Crear/" + cliente, Sitio.Token(crear), contrato, Pdf)));
            // The same post without a file is refused with the form message.
            Assert.Contains("Debe diligenciar el formulario correctamente.", Sitio.Html(_sitio.PostArchivos(ruta + "Crear/" + cliente, Sitio.Token(crear), contrato)));

            _sitio.Pagina(ruta + "Listar/" + cliente);
            var fila = Filas(ruta + "Listar/" + cliente).Single();
            Assert.Equal("31/12/2024", (string)fila["FechaFinalizacion"]);
            // The list exposes the stored file's DocumentoId, which the download action takes.
            Assert.Equal("%PDF-1.4 contrato", _sitio.Get(ruta + "DownloadFile/" + fila["DocumentoId"]).Content.ReadAsStringAsync().Result);

            var editar = _sitio.Pagina(ruta + "Editar/" + fila["Id"] + "?idCliente=" + cliente);
            Assert.Contains("value=\"Contrato anual\"", editar);
            contrato["Id"] = (string)fila["Id"];
            contrato["Valor"] = "2000000";
            contrato["Estado"] = "false";
            // Editing changes the value and the state and uploads the file again.
            Assert.Contains("Contrato editado correctamente.", Sitio.Html(_sitio.PostArchivos(ruta + "Editar/" + fila["Id"], Sitio.Token(editar), contrato, Pdf)));
            fila = Filas(ruta + "Listar/" + cliente).Single();
            // Estado false is listed as Inactivo.
            Assert.Equal("2000000 Inactivo", fila["ValorContrato"] + " " + fila["Estado"]);
        }

        [Fact]
        public void DocumentoLegalDelClienteSeCargaDescargaYElimina()
        {
            var ubicacion = Ubicacion();
            var cliente = Cliente(_sitio, ubicacion);
            // This catalog names its country column ParPaisId.
            var tipo = Sitio.Sql("INSERT INTO TipoDocumentoLegal (Nombre, ParPaisId) VALUES ('" + Sitio.Unico("RUT") + "', " + ubicacion[0] + ") RETURNING Id").Split('\n')[0];
            var ruta = "Gestion/ClienteDocumentosLegales/";
            var crear = _sitio.Pagina(ruta + "Crear/" + cliente);
            Assert.Contains("value=\"" + tipo + "\"", crear);
            var documento = Campos("ClienteId", cliente, "TipoDocumentoId", tipo, "Estado", "true");
            Assert.Contains("Documento cargado correctamente.", Sitio.Html(_sitio.PostArchivos(ruta + "Crear/" + cliente, Sitio.Token(crear), documento, Pdf)));
            Assert.Contains("Debe diligenciar el formulario correctamente.", Sitio.Html(_sitio.PostArchivos(ruta + "Crear/" + cliente, Sitio.Token(crear), documento)));

            var token = Sitio.Token(_sitio.Pagina(ruta + "Listar/" + cliente));
            var fila = Filas(ruta + "Listar/" + cliente).Single();
            // The uploaded file name is kept as NombreDocumento.
            Assert.Equal("contrato.pdf", (string)fila["NombreDocumento"]);
            Assert.Equal("%PDF-1.4 contrato", _sitio.Get(ruta + "DownloadFile/" + fila["DocumentoId"]).Content.ReadAsStringAsync().Result);
            // Delete is a JSON post sent with the list page's token, and the list is empty
            // afterwards.
            Exito((JObject)_sitio.Json(_sitio.Post(ruta + "EliminarDocumento/" + fila["Id"], token, Campos())));
            Assert.Empty(Filas(ruta + "Listar/" + cliente));
        }

        [Fact]
        public void ContratoDeLaEmpresaConSuCliente()
        {
            // The helper returns the company id first and the client id second.
            var d = ClienteDeEmpresa(_sitio);
            var (empresa, cliente) = (d[0], d[1]);
            var ruta = "Gestion/EmpresaClienteContratos/";
            var crear = _sitio.Pagina(ruta + "Crear/" + empresa);
            Assert.Contains(">MANDATO</option>", crear);
            var contrato = Campos("EmpresaId", empresa, "ClienteId", cliente, "NombreContrato", "Fee mensual", "FechaContrato", "01/02/2024", "Valor", "500",
                "FechaFirma", "01/02/2024", "FechaTerminacion", "01/02/2025", "TipoContratoId", 1);
            // Without a file the create action answers with a file-required message. With a file,
            // success is a 302 redirect.
            Assert.Contains("Debe seleccionar un archivo.", Sitio.Html(_sitio.PostArchivos(ruta + "Crear/" + empresa, Sitio.Token(crear), contrato)));
            Assert.Equal(System.Net.HttpStatusCode.Found, _sitio.PostArchivos(ruta + "Crear/" + empresa, Sitio.Token(crear), contrato, Pdf).StatusCode);
            _sitio.Pagina(ruta + "Listar/" + empresa);
            var fila = Filas(ruta + "Listar/" + empresa).Single();
            Assert.Equal("Fee mensual 01/02/2025", fila["NombreContrato"] + " " + fila["FechaTerminacion"]);
            Assert.Equal("%PDF-1.4 contrato", _sitio.Get(ruta + "DownloadFile/" + fila["DocumentoId"]).Content.ReadAsStringAsync().Result);
        }
    }
}
