/*
 * Drives the provider module through Sitio. The static Empresa inserts a country, department, city
 * and company straight into the database and returns their ids as one comma-separated string.
 * DatosProveedor turns those ids into a provider form, and Proveedor posts that form with the
 * company attached and reads the new row back by its NIT. Each test starts from a fresh Empresa
 * and Proveedor, then checks creation, duplicate and validation messages, edits and state changes
 * through the list endpoints. Campos and Exito come from ClientesTests through the static using.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Gestión: proveedores, sus empresas, servicios, contactos y tarifas.</summary>
    public class ProveedoresTests
    {
        /// <summary>
        /// xUnit creates a new instance per test, so no Sitio is shared between tests.
        /// </summary>
        private readonly Sitio _sitio = new Sitio();

        /// <summary>
        /// Reads the message field of a JSON answer, so the exact rejection text can be compared.
        /// </summary>
        private static string Mensaje(JToken respuesta) => (string)respuesta["message"];

        /// <summary>
        /// Posts paging fields asking for the first 50 rows and returns the data array of the
        /// answer. A route with more than 50 rows would be cut at 50.
        /// </summary>
        private JArray Filas(string ruta) =>
            (JArray)_sitio.Json(_sitio.Post(ruta, null, Campos("start", "0", "length", "50")))["data"];

        /// <summary>Empresa, país, departamento y ciudad que ninguna página de este módulo crea.</summary>
        public static string Empresa() =>
            Sitio.Sql("WITH p AS (INSERT INTO Pais (Nombre, Moneda, SimboloMonetario) VALUES ('" + Sitio.Unico("Pais") + "', 'Peso', 'COP') RETURNING Id), " +
                "d AS (INSERT INTO Departamento (Nombre, PaisId) SELECT 'Antioquia', Id FROM p RETURNING Id, PaisId), " +
                "c AS (INSERT INTO Ciudad (Nombre, DepartamentoId) SELECT 'Medellín', Id FROM d RETURNING Id, DepartamentoId), " +
                "e AS (INSERT INTO Empresa (NombreComercial, PaisId) SELECT '" + Sitio.Unico("Empresa") + "', Id FROM p RETURNING Id) " +
                "SELECT e.Id || ',' || d.PaisId || ',' || d.Id || ',' || c.Id FROM e, d, c");

        /// <summary>
        /// Takes the location array in the order Empresa returns it (company, country, department,
        /// city). Index 0 is not used here, and indexes 1 to 3 fill ParPaisId, ParDepartamentoId
        /// and ParCiudadId. For "12,3,4,5" that gives 3, 4 and 5.
        /// </summary>
        private static Dictionary<string, string> DatosProveedor(string nombre, string nit, string[] ubicacion) => Campos("NombreComercial", nombre,
            "NombreLegal", nombre + " SAS", "Nit", nit, "ParPaisId", ubicacion[1], "ParDepartamentoId", ubicacion[2], "ParCiudadId", ubicacion[3],
            "Direccion", "Calle 1", "Telefono", "6041234", "Correo", "ventas@proveedor.co", "FechaConstitucion", "01/02/2010", "CorreoGerente", "gerente@proveedor.co");

        /// <summary>Crea un proveedor asociado a la empresa (día de pago 15) y devuelve su fila de la lista.</summary>
        public static JToken Proveedor(Sitio sitio, string[] ubicacion, string nombre = null)
        {
            // A null name takes a fresh value from Sitio.Unico.
            nombre = nombre ?? Sitio.Unico("Proveedor");
            // Builds a NIT such as 45678123-7: eight digits from 10000000 to 99999998, a dash, and
            // one digit from 0 to 9.
            var nit = new Random().Next(10000000, 99999999) + "-" + new Random().Next(10);
            var datos = DatosProveedor(nombre, nit, ubicacion);
            // The company link goes in the first element of the Empresas collection, with payment
            // day 15, which the Ver pages later show in a table cell.
            datos["Empresas[0].EmpresaId"] = ubicacion[0];
            datos["Empresas[0].DiaPago"] = "15";
            Exito(sitio.Enviar("Gestion/Proveedor/Crear", datos));
            // Searches the list by NIT. Single throws unless exactly one row matches.
            return sitio.Listar("Gestion/Proveedor/Listar", nit).Single();
        }

        [Fact]
        public void ProveedorSeCreaConSuEmpresaSeEditaYCambiaDeEstado()
        {
            // Split gives the company, country, department and city ids in that order.
            var ubicacion = Empresa().Split(',');
            // The create page must offer the new country, and the Asociar page the new company.
            Assert.Contains("value=\"" + ubicacion[1] + "\"", _sitio.Pagina("Gestion/Proveedor/Crear"));
            Assert.Contains("value=\"" + ubicacion[0] + "\"", _sitio.Pagina("Gestion/Proveedor/Asociar"));
            var nombre = Sitio.Unico("Proveedor");
            var fila = Proveedor(_sitio, ubicacion, nombre);
            var (id, nit) = ((string)fila["Id"], (string)fila["Nit"]);
            // The same NIT under another name is refused, so the duplicate check goes by document,
            // not name.
            Assert.Equal("Ya existe un proveedor con ese documento.", Mensaje(_sitio.Enviar("Gestion/Proveedor/Crear", DatosProveedor(nombre + "x", nit, ubicacion))));
            var vacio = DatosProveedor("", "123-4", ubicacion);
            // An empty commercial name fails validation with this message.
            Assert.Equal("Debes diligenciar el formulario correctamente.", Mensaje(_sitio.Enviar("Gestion/Proveedor/Crear", vacio)));

            var ver = _sitio.Pagina("Gestion/Proveedor/Ver/" + id);
            Assert.Contains("<td>15</td>", ver);
            // Ver HTML-encodes the accented city name, so the check looks for the character
            // entity.
            Assert.Contains("Medell&#237;n", ver);
            var editar = DatosProveedor(nombre + " E", nit, ubicacion);
            editar["Id"] = id;
            // Editar must preselect the stored city.
            Assert.Contains("selected=\"selected\" value=\"" + ubicacion[3] + "\"", _sitio.Pagina("Gestion/Proveedor/Editar/" + id));
            Exito(_sitio.Enviar("Gestion/Proveedor/Editar/" + id, editar));
            Assert.Equal(nombre + " E", (string)_sitio.Listar("Gestion/Proveedor/Listar", nit).Single()["NombreComercial"]);

            // The answer of the state change isn't checked; the list row below shows its effect.
            _sitio.Json(_sitio.Post("Gestion/Proveedor/CambiarEstado", null, Campos("Id", id, "Estado", "false")));
            Assert.False((bool)_sitio.Listar("Gestion/Proveedor/Listar", nit).Single()["Estado"]);
        }

        [Fact]
        public void ProveedorSeAsociaAEmpresasYServicios()
        {
            var ubicacion = Empresa().Split(',');
            var proveedor = Proveedor(_sitio, ubicacion);
            var id = (string)proveedor["Id"];
            // A second Empresa gives a company the provider isn't linked to yet, which the
            // CrearAsociacion page must offer.
            var otra = Empresa().Split(',')[0];
            Assert.Contains("value=\"" + otra + "\"", _sitio.Pagina("Gestion/Proveedor/CrearAsociacion/" + id));
            var asociar = Campos("Id", id, "EmpresaId", otra, "DiaPago", "20");
            Exito((JObject)_sitio.Json(_sitio.Post("Gestion/Proveedor/CrearAsociacionEmpresaProveedor", null, asociar)));
            // Posting the same company and provider again is refused.
            Assert.Equal("El proveedor ya está asociado a esa empresa.", Mensaje(_sitio.Json(_sitio.Post("Gestion/Proveedor/CrearAsociacionEmpresaProveedor", null, asociar))));
            var asociacion = Filas("Gestion/Proveedor/ListarAsociacionEmpresasProveedor/" + id).Single(f => (string)f["EmpresaId"] == otra);
            _sitio.Pagina("Gestion/Proveedor/EditarAsociacionEmpresasProveedor/" + asociacion["Id"]);
            // The association is edited by its own Id. Dias 5 replaces payment day 20, and after
            // the deactivation the row must read day 5 and "Inactivo".
            Exito((JObject)_sitio.Json(_sitio.Post("Gestion/Proveedor/EditarAsociacionEmpresaProveedor", null, Campos("AsociacionId", (string)asociacion["Id"], "Dias", "5"))));
            Exito((JObject)_sitio.Json(_sitio.Post("Gestion/Proveedor/CambiarEstadoAsociacion", null, Campos("Id", (string)asociacion["Id"], "Estado", "false"))));
            asociacion = Filas("Gestion/Proveedor/ListarAsociacionEmpresasProveedor/" + id).Single(f => (string)f["EmpresaId"] == otra);
            Assert.Equal((5, "Inactivo"), ((int)asociacion["DiaPago"], (string)asociacion["DescripcionEstado"]));

            var servicio = Sitio.Unico("Servicio");
            // The service is inserted by SQL, and the returned text is its Id.
            var servicioId = Sitio.Sql("WITH s AS (INSERT INTO ProveedorServicio (Nombre) VALUES ('" + servicio + "') RETURNING Id) SELECT Id FROM s");
            Assert.Contains(servicio, _sitio.Pagina("Gestion/Proveedor/Servicios/" + id + "?nombre=Prov"));
            var crear = "Gestion/Proveedor/CrearAsociacionServicio?servicioId=" + servicioId + "&proveedorId=" + id;
            // The service link is made by GET with both ids in the query. A second identical
            // request is refused.
            Exito((JObject)_sitio.Json(_sitio.Get(crear)));
            Assert.Equal("El servicio ya está asociado al proveedor.", Mensaje(_sitio.Json(_sitio.Get(crear))));
            // Once assigned, the service name shows in the TipoProveedor column of the provider
            // list.
            Assert.Equal(servicio, (string)_sitio.Listar("Gestion/Proveedor/Listar", (string)proveedor["Nit"]).Single()["TipoProveedor"]);
            var asignado = Filas("Gestion/Proveedor/ListarServicios/" + id).Single();
            // Deleting posts an empty form to the assigned row's Id, after which the provider has
            // no services listed.
            Exito((JObject)_sitio.Json(_sitio.Post("Gestion/Proveedor/EliminarAsociacionServicio/" + asignado["Id"], null, Campos())));
            Assert.Empty(Filas("Gestion/Proveedor/ListarServicios/" + id));
        }

        [Fact]
        public void GruposEItemsTarifariosDelProveedor()
        {
            var id = (string)Proveedor(_sitio, Empresa().Split(','))["Id"];
            var grupo = Sitio.Unico("Grupo");
            Exito(_sitio.Enviar("Gestion/ProveedorGrupoTarifario/Crear", Campos("Nombre", grupo, "Estado", "true")));
            // The upper-cased name is refused as a duplicate, so the name check ignores case.
            Assert.Equal("Ya existe un grupo tarifario con ese nombre.", Mensaje(_sitio.Enviar("Gestion/ProveedorGrupoTarifario/Crear", Campos("Nombre", grupo.ToUpper(), "Estado", "true"))));
            // A form with only the name "abc" and no Estado fails validation.
            Assert.Equal("Debe diligenciar el formulario correctamente.", Mensaje(_sitio.Enviar("Gestion/ProveedorGrupoTarifario/Crear", Campos("Nombre", "abc"))));
            var grupoId = (string)_sitio.Listar("Gestion/ProveedorGrupoTarifario/Listar", grupo).Single()["Id"];
            Exito(_sitio.Enviar("Gestion/ProveedorGrupoTarifario/Editar/" + grupoId, Campos("Id", grupoId, "Nombre", grupo + " E", "Estado", "true")));
            // Estado comes back as the text "Activo" in this list, not as a boolean.
            Assert.Equal("Activo", (string)_sitio.Listar("Gestion/ProveedorGrupoTarifario/Listar", grupo + " E").Single()["Estado"]);

            _sitio.Pagina("Gestion/ProveedorItemTarifario/ListarProveedores");
            _sitio.Pagina("Gestion/ProveedorItemTarifario/Listar/" + id);
            // The item create page must offer the renamed group.
            Assert.Contains(grupo + " E", _sitio.Pagina("Gestion/ProveedorItemTarifario/Crear?idProveedor=" + id));
            var item = Campos("ProveedorId", id, "Nombre", "Camión 5t", "GrupoTarifarioId", grupoId, "ValorUnitario", "150000", "Estado", "true");
            Exito(_sitio.Enviar("Gestion/ProveedorItemTarifario/Crear?idProveedor=" + id, item));
            Assert.Equal("El proveedor ya tiene un ítem tarifario con ese nombre.", Mensaje(_sitio.Enviar("Gestion/ProveedorItemTarifario/Crear?idProveedor=" + id, item)));
            // Changing the name keeps the duplicate-name check from answering first, so the
            // refusal comes from the comma decimal "15,5".
            item["ValorUnitario"] = "15,5";
            item["Nombre"] = "Camión 7t";
            Assert.Equal("Debe diligenciar el formulario correctamente.", Mensaje(_sitio.Enviar("Gestion/ProveedorItemTarifario/Crear?idProveedor=" + id, item)));
            // An empty search must return exactly one item, which shows the refused posts stored
            // nothing.
            var itemId = (string)_sitio.Listar("Gestion/ProveedorItemTarifario/Listar/" + id, "").Single()["Id"];
            Exito(_sitio.Enviar("Gestion/ProveedorItemTarifario/Editar/" + itemId, Campos("Id", itemId, "ProveedorId", id, "Nombre", "Camión 5t",
                "GrupoTarifarioId", grupoId, "ValorUnitario", "170000", "Estado", "true")));
            // This post carries the token read from the provider's item list page, where most JSON
            // posts in this file pass null.
            Exito((JObject)_sitio.Json(_sitio.Post("Gestion/ProveedorItemTarifario/ModificarEstado", Sitio.Token(_sitio.Pagina("Gestion/ProveedorItemTarifario/Listar/" + id)), Campos("id", itemId, "estado", "false"))));
            var fila = _sitio.Listar("Gestion/ProveedorItemTarifario/Listar/" + id, "").Single();
            // The edit set the value to 170000, and the state change set Estado to false.
            Assert.Equal(("170000", grupo + " E", false), ((string)fila["ValorUnitario"], (string)fila["GrupoTarifario"], (bool)fila["Estado"]));
        }

        [Fact]
        public void ContactosDelProveedor()
        {
            var id = (string)Proveedor(_sitio, Empresa().Split(','))["Id"];
            _sitio.Pagina("Gestion/ProveedorContacto/ListarProveedores");
            var contacto = Campos("ProveedoresId", id, "PrimerNombre", "Ana", "PrimerApellido", "Ruiz", "Cargo", "Ventas", "Correo", "ana@sur.co",
                "Telefono", "6041234", "Celular", "3001234567", "FechaNacimiento", "15/03/1990", "Estado", "true");
            Exito(_sitio.Enviar("Gestion/ProveedorContacto/Crear/" + id, contacto));
            Assert.Equal("El proveedor ya tiene un contacto con ese correo.", Mensaje(_sitio.Enviar("Gestion/ProveedorContacto/Crear/" + id, contacto)));
            // An ISO date is refused while dd/MM/yyyy was accepted. The email changes as well, so
            // the duplicate-email check can't answer first.
            contacto["FechaNacimiento"] = "1990-03-15";
            contacto["Correo"] = "otra@sur.co";
            Assert.Equal("Debe diligenciar el formulario correctamente.", Mensaje(_sitio.Enviar("Gestion/ProveedorContacto/Crear/" + id, contacto)));
            var contactoId = (string)_sitio.Listar("Gestion/ProveedorContacto/Listar/" + id, "").Single()["Id"];
            // Editar shows the stored birth date back in dd/MM/yyyy.
            Assert.Contains("value=\"15/03/1990\"", _sitio.Pagina("Gestion/ProveedorContacto/Editar/" + contactoId));
            Exito(_sitio.Enviar("Gestion/ProveedorContacto/Editar/" + contactoId, Campos("Id", contactoId, "ProveedoresId", id, "PrimerNombre", "Ana",
                "SegundoNombre", "María", "PrimerApellido", "Ruiz", "Cargo", "Gerente", "Correo", "ana@sur.co", "Telefono", "6041234",
                "Celular", "3001234567", "FechaNacimiento", "16/03/1990", "Estado", "false")));
            var fila = _sitio.Listar("Gestion/ProveedorContacto/Listar/" + id, "").Single();
            // Nombre joins the first, middle and last names. The edit moved the birth date one day
            // later and set Estado to false.
            Assert.Equal(("Ana María Ruiz", "Gerente", "16/03/1990", false), ((string)fila["Nombre"], (string)fila["Cargo"], (string)fila["FechaNacimiento"], (bool)fila["Estado"]));
        }

        [Fact]
        public void ProveedoresDeLaEmpresaConSusContactos()
        {
            var ubicacion = Empresa().Split(',');
            var empresa = ubicacion[0];
            var proveedor = Proveedor(_sitio, ubicacion);
            // The company's provider menu must link to its contact list.
            Assert.Contains("EmpresaProveedorContacto/Listar/" + empresa, _sitio.Pagina("Gestion/EmpresaProveedor/Menu/" + empresa));
            // The provider appears once in the company's list. The row's Id is later used for
            // CambiarEstado, and ProveedorId holds the provider's own Id.
            var fila = _sitio.Listar("Gestion/EmpresaProveedor/Listar/" + empresa, "").Single();
            Assert.Equal(((string)proveedor["NombreComercial"], (string)proveedor["Id"]), ((string)fila["Nombre"], (string)fila["ProveedorId"]));
            Assert.Contains("<td>15</td>", _sitio.Pagina("Gestion/EmpresaProveedor/Ver/" + empresa + "?proveedorId=" + proveedor["Id"]));
            var opciones = "Gestion/EmpresaProveedor/ListarOpcionesPorEmpresa/" + empresa;
            // The options endpoint lists the company's providers as Value entries. After the
            // deactivation at the end it returns none.
            Assert.Equal((string)proveedor["Id"], (string)_sitio.Json(_sitio.Post(opciones, null, Campos()))["data"].Single()["Value"]);

            var crear = "Gestion/EmpresaProveedorContacto/Crear/" + empresa;
            Assert.Contains(">" + proveedor["NombreComercial"] + "</option>", _sitio.Pagina(crear));
            var contacto = Campos("EmpresaId", empresa, "ProveedorId", (string)proveedor["Id"], "PrimerNombre", "Luis", "PrimerApellido", "Gómez", "Cargo", "Ventas",
                "Areas", "Comercial", "Email", "luis@p.co", "MesId", "4", "Dia", "12", "ListaTelefonos", "6041,6042", "ListaCelulares", "300");
            // The contact form answers 302 Found on success instead of JSON, so only the status
            // code is checked.
            Assert.Equal(System.Net.HttpStatusCode.Found, _sitio.Post(crear, Sitio.Token(_sitio.Pagina(crear)), contacto).StatusCode);
            contacto["Dia"] = "40";
            // Day 40 is refused, and the form comes back as HTML carrying the message.
            Assert.Contains("Debes diligenciar el formulario correctamente.", _sitio.Post(crear, Sitio.Token(_sitio.Pagina(crear)), contacto).Content.ReadAsStringAsync().Result);
            var id = (string)_sitio.Listar("Gestion/EmpresaProveedorContacto/Listar/" + empresa, "").Single()["Id"];
            var editar = "Gestion/EmpresaProveedorContacto/Editar/" + id;
            // The phones are kept as the comma-separated text they were sent in.
            Assert.Contains("value=\"6041,6042\"", _sitio.Pagina(editar));
            contacto["Id"] = id;
            contacto["Dia"] = "13";
            contacto["Cargo"] = "Gerente";
            Assert.Equal(System.Net.HttpStatusCode.Found, _sitio.Post(editar, Sitio.Token(_sitio.Pagina(editar)), contacto).StatusCode);
            var leido = _sitio.Listar("Gestion/EmpresaProveedorContacto/Listar/" + empresa, "").Single();
            // Nombre keeps two spaces where the empty middle name would go. Cargos and Telefonos
            // reflect the edited contact.
            Assert.Equal(("Luis  Gómez", "Gerente", "6041,6042"), ((string)leido["Nombre"], (string)leido["Cargos"], (string)leido["Telefonos"]));

            // Deactivation uses the association Id from the company's list row, not the provider
            // Id.
            _sitio.Json(_sitio.Post("Gestion/EmpresaProveedor/CambiarEstado", null, Campos("Id", (string)fila["Id"], "Estado", "false")));
            Assert.False((bool)_sitio.Listar("Gestion/EmpresaProveedor/Listar/" + empresa, "").Single()["Estado"]);
            Assert.Empty(_sitio.Json(_sitio.Post(opciones, null, Campos()))["data"]);
        }

        [Fact]
        public void DocumentosLegalesDelProveedorYEnLaEmpresa()
        {
            var ubicacion = Empresa().Split(',');
            var (empresa, proveedor) = (ubicacion[0], (string)Proveedor(_sitio, ubicacion)["Id"]);
            var tipo = Sitio.Unico("RUT");
            // Inserts a legal-document type for the new country, so the create page offers it as
            // an option.
            var tipoId = Sitio.Sql("WITH t AS (INSERT INTO TipoDocumentoLegal (Nombre, ParPaisId) VALUES ('" + tipo + "', " + ubicacion[1] + ") RETURNING Id) SELECT Id FROM t");
            var pdf = System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 rut");
            var crear = "Gestion/ProveedorDocumentoLegal/Crear/" + proveedor;
            Assert.Contains(">" + tipo + "</option>", _sitio.Pagina(crear));
            // Uploads a multipart form with one file part, given as field name, file name, content
            // type and bytes.
            var cargado = Sitio.Html(_sitio.PostArchivos(crear, Sitio.Token(_sitio.Pagina(crear)),
                Campos("NombreDocumentoLegal", tipoId), ("Documento", "rut.pdf", "application/pdf", pdf)));
            Assert.Contains("Documento cargado correctamente.", cargado);
            // Reposts to the action read from the returned form, with that form's token and no
            // file, and expects the validation message.
            Assert.Contains("Debe diligenciar el formulario correctamente.", Sitio.Html(_sitio.PostArchivos(Regex.Match(cargado, "action=\"/([^\"]+)\"").Groups[1].Value,
                Sitio.Token(cargado), Campos("NombreDocumentoLegal", tipoId))));
            var documento = _sitio.Listar("Gestion/ProveedorDocumentoLegal/Listar/" + proveedor, "").Single();
            Assert.Equal(tipo, (string)documento["NombreDocumentoLegal"]);
            // The same document must also come out of ListarPorAnticipo/1 for this provider.
            Assert.Equal((string)documento["Id"], (string)Filas("Gestion/ProveedorDocumentoLegal/ListarPorAnticipo/1?proveedorId=" + proveedor).Single()["Id"]);
            var descarga = _sitio.Get("Gestion/ProveedorDocumentoLegal/DownloadFile/" + documento["Id"]);
            Assert.Equal(pdf, descarga.Content.ReadAsByteArrayAsync().Result);
            // The Content-Disposition file name arrives quoted, so the quotes are trimmed before
            // comparing.
            Assert.Equal("rut.pdf", descarga.Content.Headers.ContentDisposition.FileName.Trim('"'));
            // The delete post carries the token of the provider's document list page.
            Exito((JObject)_sitio.Json(_sitio.Post("Gestion/ProveedorDocumentoLegal/EliminarDocumento/" + documento["Id"], Sitio.Token(_sitio.Pagina("Gestion/ProveedorDocumentoLegal/Listar/" + proveedor)), Campos())));
            Assert.Empty(_sitio.Listar("Gestion/ProveedorDocumentoLegal/Listar/" + proveedor, ""));

            var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
            var crearEnEmpresa = "Gestion/EmpresaProveedorDocumentoLegal/Crear/" + proveedor + "?empresaId=" + empresa;
            // Company-level documents take NombreDocumentoLegal as free text rather than a type
            // Id.
            Assert.Contains("Documento cargado correctamente.", Sitio.Html(_sitio.PostArchivos(crearEnEmpresa, Sitio.Token(_sitio.Pagina(crearEnEmpresa)),
                Campos("EmpresaId", empresa, "NombreDocumentoLegal", "Cámara de comercio"), ("Documento", "camara.png", "image/png", png))));
            // Without a file part, the company-level form is refused.
            Assert.Contains("Debes diligenciar el formulario correctamente.", Sitio.Html(_sitio.PostArchivos(crearEnEmpresa, Sitio.Token(_sitio.Pagina(crearEnEmpresa)),
                Campos("EmpresaId", empresa, "NombreDocumentoLegal", "Otro"))));
            var enEmpresa = _sitio.Listar("Gestion/EmpresaProveedorDocumentoLegal/Listar/" + proveedor + "?empresaId=" + empresa, "").Single();
            Assert.Equal("Cámara de comercio", (string)enEmpresa["NombreDocumentoLegal"]);
            // The downloaded bytes must equal the uploaded ones.
            Assert.Equal(png, _sitio.Get("Gestion/EmpresaProveedorDocumentoLegal/DownloadFile/" + enEmpresa["Id"]).Content.ReadAsByteArrayAsync().Result);
        }
    }
}
