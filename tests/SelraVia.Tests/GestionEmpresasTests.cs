/*
 * Runs the management screens for companies and their structure: companies with logo and social
 * networks, business units and areas, positions, cost centers, budget types, traffic departments,
 * legal documents, taxes and the staff directory. Most tests create their own company through
 * CrearEmpresa, which first builds a fresh location chain with Ubicacion so every related id is
 * new. Catalog rows with no form under test are inserted by SQL through Insertar. Names come from
 * Sitio.Unico, so searches and Single lookups find only the rows each test made. Posts go through
 * Enviar or Post, and results are read back through list, option and detail actions.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static SelraVia.Tests.Campos;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Gestión: empresas y su estructura (unidades de negocio, áreas, cargos).</summary>
    public class GestionEmpresasTests
    {
        private readonly Sitio _sitio = new Sitio();

        // PNG de 2x2 píxeles.
        public static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGPgOiEHRAwQCgAZ/gPBqzAfUgAAAABJRU5ErkJggg==");

        /// <summary>
        /// Wrapping the INSERT in a CTE makes the statement return only the new Id, so callers can
        /// use the text directly.
        /// </summary>
        private static string Insertar(string sql) => Sitio.Sql("WITH n AS (" + sql + " RETURNING Id) SELECT Id FROM n");

        /// <summary>País, departamento, ciudad y caja de compensación nuevos (los crea Parametrización).</summary>
        public static Dictionary<string, string> Ubicacion()
        {
            var pais = Insertar("INSERT INTO Pais (Nombre, Moneda, SimboloMonetario) VALUES ('" + Sitio.Unico("Pais") + "', 'Peso', 'COP')");
            var departamento = Insertar("INSERT INTO Departamento (Nombre, PaisId) VALUES ('Antioquia', " + pais + ")");
            return Campos("PaisId", pais, "DepartamentoId", departamento,
                "CiudadId", Insertar("INSERT INTO Ciudad (Nombre, DepartamentoId) VALUES ('Medellín', " + departamento + ")"),
                "CajaCompensacionId", Insertar("INSERT INTO CajaCompensacion (Nombre, PaisId) VALUES ('Comfama', " + pais + ")"));
        }

        /// <summary>Crea una empresa por su formulario y devuelve su Id.</summary>
        public static string CrearEmpresa(Sitio sitio, string nombre, params KeyValuePair<string, string>[] mas)
        {
            var campos = Ubicacion();
            foreach (var (k, v) in new[] { ("NombreComercial", nombre), ("RazonSocial", nombre + " SAS"), ("Nit", nombre), ("Direccion", "Calle 1"),
                ("Telefono", "6041234"), ("Correo", "info@agencia.co"), ("FechaAniversario", "15/03/2010"), ("RepresentanteLegalId", "1"),
                ("SuplenteRepresentanteLegalId", "1"), ("Volumen", "true"), ("NotaLegalGeneral", "Nota general") })
                campos[k] = v;
            var respuesta = sitio.Enviar("Gestion/Empresa/Crear", campos, mas);
            Assert.True((bool)respuesta["state"], (string)respuesta["message"]);
            return (string)respuesta["data"];
        }

        /// <summary>
        /// Uploads the PNG bytes under the given file name and returns the parsed reply, whose data
        /// holds Name, Path and Url.
        /// </summary>
        private JToken Subir(string nombre) =>
            _sitio.Json(_sitio.PostArchivos("Gestion/Empresa/CrearUpload", null, new Dictionary<string, string>(), ("file", nombre, "image/png", Png)));

        [Fact]
        public void EmpresaConLogoDirectoresYRedesSeCreaVeEditaYListaEnSuMenu()
        {
            Assert.Contains("Gestion/Empresa/Listar", _sitio.Pagina("Gestion/Menu"));
            var logo = Subir("logo.png")["data"];
            var icono = Subir("red.png")["data"];
            var nombre = Sitio.Unico("Agencia");
            // The crop box starts at 0,0 and is 2 by 2, the full size of Png. The social network
            // icon is passed by Name and Path only.
            var id = CrearEmpresa(_sitio, nombre, Par("Directores", 1), Par("Logo.Image.Name", logo["Name"]), Par("Logo.Image.Path", logo["Path"]),
                Par("Logo.Image.Url", logo["Url"]), Par("Logo.DataCrop.x", 0), Par("Logo.DataCrop.y", 0), Par("Logo.DataCrop.width", 2), Par("Logo.DataCrop.height", 2),
                Par("RedesSociales[0].NombreRedSocial", "Instagram"), Par("RedesSociales[0].UrlRedSocial", "https://instagram.com/agencia"),
                Par("RedesSociales[0].LogoRedSocial.Name", icono["Name"]), Par("RedesSociales[0].LogoRedSocial.Path", icono["Path"]));
            Assert.Contains(nombre, _sitio.Pagina("Gestion/Empresa/Listar"));
            var menu = _sitio.Pagina("Gestion/Empresa/Menu/" + id);
            // The company menu embeds the logo inline as base64 data.
            Assert.Contains("data:image/png;base64,", menu);
            Assert.Contains("Gestion/UnidadDeNegocio/Listar/" + id, menu);
            var ver = _sitio.Pagina("Gestion/Empresa/Ver/" + id);
            // Director and legal representative 1 are shown on the view page under the name "Admin
            // SelraVia".
            Assert.Contains("Admin SelraVia", ver);
            Assert.Contains("https://instagram.com/agencia", ver);
            Assert.Contains("15/03/2010", ver);

            // The stored network row gives the Id and logo path that the edit below must keep.
            var redes = (JArray)_sitio.Json(_sitio.Post("Gestion/Empresa/ListarRedesSocialesPorEmpresa", null, Campos("empresaId", id)))["data"];
            Assert.Contains("Gestion/Empresa/RedSocial/", (string)redes.Single()["LogoRedSocialPath"]);
            // The edit form is rebuilt from a new location. It sends the existing network Id with
            // new name and URL but no logo fields, no directors, and a NotaLegalOC note.
            var campos = Ubicacion();
            foreach (var (k, v) in new[] { ("Id", id), ("NombreComercial", nombre + " E"), ("RazonSocial", "Otra SAS"), ("Nit", nombre), ("Direccion", "Calle 2"),
                ("Telefono", "6041234"), ("Correo", "info@agencia.co"), ("FechaAniversario", "16/03/2010"), ("RepresentanteLegalId", "1"),
                ("SuplenteRepresentanteLegalId", "1"), ("Estado", "true"), ("NotaLegalOC", "Nota OC"),
                ("RedesSociales[0].Id", (string)redes.Single()["Id"]), ("RedesSociales[0].NombreRedSocial", "Instagram 2"), ("RedesSociales[0].UrlRedSocial", "https://instagram.com/otra") })
                campos[k] = v;
            Assert.Contains("selected=\"selected\" value=\"1\">Admin SelraVia", _sitio.Pagina("Gestion/Empresa/Editar/" + id));
            Exito(_sitio.Enviar("Gestion/Empresa/Editar/" + id, campos));

            var red = ((JArray)_sitio.Json(_sitio.Post("Gestion/Empresa/ListarRedesSocialesPorEmpresa", null, Campos("empresaId", id)))["data"]).Single();
            Assert.Equal("Instagram 2", (string)red["NombreRedSocial"]);
            // The logo path is unchanged because the edit sent no new icon.
            Assert.Equal((string)redes.Single()["LogoRedSocialPath"], (string)red["LogoRedSocialPath"]);
            // The edit sent no Directores, so the company ends with none.
            Assert.Empty((JArray)_sitio.Json(_sitio.Post("Gestion/Empresa/ListarDirectoresPorEmpresa", null, Campos("empresaId", id)))["data"]);
            Assert.Equal("Nota OC", (string)_sitio.Json(_sitio.Post("Gestion/Empresa/ConsultarNotaLegalPorId/" + id, null, Campos()))["data"]["NotaLegalOC"]);
            Assert.Contains("Otra SAS", _sitio.Pagina("Gestion/Empresa/Ver/" + id));
        }

        [Fact]
        public void EmpresaRechazaNitRepetidoYCamposVacios()
        {
            var nombre = Sitio.Unico("Agencia");
            // Una red social sin logo no impide crear la empresa.
            CrearEmpresa(_sitio, nombre, Par("RedesSociales[0].NombreRedSocial", "Facebook"), Par("RedesSociales[0].UrlRedSocial", "https://facebook.com/agencia"));
            var campos = Ubicacion();
            // The Nit is the first company's name in upper case, so the duplicate check must
            // ignore case.
            foreach (var (k, v) in new[] { ("NombreComercial", "Otra"), ("RazonSocial", "Otra SAS"), ("Nit", nombre.ToUpper()), ("Direccion", "Calle 1"),
                ("Telefono", "6041234"), ("Correo", "info@agencia.co"), ("FechaAniversario", "15/03/2010"), ("RepresentanteLegalId", "1"), ("SuplenteRepresentanteLegalId", "1") })
                campos[k] = v;
            Assert.Equal("Ya existe una empresa con ese Nit.", (string)_sitio.Enviar("Gestion/Empresa/Crear", campos)["message"]);
            // With the Nit blank, the same form fails validation instead of the duplicate rule.
            campos["Nit"] = "";
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_sitio.Enviar("Gestion/Empresa/Crear", campos)["message"]);
        }

        [Fact]
        public void UnidadDeNegocioYSusAreas()
        {
            var empresa = CrearEmpresa(_sitio, Sitio.Unico("Agencia"));
            var ruta = "Gestion/UnidadDeNegocio/";
            Exito(_sitio.Enviar(ruta + "Crear/" + empresa, Campos("EmpresaId", empresa, "Nombre", "Digital", "Estado", "true")));
            // "DIGITAL" clashes with "Digital" in the same company, so unit names are compared
            // ignoring case.
            Assert.Equal("Ya existe una unidad de negocio con ese nombre en la empresa.",
                (string)_sitio.Enviar(ruta + "Crear/" + empresa, Campos("EmpresaId", empresa, "Nombre", "DIGITAL", "Estado", "true"))["message"]);
            // No Estado and an empty name: the generic form message is expected.
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_sitio.Enviar(ruta + "Crear/" + empresa, Campos("EmpresaId", empresa, "Nombre", ""))["message"]);
            var unidad = (string)_sitio.Listar(ruta + "Listar/" + empresa, "").Single()["Id"];
            Assert.Contains("Gestion/Area/Listar/" + unidad, _sitio.Pagina(ruta + "Menu/" + unidad));
            // Right after creation the single active unit is the only option for the company.
            Assert.Single((JArray)_sitio.Json(_sitio.Post(ruta + "ListarOpcionesPorEmpresa/" + empresa, null, Campos()))["data"]);

            Exito(_sitio.Enviar("Gestion/Area/Crear/" + unidad, Campos("UnidadNegocioId", unidad, "Nombre", "Creativa")));
            var area = _sitio.Listar("Gestion/Area/Listar/" + unidad, "").Single();
            // The area edit sends the unit Id again along with the new name and an active state;
            // the options list then returns the new name.
            Exito(_sitio.Enviar("Gestion/Area/Editar/" + area["Id"], Campos("Id", (string)area["Id"], "UnidadNegocioId", unidad, "Nombre", "Creativa Digital", "Estado", "true")));
            Assert.Equal("Creativa Digital", (string)((JArray)_sitio.Json(_sitio.Post("Gestion/Area/ListarOpciones/" + unidad, null, Campos()))).Single()["Text"]);

            // Una unidad inactiva deja de ofrecerse y de listarse entre las activas de la empresa.
            Exito(_sitio.Enviar(ruta + "Editar/" + unidad, Campos("Id", unidad, "EmpresaId", empresa, "Nombre", "Digital 2", "Estado", "false")));
            Assert.Equal("Inactivo", (string)_sitio.Listar(ruta + "Listar/" + empresa, "").Single()["Estado"]);
            Assert.Empty((JArray)_sitio.Json(_sitio.Post(ruta + "ListarOpcionesPorEmpresa/" + empresa, null, Campos()))["data"]);
            // The active-units action takes a list of companies, sent as indexed listaEmpresas
            // fields.
            Assert.Empty((JArray)_sitio.Json(_sitio.Post(ruta + "ListarActivosPorEmpresas", null, Campos("listaEmpresas[0]", empresa)))["data"]);
        }

        [Fact]
        public void CargoConSuRol()
        {
            var nombre = Sitio.Unico("Cargo");
            // Role option 1 is labelled Administrador on the form, and the list shows that label
            // in the Rol column.
            Assert.Contains(">Administrador</option>", _sitio.Pagina("Gestion/Cargo/Crear"));
            Exito(_sitio.Enviar("Gestion/Cargo/Crear", Campos("Nombre", nombre, "Descripcion", "Dirige la agencia", "RolId", "1")));
            Assert.Equal("Ya existe un cargo con ese nombre.", (string)_sitio.Enviar("Gestion/Cargo/Crear", Campos("Nombre", nombre, "Descripcion", "x", "RolId", "1"))["message"]);
            var fila = _sitio.Listar("Gestion/Cargo/Listar", nombre).Single();
            Assert.Equal("Administrador", (string)fila["Rol"]);
            // Editing with Estado false deactivates the position; the list shows the new
            // description and Inactivo.
            Exito(_sitio.Enviar("Gestion/Cargo/Editar/" + fila["Id"], Campos("Id", (string)fila["Id"], "Nombre", nombre, "Descripcion", "Otra", "RolId", "1", "Estado", "false")));
            fila = _sitio.Listar("Gestion/Cargo/Listar", nombre).Single();
            Assert.Equal("Otra", (string)fila["Descripcion"]);
            Assert.Equal("Inactivo", (string)fila["Estado"]);
        }
        /// <summary>
        /// Posts list paging fields (first 50 rows, optional search) without a token and returns
        /// the data array.
        /// </summary>
        private JArray Datos(string ruta, string buscar = "") => (JArray)_sitio.Json(_sitio.Post(ruta, null, Campos("start", "0", "length", "50", "search.value", buscar)))["data"];

        [Fact]
        public void CentrosDeCostoYPresupuestosDeLaEmpresa()
        {
            // This company is inserted directly with only a name, since the test only needs an Id
            // to hang cost centers on.
            var empresa = Insertar("INSERT INTO Empresa (NombreComercial) VALUES ('" + Sitio.Unico("Empresa") + "')");
            var ruta = "Gestion/EmpresaCentroCosto/";
            Exito(_sitio.Enviar(ruta + "Crear/" + empresa, Campos("EmpresaId", empresa, "Nombre", "Cuentas", "Estado", "true")));
            // "CUENTAS" clashes with "Cuentas" in the same company, so the check ignores case.
            Assert.Equal("Ya existe un centro de costo con ese nombre en la empresa.", (string)_sitio.Enviar(ruta + "Crear/" + empresa, Campos("EmpresaId", empresa, "Nombre", "CUENTAS", "Estado", "true"))["message"]);
            var centro = (string)_sitio.Listar(ruta + "Listar/" + empresa, "").Single()["Id"];
            Assert.Contains(Datos(ruta + "ListarOpciones"), o => (string)o["Value"] == centro);
            Exito(_sitio.Enviar(ruta + "Editar/" + centro, Campos("Id", centro, "EmpresaId", empresa, "Nombre", "Cuentas 2", "Estado", "false")));
            Assert.Equal("Inactivo", (string)_sitio.Listar(ruta + "Listar/" + empresa, "").Single()["Estado"]);
            // Once inactive, the center is no longer offered for the company.
            Assert.Empty(Datos(ruta + "ListarOpcionesPorEmpresa/" + empresa));

            // Runs the same create, duplicate, list, options and delete checks for budget types
            // and budget classifications. Each tuple gives the controller, the form field, the
            // list column, the option label and the duplicate message.
            foreach (var (controlador, campo, columna, opcion, repetido) in new[] {
                ("EmpresaPresupuestoTipo", "PresupuestoTipoId", "Tipo", "Cargo agencia", "La empresa ya tiene ese tipo de presupuesto."),
                ("EmpresaPresupuestoClasificacion", "PresupuestoClasificacionId", "Clasificacion", "Interno", "La empresa ya tiene esa clasificación de presupuesto.") })
            {
                ruta = "Gestion/" + controlador + "/";
                Assert.Contains("Gestion/" + controlador + "/Listar/" + empresa, _sitio.Pagina("Gestion/Empresa/Menu/" + empresa));
                // The numeric value of the option is scraped from the Crear page by its visible
                // label, so the test does not depend on catalog ids.
                var valor = System.Text.RegularExpressions.Regex.Match(_sitio.Pagina(ruta + "Crear/" + empresa), "value=\"(\\d+)\">" + opcion + "<").Groups[1].Value;
                Exito(_sitio.Enviar(ruta + "Crear/" + empresa, Campos("EmpresaId", empresa, campo, valor)));
                Assert.Equal(repetido, (string)_sitio.Enviar(ruta + "Crear/" + empresa, Campos("EmpresaId", empresa, campo, valor))["message"]);
                // The list route is given the company both in the path and as the empresaId query
                // value.
                var fila = _sitio.Listar(ruta + "Listar/" + empresa + "?empresaId=" + empresa, "").Single();
                Assert.Equal(opcion, (string)fila[columna]);
                Assert.Equal(valor, (string)Datos(ruta + "ListarOpcionesPorEmpresa/" + empresa).Single()["Value"]);
                // Delete is posted with a token read from the list page. Afterwards the company
                // has no option of that kind.
                Exito((JObject)_sitio.Json(_sitio.Post(ruta + "Eliminar/" + fila["Id"], Sitio.Token(_sitio.Pagina(ruta + "Listar/" + empresa)), Campos())));
                Assert.Empty(Datos(ruta + "ListarOpcionesPorEmpresa/" + empresa));
            }
        }

        [Fact]
        public void DepartamentoDeTraficoYSusTipos()
        {
            var nombre = Sitio.Unico("Depto");
            Exito(_sitio.Enviar("Gestion/DepartamentoTrafico/Crear", Campos("Nombre", nombre)));
            // The upper-cased name is refused as a duplicate, and an empty name is refused with
            // the required-fields message.
            Assert.Equal("Ya existe un departamento de tráfico con ese nombre.", (string)_sitio.Enviar("Gestion/DepartamentoTrafico/Crear", Campos("Nombre", nombre.ToUpper()))["message"]);
            Assert.Equal("Debe diligenciar los campos obligatorios.", (string)_sitio.Enviar("Gestion/DepartamentoTrafico/Crear", Campos("Nombre", ""))["message"]);
            var depto = (string)_sitio.Listar("Gestion/DepartamentoTrafico/Listar", nombre).Single()["Id"];
            Exito(_sitio.Enviar("Gestion/DepartamentoTrafico/Editar/" + depto, Campos("Id", depto, "Nombre", nombre + " E", "Estado", "true")));
            Assert.Contains(Datos("Gestion/DepartamentoTrafico/ListarActivos", nombre), d => (string)d["Nombre"] == nombre + " E");
            // Linking user 1 to the department puts it in that user's active list and takes it out
            // of the list filtered to departments the user lacks.
            Sitio.Sql("INSERT INTO UsuarioDepartamento (UsuarioId, DepartamentoTraficoId) VALUES (1, " + depto + ")");
            Assert.Contains(Datos("Gestion/DepartamentoTrafico/ListarActivosPorUsuarioId/1", nombre), d => (string)d["Id"] == depto);
            Assert.DoesNotContain(Datos("Gestion/DepartamentoTrafico/ListarActivosFiltradoPorUsuarioNoDepartamento/1", nombre), d => (string)d["Id"] == depto);

            // Both type controllers share the same form shape: a name plus a traffic department.
            // They are checked with the same steps.
            foreach (var controlador in new[] { "TipoTareaTrafico", "TiposSolicitudesAdministrativas" })
            {
                var ruta = "Gestion/" + controlador + "/";
                Assert.Contains("value=\"" + depto + "\"", _sitio.Pagina(ruta + "Crear"));
                Exito(_sitio.Enviar(ruta + "Crear", Campos("Nombre", nombre + " tipo", "DepartamentoTraficoId", depto)));
                // A second create with the name "abc" is expected to be refused with the form
                // message.
                Assert.Equal("Debe diligenciar el formulario correctamente.", (string)_sitio.Enviar(ruta + "Crear", Campos("Nombre", "abc", "DepartamentoTraficoId", depto))["message"]);
                var fila = _sitio.Listar(ruta + "Listar", nombre + " tipo").Single();
                Assert.Equal(nombre + " E", (string)fila["DepartamentoTrafico"]);
                // Each created type is deactivated, so after the loop the department has no active
                // task type.
                Exito(_sitio.Enviar(ruta + "Editar/" + fila["Id"], Campos("Id", (string)fila["Id"], "Nombre", nombre + " tipo", "DepartamentoTraficoId", depto, "Estado", "false")));
                Assert.Equal("Inactivo", (string)_sitio.Listar(ruta + "Listar", nombre + " tipo").Single()["Estado"]);
            }
            Exito(_sitio.Enviar("Gestion/TipoTareaTrafico/Crear", Campos("Nombre", nombre + " activa", "DepartamentoTraficoId", depto)));
            // The only active task type for the department is the one just created, so Single
            // finds it.
            Assert.Equal(nombre + " activa", (string)Datos("Gestion/TipoTareaTrafico/ListarOpcionesPorDepartamento?departamentoTraficoId=" + depto).Single()["Text"]);

            // The activity type is inserted by SQL with the unique name, so the hour-based list
            // can be searched by that name.
            var actividad = Insertar("INSERT INTO TipoActividad (Nombre, CategoriaId) VALUES ('" + nombre + "', 3)");
            var hh = "Gestion/TiposActividadHoraHombre/";
            Assert.Contains("value=\"" + actividad + "\"", _sitio.Pagina(hh + "Crear"));
            Exito(_sitio.Enviar(hh + "Crear", Campos("DepartamentoTraficoId", depto, "TipoActividad", actividad)));
            // The same department and activity pair is refused a second time.
            Assert.Equal("El departamento de tráfico ya tiene ese tipo de actividad.", (string)_sitio.Enviar(hh + "Crear", Campos("DepartamentoTraficoId", depto, "TipoActividad", actividad))["message"]);
            var registro = _sitio.Listar(hh + "Listar", nombre).Single();
            Assert.Equal(nombre, (string)registro["TipoActividad"]);
            Exito(_sitio.Enviar(hh + "Editar/" + registro["Id"], Campos("Id", (string)registro["Id"], "DepartamentoTraficoId", depto, "TipoActividad", actividad, "Estado", "false")));
            Assert.Equal("Inactivo", (string)_sitio.Listar(hh + "Listar", nombre).Single()["Estado"]);
        }
        [Fact]
        public void DocumentoLegalSeSubeEditaDescargaYEnviaPorCorreo()
        {
            var empresa = CrearEmpresa(_sitio, Sitio.Unico("Agencia"));
            var tipo = Insertar("INSERT INTO TipoDocumentoLegalEmpresa (Nombre) VALUES ('" + Sitio.Unico("Cámara de comercio") + "')");
            var ruta = "Gestion/EmpresaDocumentoLegal/";
            Assert.Contains("value=\"" + tipo + "\"", _sitio.Pagina(ruta + "Crear/" + empresa));
            var pdf = System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 documento legal");
            // The multipart form needs the token from the Crear page, the fields and the file.
            // Correos holds the notification address that the list later shows as NotificarEmail.
            var campos = Campos("EmpresaId", empresa, "DocLegalEmpresaId", tipo, "Nombre", "Certificado", "FechaVencimiento", "31/12/2030", "Correos", "legal@agencia.co");
            var html = Sitio.Html(_sitio.PostArchivos(ruta + "Crear/" + empresa, Sitio.Token(_sitio.Pagina(ruta + "Crear/" + empresa)), campos, ("Documento", "certificado.pdf", "application/pdf", pdf)));
            Assert.Contains("Documento legal creado correctamente.", html);
            // Without Correos the second upload is refused. The expected text ends before the
            // accented letter, so the match holds however the page encodes it.
            campos.Remove("Correos");
            html = Sitio.Html(_sitio.PostArchivos(ruta + "Crear/" + empresa, Sitio.Token(_sitio.Pagina(ruta + "Crear/" + empresa)), campos, ("Documento", "otro.pdf", "application/pdf", pdf)));
            Assert.Contains("Debe agregar al menos un correo de notificaci", html);

            var documento = _sitio.Listar(ruta + "Listar/" + empresa, "").Single();
            Assert.Equal("31/12/2030", (string)documento["FechaVencimiento"]);
            Assert.Equal("legal@agencia.co", (string)documento["NotificarEmail"]);
            var id = (string)documento["Id"];
            var editar = Campos("Id", id, "EmpresaId", empresa, "DocLegalEmpresaId", tipo, "Nombre", "Certificado 2030", "FechaVencimiento", "30/06/2030", "Correos", "otro@agencia.co", "Estado", "true");
            // The edit posts no file, yet the download below still returns the original bytes with
            // a PDF content type.
            Assert.Contains("Documento legal editado correctamente.", Sitio.Html(_sitio.PostArchivos(ruta + "Editar/" + id, Sitio.Token(_sitio.Pagina(ruta + "Editar/" + id)), editar)));
            Assert.Equal("30/06/2030", (string)_sitio.Listar(ruta + "Listar/" + empresa, "").Single()["FechaVencimiento"]);
            var descarga = _sitio.Get(ruta + "DownloadFile/" + id);
            Assert.Equal("application/pdf", descarga.Content.Headers.ContentType.MediaType);
            Assert.Equal(pdf, descarga.Content.ReadAsByteArrayAsync().Result);

            // A unique subject lets the test pick its own message from the mail folder.
            var asunto = Sitio.Unico("Documentos");
            Assert.Contains("value=\"" + id + "\"", _sitio.Pagina(ruta + "EnviarDocumentos/" + empresa));
            Exito(_sitio.Enviar(ruta + "EnviarDocumentos/" + empresa, Campos("EmpresaId", empresa, "DocumentosLegales", id, "Correos", "banco@cliente.co", "Asunto", asunto, "Mensaje", "Adjuntamos los documentos.")));
            // Sending writes .eml files under src/App_Data/Mail in Sitio.Raiz. Single fails if no
            // message, or more than one, carries this subject.
            var correo = System.IO.Directory.GetFiles(System.IO.Path.Combine(Sitio.Raiz, "src", "App_Data", "Mail"), "*.eml")
                .Select(System.IO.File.ReadAllText).Single(t => t.Contains("Subject: " + asunto));
            Assert.Contains("To: banco@cliente.co", correo);
            Assert.Contains("filename=certificado.pdf", correo);
            // An empty subject is refused with the form message.
            Assert.Equal("Debe diligenciar el formulario correctamente.", (string)_sitio.Enviar(ruta + "EnviarDocumentos/" + empresa, Campos("EmpresaId", empresa, "DocumentosLegales", id, "Correos", "a@b.co", "Asunto", "", "Mensaje", "x"))["message"]);
        }
        [Fact]
        public void ImpuestosDeLaEmpresaConSusCorreosUnoActivoPorImpuesto()
        {
            var empresa = CrearEmpresa(_sitio, Sitio.Unico("Agencia"));
            // The tax is created in the company's own country, which is what makes it an option on
            // the Crear form.
            var pais = Sitio.Sql("SELECT PaisId FROM Empresa WHERE Id = " + empresa);
            var impuesto = Insertar("INSERT INTO Impuesto (Nombre, PaisId, TipoImpuestoId, Porcentaje) VALUES ('IVA', " + pais + ", 1, 19)");
            var ruta = "Gestion/EmpresaImpuesto/";
            Assert.Contains("value=\"" + impuesto + "\">IVA<", _sitio.Pagina(ruta + "Crear/" + empresa));
            // The create form sends two indexed email fields, so the tax starts with two
            // addresses.
            var crear = Campos("EmpresaId", empresa, "ImpuestoId", impuesto, "PeriocidadId", "1", "Valor", "19", "FechaVencimiento", "15/01/2031",
                "CorreosElectronicos[0].Value", "contador@agencia.co", "CorreosElectronicos[1].Value", "gerente@agencia.co");
            Exito(_sitio.Enviar(ruta + "Crear/" + empresa, crear));
            // Posting the same create again is refused while the first tax is active.
            Assert.Equal("La empresa ya tiene ese impuesto activo.", (string)_sitio.Enviar(ruta + "Crear/" + empresa, crear)["message"]);
            var fila = _sitio.Listar(ruta + "Listar/" + empresa, "").Single();
            // Periodicity 1 is listed as Mensual; after the edit, periodicity 6 is listed as
            // Anual.
            Assert.Equal("Mensual", (string)fila["Periocidad"]);
            var id = (string)fila["Id"];
            Assert.Equal(2, Datos(ruta + "ListarCorreos/" + id).Count);
            Assert.Equal(19d, (double)((JArray)_sitio.Json(_sitio.Post(ruta + "ConsultarImpuestoPorEmpresa/" + empresa, null, Campos()))["data"]).Single()["Valor"]);

            // The edit deactivates the tax, changes value and periodicity, and sends one email,
            // which replaces the previous two.
            Exito(_sitio.Enviar(ruta + "Editar/" + id, Campos("Id", id, "EmpresaId", empresa, "ImpuestoId", impuesto, "PeriocidadId", "6", "Valor", "16",
                "FechaVencimiento", "15/01/2032", "Estado", "false", "CorreosElectronicos[0].Value", "contador@agencia.co")));
            fila = _sitio.Listar(ruta + "Listar/" + empresa, "").Single();
            Assert.Equal("Anual Inactivo 16", fila["Periocidad"] + " " + fila["Estado"] + " " + fila["Valor"]);
            Assert.Single(Datos(ruta + "ListarCorreos/" + id));
            // An inactive tax is not offered as an option for the company.
            Assert.Empty(Datos(ruta + "ListarOpcionesPorEmpresa/" + empresa));
            // Con otro activo del mismo impuesto, el inactivo no se puede reactivar; quitado el otro, sí.
            Exito(_sitio.Enviar(ruta + "Crear/" + empresa, crear));
            var reactivar = Campos("Id", id, "EmpresaId", empresa, "ImpuestoId", impuesto, "PeriocidadId", "6", "Valor", "16", "FechaVencimiento", "15/01/2032", "Estado", "true",
                "CorreosElectronicos[0].Value", "contador@agencia.co");
            Assert.Equal("La empresa ya tiene ese impuesto activo.", (string)_sitio.Enviar(ruta + "Editar/" + id, reactivar)["message"]);
            // Picks the row that is not the one being reactivated, and deletes it so the
            // reactivation can pass.
            var otro = (string)_sitio.Listar(ruta + "Listar/" + empresa, "").Single(f => (string)f["Id"] != id)["Id"];
            _sitio.Json(_sitio.Post(ruta + "Eliminar/" + otro, null, Campos()));
            Exito(_sitio.Enviar(ruta + "Editar/" + id, reactivar));
            // After reactivation the single option for the company is the IVA tax.
            Assert.Equal("IVA", (string)Datos(ruta + "ListarOpcionesPorEmpresa/" + empresa).Single()["Text"]);
        }
        [Fact]
        public void EmpresasActivasMarcanLasAsignadasAlUsuario()
        {
            var nombre = Sitio.Unico("Agencia");
            var empresa = CrearEmpresa(_sitio, nombre);
            // A function rather than a value, so each call repeats the query and sees the current
            // assignment. It searches active companies by the unique name for user 1.
            Func<JToken> fila = () => ((JArray)_sitio.Json(_sitio.Post("Gestion/Empresa/ListarActivos", null, Campos("start", "0", "length", "10", "search.value", nombre, "usuarioId", "1")))["data"]).Single();
            Assert.False((bool)fila()["Asignado"]);
            // Adding the user-company row flips Asignado from false to true.
            Sitio.Sql("INSERT INTO UsuarioEmpresa (UsuarioId, EmpresaId) VALUES (1, " + empresa + ")");
            Assert.True((bool)fila()["Asignado"]);
        }
        [Fact]
        public void DirectorioDelPersonalConSusFiltros()
        {
            var nombre = Sitio.Unico("Agencia");
            var empresa = CrearEmpresa(_sitio, nombre);
            Exito(_sitio.Enviar("Gestion/UnidadDeNegocio/Crear/" + empresa, Campos("EmpresaId", empresa, "Nombre", "Digital", "Estado", "true")));
            var unidad = (string)_sitio.Listar("Gestion/UnidadDeNegocio/Listar/" + empresa, "").Single()["Id"];
            Exito(_sitio.Enviar("Gestion/Area/Crear/" + unidad, Campos("UnidadNegocioId", unidad, "Nombre", "Creativa")));
            var area = (string)_sitio.Listar("Gestion/Area/Listar/" + unidad, "").Single()["Id"];
            // The unit, area and position are created through their forms; the person, contract
            // type and employee are inserted by SQL.
            var cargo = Sitio.Unico("Disenador");
            Exito(_sitio.Enviar("Gestion/Cargo/Crear", Campos("Nombre", cargo, "Descripcion", "Diseña", "RolId", "1")));
            var cargoId = (string)_sitio.Listar("Gestion/Cargo/Listar", cargo).Single()["Id"];
            // The unique company name is also used as the person's surname, so searching the
            // directory by it finds this employee.
            var persona = Insertar("INSERT INTO Persona (PrimerNombre, PrimerApellido, Celulares) VALUES ('Laura', '" + nombre + "', '3001112233')");
            // The contract type is created in the company's country, read from the company row.
            var contrato = Insertar("INSERT INTO TipoContrato (Nombre, PaisId) SELECT 'Indefinido', PaisId FROM Empresa WHERE Id = " + empresa);
            Sitio.Sql("INSERT INTO Empleado (EmpresaId, PersonaId, UnidadNegocioId, AreaId, CargoId, CorreoInstitucional, Extension, FechaIngreso, FechaPeriodoPrueba, TipoContratoId, ValorSalario) " +
                "VALUES (" + empresa + ", " + persona + ", " + unidad + ", " + area + ", " + cargoId + ", 'laura@agencia.co', '101', '2024-01-15', '2024-03-15', " + contrato + ", 3000000)");

            var pagina = _sitio.Pagina("Gestion/EmpresaDirectorio/Listar");
            Assert.Contains(">" + nombre + "</option>", pagina);
            Assert.Contains(">" + cargo + "</option>", pagina);
            Assert.Equal("Digital", (string)((JArray)_sitio.Json(_sitio.Post("Gestion/EmpresaDirectorio/ListarOpcionesUnidadesNegocio/" + empresa, null, Campos()))["data"]).Single()["Text"]);
            Assert.Equal("Creativa", (string)((JArray)_sitio.Json(_sitio.Post("Gestion/EmpresaDirectorio/ListarOpcionesAreas/" + unidad, null, Campos()))["data"]).Single()["Text"]);
            var fila = _sitio.Listar("Gestion/EmpresaDirectorio/Listar", nombre).Single();
            // Joined columns give name, company, position, unit, area, email, mobile, extension
            // and state. For example: "Laura" + surname, then the company name, the position,
            // Digital, Creativa, the email, 3001112233, 101 and Activo.
            Assert.Equal("Laura " + nombre + " " + nombre + " " + cargo + " Digital Creativa laura@agencia.co 3001112233 101 Activo",
                string.Join(" ", new[] { "Nombre", "Empresa", "Cargo", "UnidadNegocio", "Area", "CorreoEmpresarial", "Celular", "Extension", "Estado" }.Select(k => (string)fila[k])));
        }
    }
}
