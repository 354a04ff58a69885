/*
 * Tests employee records through the Gestion pages: legal documents with a file, dated news
 * entries (novedades), memorandums whose file is uploaded first and then referenced, and a monthly
 * payroll loaded from an xlsx built in memory. Each test takes the company from
 * EmpleadosTests.Empresa and creates a fresh employee with EmpleadosTests.Crear. It then walks
 * create, list, download, edit and delete, checking both the messages and the stored data. Catalog
 * rows such as document and news types are inserted directly with Sitio.Sql under names from
 * Sitio.Unico.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Documentos, novedades y memorandos de los empleados, y la nómina cargada de Excel.</summary>
    public class EmpleadoRegistrosTests
    {
        private readonly Sitio _sitio = new Sitio();
        /// <summary>
        /// Empty form body for posts whose route already carries the Id.
        /// </summary>
        private static readonly Dictionary<string, string> Ninguno = new Dictionary<string, string>();

        /// <summary>
        /// Static, so every test of the class draws employee document numbers from the same
        /// sequence.
        /// </summary>
        private static readonly System.Random Azar = new System.Random();

        /// <summary>
        /// Document numbers fall between 10,000,000 and 999,999,998, since Next excludes its upper
        /// bound. This keeps employees of the shared company from repeating a document, which
        /// Crear's Single lookup needs.
        /// </summary>
        private string Empleado(Dictionary<string, string> e) => (string)EmpleadosTests.Crear(_sitio, e, Azar.Next(10000000, 999999999).ToString())["Id"];

        /// <summary>
        /// Decodes HTML entities so that accented server messages can be matched as plain text.
        /// </summary>
        private string Html(System.Net.Http.HttpResponseMessage r) => WebUtility.HtmlDecode(Sitio.Html(r));

        [Fact]
        public void DocumentoDelEmpleadoSeCargaDescargaEditaYElimina()
        {
            var e = EmpleadosTests.Empresa();
            var empleado = Empleado(e);
            // Inserts a document type with a unique name and keeps the first line of the result as
            // its Id.
            var tipo = Sitio.Sql("INSERT INTO TipoDocumentoLegalEmpleado (Nombre) VALUES ('" + Sitio.Unico("Contrato") + "') RETURNING Id").Split('\n')[0];
            // The bytes only begin like a PDF; the download checks compare them byte for byte.
            var pdf = Encoding.ASCII.GetBytes("%PDF-1.4 contrato");
            var campos = new Dictionary<string, string> { ["EmpleadoId"] = empleado, ["Nombre"] = "Contrato laboral", ["TipoDocumentoLegalId"] = tipo };
            var token = Sitio.Token(_sitio.Pagina("Gestion/EmpleadoDocumento/Crear/" + empleado));
            // Without a file the form is refused.
            Assert.Contains("Debes diligenciar el formulario correctamente.", Html(_sitio.PostArchivos("Gestion/EmpleadoDocumento/Crear", token, campos)));
            // The same bytes, sent under a .png name with an image type, are refused.
            Assert.Contains("El tipo de archivo no es permitido.", Html(_sitio.PostArchivos("Gestion/EmpleadoDocumento/Crear", token, campos, ("Documento", "contrato.png", "image/png", pdf))));
            Assert.Contains("Documento creado correctamente.", Html(_sitio.PostArchivos("Gestion/EmpleadoDocumento/Crear", token, campos, ("Documento", "contrato.pdf", "application/pdf", pdf))));
            // The new document is found by its name in the employee's list.
            var id = (string)_sitio.Listar("Gestion/EmpleadoDocumento/Listar/" + empleado, "Contrato laboral").Single()["Id"];
            Assert.Equal(pdf, _sitio.Get("Gestion/EmpleadoDocumento/DownloadFile/" + id).Content.ReadAsByteArrayAsync().Result);

            // The edit page is pre-filled with the stored name.
            Assert.Contains("value=\"Contrato laboral\"", _sitio.Pagina("Gestion/EmpleadoDocumento/Editar/" + id));
            // The edit reuses the create fields and adds the document Id, a new name and the
            // inactive state.
            campos["DocumentoId"] = id;
            campos["Nombre"] = "Contrato firmado";
            campos["Estado"] = "false";
            token = Sitio.Token(_sitio.Pagina("Gestion/EmpleadoDocumento/Editar/" + id));
            // The edit is posted without a file, and the check after it shows the stored file is
            // kept.
            Assert.Contains("Documento editado correctamente.", Html(_sitio.PostArchivos("Gestion/EmpleadoDocumento/Editar", token, campos)));
            // Estado false is listed as Inactivo.
            Assert.Equal("Inactivo", (string)_sitio.Listar("Gestion/EmpleadoDocumento/Listar/" + empleado, "Contrato firmado").Single()["Estado"]);
            Assert.Equal(pdf, _sitio.Get("Gestion/EmpleadoDocumento/DownloadFile/" + id).Content.ReadAsByteArrayAsync().Result);

            // Deleting a document needs no token here, unlike deleting a news entry or a payroll.
            Assert.True((bool)_sitio.Json(_sitio.Post("Gestion/EmpleadoDocumento/Eliminar/" + id, null, Ninguno))["state"]);
            // An empty search lists every document of the new employee, so an empty list means the
            // only one was deleted.
            Assert.Empty(_sitio.Listar("Gestion/EmpleadoDocumento/Listar/" + empleado, ""));
        }

        [Fact]
        public void NovedadDelEmpleadoSeCreaEditaYElimina()
        {
            var e = EmpleadosTests.Empresa();
            var empleado = Empleado(e);
            var tipo = Sitio.Sql("INSERT INTO TipoNovedadEmpleado (Nombre) VALUES ('" + Sitio.Unico("Incapacidad") + "') RETURNING Id").Split('\n')[0];
            // Dates are day/month/year, and Observaciones starts empty to trigger the validation
            // message.
            var campos = new Dictionary<string, string> { ["EmpleadoId"] = empleado, ["NovedadId"] = tipo, ["Observaciones"] = "", ["FechaInicial"] = "01/03/2024", ["FechaFinal"] = "05/03/2024" };
            Assert.StartsWith("Verificar el formulario.", (string)_sitio.Enviar("Gestion/EmpleadoNovedad/Crear/" + empleado, campos)["message"]);
            campos["Observaciones"] = "Incapacidad médica";
            Assert.True((bool)_sitio.Enviar("Gestion/EmpleadoNovedad/Crear/" + empleado, campos)["state"]);
            // The row is found by part of its note, and its end date comes back in the same format
            // it was sent in.
            var fila = _sitio.Listar("Gestion/EmpleadoNovedad/Listar/" + empleado, "médica").Single();
            Assert.Equal("05/03/2024", (string)fila["FechaFinal"]);

            // The edit route takes both the employee Id and the news Id as query values.
            var editar = "Gestion/EmpleadoNovedad/Editar?empleadoId=" + empleado + "&novedadId=" + fila["Id"];
            Assert.Contains("value=\"Incapacidad médica\"", WebUtility.HtmlDecode(_sitio.Pagina(editar)));
            // The edit adds the row Id, moves the end date to 10/03/2024 and sets the entry
            // active.
            campos["Id"] = (string)fila["Id"];
            campos["FechaFinal"] = "10/03/2024";
            campos["Estado"] = "true";
            Assert.True((bool)_sitio.Enviar(editar, campos)["state"]);
            Assert.Equal("10/03/2024", (string)_sitio.Listar("Gestion/EmpleadoNovedad/Listar/" + empleado, "médica").Single()["FechaFinal"]);
            // The delete token is taken from the employee's listing page.
            Assert.True((bool)_sitio.Json(_sitio.Post("Gestion/EmpleadoNovedad/Eliminar/" + fila["Id"], Sitio.Token(_sitio.Pagina("Gestion/EmpleadoNovedad/Listar/" + empleado)), Ninguno))["state"]);
            Assert.Empty(_sitio.Listar("Gestion/EmpleadoNovedad/Listar/" + empleado, ""));
        }

        [Fact]
        public void MemorandoSeSubeCreaDescargaYEdita()
        {
            var e = EmpleadosTests.Empresa();
            var empleado = Empleado(e);
            var pdf = Encoding.ASCII.GetBytes("%PDF-1.4 memorando");
            // The file is uploaded on its own first; the returned Name and Path are then passed as
            // Memorando fields of the form.
            var subido = _sitio.Json(_sitio.PostArchivos("Gestion/EmpleadoMemorando/UploadFile", null, Ninguno, ("file", "memo.pdf", "application/pdf", pdf)))["data"];
            var campos = new Dictionary<string, string> { ["EmpleadoId"] = empleado, ["Observaciones"] = "Mal", ["Memorando.Name"] = (string)subido["Name"],
                ["Memorando.Path"] = (string)subido["Path"], ["Memorando.Type"] = "application/pdf", ["Memorando.OriginalName"] = "memo.pdf" };
            // Memorandums are created and listed under the company route, not the employee.
            var crear = "Gestion/EmpleadoMemorando/Crear/" + e["Empresa"];
            // With the note "Mal" the form is refused; the longer note below is accepted.
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_sitio.Enviar(crear, campos)["message"]);
            // The employee Id in the note makes the search below match only this test's memorandum
            // among the company's.
            campos["Observaciones"] = "Llegadas tarde " + empleado;
            Assert.True((bool)_sitio.Enviar(crear, campos)["state"]);
            var fila = _sitio.Listar("Gestion/EmpleadoMemorando/Listar/" + e["Empresa"], "tarde " + empleado).Single();
            // Downloads go by MemorandoId, the file's Id, not by the row Id.
            Assert.Equal(pdf, _sitio.Get("Gestion/EmpleadoMemorando/DownloadFile/" + fila["MemorandoId"]).Content.ReadAsByteArrayAsync().Result);

            // The edit route carries the company in the path and the memorandum row in the id2
            // query value.
            var editar = "Gestion/EmpleadoMemorando/Editar/" + e["Empresa"] + "?id2=" + fila["Id"];
            var pagina = _sitio.Pagina(editar);
            Assert.Contains("memo.pdf", pagina);
            // The Id is read from the edit page itself. The existing file is referenced by
            // IdMemorando without a new Path, and the download after the edit still returns the
            // same bytes.
            var edicion = new Dictionary<string, string> { ["Id"] = Sitio.Valor(pagina, "Id"), ["EmpleadoId"] = empleado, ["Observaciones"] = "Ausencia " + empleado,
                ["IdMemorando"] = (string)fila["MemorandoId"], ["Estado"] = "false", ["Memorando.OriginalName"] = "memo.pdf" };
            Assert.True((bool)_sitio.Enviar(editar, edicion)["state"]);
            fila = _sitio.Listar("Gestion/EmpleadoMemorando/Listar/" + e["Empresa"], "Ausencia " + empleado).Single();
            Assert.Equal("Inactivo", (string)fila["Estado"]);
            Assert.Equal(pdf, _sitio.Get("Gestion/EmpleadoMemorando/DownloadFile/" + fila["MemorandoId"]).Content.ReadAsByteArrayAsync().Result);
        }

        /// <summary>Un .xlsx mínimo (una hoja, texto en línea) con las filas dadas.</summary>
        private static byte[] Excel(params object[][] filas)
        {
            // Strings become inline-string cells and other values numeric cells. The reference is
            // column letter 'A' + c and row f, so c = 2, f = 3 gives "C3"; only columns A to Z can
            // be produced.
            string Celda(object v, int c, int f) => v is string s
                ? $"<c r=\"{(char)('A' + c)}{f}\" t=\"inlineStr\"><is><t>{s}</t></is></c>" : $"<c r=\"{(char)('A' + c)}{f}\"><v>{v}</v></c>";
            // Rows are numbered from 1, so the first given row is row 1.
            var hoja = "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>" +
                string.Concat(filas.Select((fila, f) => $"<row r=\"{f + 1}\">" + string.Concat(fila.Select((v, c) => Celda(v, c, f + 1))) + "</row>")) + "</sheetData></worksheet>";
            const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            var partes = new Dictionary<string, string>
            {
                ["[Content_Types].xml"] = "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>" +
                    "<Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>" +
                    "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>",
                ["_rels/.rels"] = $"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{rel}/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
                ["xl/workbook.xml"] = $"<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"{rel}\"><sheets><sheet name=\"Nomina\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
                ["xl/_rels/workbook.xml.rels"] = $"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{rel}/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
                ["xl/worksheets/sheet1.xml"] = hoja
            };
            using (var memoria = new MemoryStream())
            {
                // The ZipArchive is closed before ToArray because the zip's central directory is
                // only written when the archive is disposed. Each entry's writer is disposed
                // before the next CreateEntry, as Create mode allows one open entry at a time.
                using (var zip = new ZipArchive(memoria, ZipArchiveMode.Create))
                    foreach (var p in partes)
                        using (var escritor = new StreamWriter(zip.CreateEntry(p.Key).Open()))
                            escritor.Write(p.Value);
                return memoria.ToArray();
            }
        }

        [Fact]
        public void NominaSeCargaDeExcelListaDescargaYElimina()
        {
            var e = EmpleadosTests.Empresa();
            // A header row and two data rows: the first Documento is numeric and the second text,
            // so both cell kinds are read. The amounts match the settlement and severance figures
            // of the retirement test in EmpleadosTests.
            var excel = Excel(new object[] { "Documento", "SalarioBase", "BeneficioNoPrestacional", "BonoAlimentacion", "Otros", "Liquidacion", "Indemnizacion", "DiasVacaciones" },
                new object[] { 1001, 3000000, 200000, 100000, 50000, 3840000, 8000000, 15 }, new object[] { "2002", 2500000, 0, 0, 0, 1000000, 0, 3 });
            // The year comes from the Nomina row count, for example 3 rows give 2103.
            var ano = (2100 + int.Parse(Sitio.Sql("SELECT COUNT(*) FROM Nomina"))).ToString();
            var campos = new Dictionary<string, string> { ["EmpresaId"] = e["Empresa"], ["Mes"] = "", ["Ano"] = ano };
            var archivo = ("Nomina", "nomina.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", excel);
            var token = Sitio.Token(_sitio.Pagina("Gestion/Nomina/Crear/" + e["Empresa"]));
            // An empty month fails validation even with a valid file.
            Assert.Contains("Debes diligenciar el formulario correctamente.", Html(_sitio.PostArchivos("Gestion/Nomina/Crear", token, campos, archivo)));
            campos["Mes"] = "05";
            // Two records are reported, so the header row is not counted.
            Assert.Contains("Nómina cargada correctamente (2 registros).", Html(_sitio.PostArchivos("Gestion/Nomina/Crear", token, campos, archivo)));
            // A second load for the same company, month and year is refused.
            Assert.Contains("Ya existe una nómina de la empresa para ese mes y año.", Html(_sitio.PostArchivos("Gestion/Nomina/Crear", token, campos, archivo)));

            var id = (string)_sitio.Listar("Gestion/Nomina/Listar/" + e["Empresa"], ano).Single()["Id"];
            // The row with document 1001 is stored with Liquidacion at two decimals and its
            // vacation days; both values are read back joined by '|'.
            Assert.Equal("3840000.00|15", Sitio.Sql("SELECT Liquidacion || '|' || DiasVacaciones FROM NominaDato WHERE NominaId = " + id + " AND Documento = '1001'"));
            // The download returns exactly the uploaded workbook bytes.
            Assert.Equal(excel, _sitio.Get("Gestion/Nomina/Descargar/" + id).Content.ReadAsByteArrayAsync().Result);
            Assert.Contains("Nóminas cargadas", WebUtility.HtmlDecode(_sitio.Pagina("Gestion/Nomina/Menu/" + e["Empresa"])));
            // Deleting needs the token from the company's payroll listing page.
            var eliminar = _sitio.Post("Gestion/Nomina/Eliminar/" + id, Sitio.Token(_sitio.Pagina("Gestion/Nomina/Listar/" + e["Empresa"])), Ninguno);
            Assert.True((bool)_sitio.Json(eliminar)["state"]);
            Assert.Empty(_sitio.Listar("Gestion/Nomina/Listar/" + e["Empresa"], ano));
        }
    }
}
