/*
 * End-to-end tests for the bank screens, which drive the running site through a Sitio client and
 * seed rows straight into the database with SQL. Each test builds its own bank, company and
 * catalog rows with unique names and random Nits, so it does not look for rows made by another
 * test. Forms are posted with the token Sitio.Token reads from the page that hosts them. JSON
 * actions return state and message, checked directly or passed to Exito. BancoConEmpresa is the
 * shared setup: a bank created through the form plus a company linked to it, which the product,
 * contact and ledger tests build on.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xunit;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Gestión de bancos: bancos, simulación de crédito, empresas, productos, contactos y libros.</summary>
    public class BancosTests
    {
        /// <summary>
        /// Each test instance gets its own client, while Azar is static and shared by all
        /// instances.
        /// </summary>
        private readonly Sitio _sitio = new Sitio();
        private static readonly Random Azar = new Random();
        /// <summary>
        /// Upload tuples are form field name, file name, content type and bytes. Logo and Imagen
        /// carry different bytes so the two images can be told apart in page output.
        /// </summary>
        private static readonly (string, string, string, byte[]) Logo = ("Logo", "logo.png", "image/png", new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
        private static readonly (string, string, string, byte[]) Imagen = ("ImagenBienvenida", "bienvenida.png", "image/png", new byte[] { 0x89, 0x50, 0x4E, 0x47, 4, 5 });

        /// <summary>
        /// Appends RETURNING Id and keeps the first output line, trimmed. That is the new row's Id
        /// as text, used to build later SQL and form values.
        /// </summary>
        private static string Insertar(string sql) => Sitio.Sql(sql + " RETURNING Id").Split('\n')[0].Trim();

        private Dictionary<string, string> DatosBanco(string nombre, string nit)
        {
            // Country, department and city are chained through the returned ids so the address
            // fields point to one consistent set. The country name is unique on each call.
            var pais = Insertar("INSERT INTO Pais (Nombre, Moneda, SimboloMonetario) VALUES ('" + Sitio.Unico("Pais") + "', 'Peso', 'COP')");
            var departamento = Insertar("INSERT INTO Departamento (Nombre, PaisId) VALUES ('Antioquia', " + pais + ")");
            var ciudad = Insertar("INSERT INTO Ciudad (Nombre, DepartamentoId) VALUES ('Medellin', " + departamento + ")");
            // Campos builds the form dictionary from alternating name and value arguments. The
            // date in dd/MM/yyyy form is checked again on the edit page.
            return Campos("NombreComercial", nombre, "RazonSocial", nombre + " SA", "Nit", nit, "FechaAniversario", "15/03/1990",
                "ParPaisId", pais, "ParDepartamentoId", departamento, "ParCiudadId", ciudad, "Direccion", "Calle 1", "Telefono", "6041234567",
                "Celular", "3001234567", "Correo", "banco@correo.co", "CorreoGerente", "gerente@correo.co");
        }

        private string CrearBanco(Dictionary<string, string> datos, string mensaje = "Banco creado correctamente.")
        {
            // The token comes from a GET of the create page, and the post carries both the logo
            // and the welcome image.
            var html = Sitio.Html(_sitio.PostArchivos("Gestion/Banco/Crear", Sitio.Token(_sitio.Pagina("Gestion/Banco/Crear")), datos, Logo, Imagen));
            Assert.Contains(mensaje, html);
            // The bank is found by Nit. When none was created the result is empty text, which
            // BancoRechazaNitRepetidoYCampoVacio relies on.
            return Sitio.Sql("SELECT Id FROM Banco WHERE Nit = '" + datos["Nit"] + "'");
        }

        /// <summary>Filas de una lista (DataTables) que solo se pide por POST.</summary>
        private JArray Filas(string ruta) => (JArray)_sitio.Json(_sitio.Post(ruta, null, Campos("start", "0", "length", "1000")))["data"];

        /// <summary>
        /// Random.Next excludes its upper bound, so this gives nine digits from 100000000 to
        /// 999999998, a hyphen and one digit from 0 to 9, for example 123456789-4.
        /// </summary>
        private static string Nit() => Azar.Next(100000000, 999999999) + "-" + Azar.Next(10);

        private (string banco, string empresa) BancoConEmpresa()
        {
            // The unique name is cut to its first 14 characters before use.
            var banco = CrearBanco(DatosBanco(Sitio.Unico("Banco").Substring(0, 14), Nit()));
            var empresa = Insertar("INSERT INTO Empresa (NombreComercial, Nit) VALUES ('" + Sitio.Unico("Empresa") + "', '" + Nit() + "')");
            // Linking goes through the BancoEmpresas create action, with the company id as the
            // Empresas value.
            var asignar = _sitio.Enviar("Gestion/BancoEmpresas/Crear/" + banco, Campos("BancoId", banco, "Empresas", empresa));
            // A failed link stops the test, with the server's message as the reason.
            Assert.True((bool)asignar["state"], (string)asignar["message"]);
            return (banco, empresa);
        }

        /// <summary>
        /// A bank is created, found in the menu and the list, and shown with its logo and city,
        /// then edited with a new name and date.
        /// </summary>
        [Fact]
        public void BancoSeCreaListaVeYEdita()
        {
            var nombre = Sitio.Unico("Banco").Substring(0, 14);
            var datos = DatosBanco(nombre, Nit());
            var id = CrearBanco(datos);
            Assert.Contains("/Gestion/Banco/Listar", _sitio.Pagina("Gestion/Menu"));
            Assert.Contains(nombre, _sitio.Pagina("Gestion/Banco/Listar"));
            // The logo is expected inlined as a PNG data URL on the bank menu page.
            Assert.Contains("data:image/png;base64,iVBORwECAw==", _sitio.Pagina("Gestion/Banco/Menu/" + id));
            Assert.Contains("Medellin", _sitio.Pagina("Gestion/Banco/Ver/" + id));

            var editar = _sitio.Pagina("Gestion/Banco/Editar/" + id);
            Assert.Contains("value=\"15/03/1990\"", editar);
            // Reuses the create data, adding the Id and changing the name and date. No files are
            // sent with this edit.
            datos["Id"] = id;
            datos["NombreComercial"] = nombre + " E";
            datos["FechaAniversario"] = "16/04/1991";
            Assert.Contains("Banco editado correctamente.", Sitio.Html(_sitio.PostArchivos("Gestion/Banco/Editar/" + id, Sitio.Token(editar), datos)));
            var ver = _sitio.Pagina("Gestion/Banco/Ver/" + id);
            Assert.Contains(nombre + " E", ver);
            Assert.Contains("16/04/1991", ver);
            Assert.Contains("data:image/png;base64,iVBORwQF", ver);
        }

        /// <summary>
        /// A repeated Nit is refused, then an empty name is refused, and the empty Sitio.Sql result
        /// shows the second Nit never reached the table.
        /// </summary>
        [Fact]
        public void BancoRechazaNitRepetidoYCampoVacio()
        {
            var datos = DatosBanco(Sitio.Unico("Banco").Substring(0, 14), Nit());
            CrearBanco(datos);
            datos["NombreComercial"] = "Otro banco";
            CrearBanco(datos, "Ya existe un banco con ese Nit.");
            datos["Nit"] = Nit();
            datos["NombreComercial"] = "";
            CrearBanco(datos, "Debes diligenciar el formulario correctamente.");
            Assert.Equal("", Sitio.Sql("SELECT Id FROM Banco WHERE Nit = '" + datos["Nit"] + "'"));
        }

        /// <summary>
        /// Bank 1 is assumed to exist. With Valor 1200000, Duracion 12 and Tasa 0.02, the asserted
        /// row is capital 1200000 / 12 = 100000, interest 1200000 × 0.02 = 24000, payment 100000 +
        /// 24000 = 124000 and balance 1200000 − 100000 = 1100000.
        /// </summary>
        [Fact]
        public void SimularCreditoCalculaLaCuota()
        {
            var token = Sitio.Token(_sitio.Pagina("Gestion/Banco/SimularCredito/1"));
            var html = Sitio.Html(_sitio.Post("Gestion/Banco/SimularCredito", token, Campos("bancoId", "1", "Valor", "1200000", "Duracion", "12", "Tasa", "0.02", "Fecha", "01/01/2027")));
            Assert.Contains("<B> Cuota mensual: </B> 124000 <br/> <B> Intereses: </B> 24000 <br/> <B> Capital: </B> 100000 <br/> <B> Saldo: </B> 1100000", html);
            // The same request with Duracion 6 is expected to be refused as invalid, with no
            // payment shown.
            html = Sitio.Html(_sitio.Post("Gestion/Banco/SimularCredito", token, Campos("bancoId", "1", "Valor", "1200000", "Duracion", "6", "Tasa", "0.02", "Fecha", "01/01/2027")));
            Assert.Contains("Debes diligenciar el formulario correctamente.", html);
            Assert.DoesNotContain("Cuota mensual", html);
        }

        /// <summary>
        /// Checks the unassigned-company list and duplicate and empty assignment. It also checks
        /// that deactivating the link drops the company from the product listing.
        /// </summary>
        [Fact]
        public void BancoEmpresasAsignaYCambiaEstado()
        {
            var (banco, empresa) = BancoConEmpresa();
            var otra = Insertar("INSERT INTO Empresa (NombreComercial, Nit) VALUES ('" + Sitio.Unico("Empresa") + "', '" + Nit() + "')");
            // The company just inserted is offered, and the linked one is not.
            var libres = Filas("Gestion/BancoEmpresas/ListarEmpresasNoAsignadas/" + banco);
            Assert.Contains(libres, e => (string)e["Id"] == otra);
            Assert.DoesNotContain(libres, e => (string)e["Id"] == empresa);

            Assert.Contains("Asignar", _sitio.Pagina("Gestion/BancoEmpresas/Crear/" + banco));
            Assert.Equal("Alguna de las empresas ya está asignada al banco.",
                (string)_sitio.Enviar("Gestion/BancoEmpresas/Crear/" + banco, Campos("BancoId", banco, "Empresas", empresa))["message"]);
            // Posting without an Empresas field is a validation failure.
            var vacio = _sitio.Post("Gestion/BancoEmpresas/Crear", Sitio.Token(_sitio.Pagina("Gestion/BancoEmpresas/Crear/" + banco)), Campos("BancoId", banco));
            Assert.Contains("Debes diligenciar el formulario correctamente.", Sitio.Html(vacio));

            var fila = _sitio.Listar("Gestion/BancoEmpresas/Listar/" + banco, "").Single();
            Assert.Equal("Activo", (string)fila["Estado"]);
            // Before deactivation the company shows up once in the contacts' company list.
            Assert.Single(_sitio.Listar("Gestion/EmpresaBancoContacto/ListarEmpresas/" + banco, ""));
            // Estado false marks the link inactive. This JSON post is sent with no token.
            var editado = _sitio.Json(_sitio.Post("Gestion/BancoEmpresas/Editar", null, Campos("Id", (string)fila["Id"], "Estado", "false")));
            Assert.True((bool)editado["state"]);
            Assert.Equal("Inactivo", (string)_sitio.Listar("Gestion/BancoEmpresas/Listar/" + banco, "").Single()["Estado"]);
            // An inactive link removes the company from the product company list.
            Assert.Empty(_sitio.Listar("Gestion/EmpresaBancoProducto/ListarEmpresas/" + banco, ""));
        }

        /// <summary>
        /// A product is created, then refused as a duplicate account number and refused with an
        /// empty account number. It is then edited and switched off.
        /// </summary>
        [Fact]
        public void EmpresaBancoProductoCreaEditaYCambiaEstado()
        {
            var (banco, empresa) = BancoConEmpresa();
            // The product list page builds its links with a bancoId placeholder.
            Assert.Contains("?bancoId={BancoId}", _sitio.Pagina("Gestion/BancoProducto/Listar/" + banco));
            var tipo = Insertar("INSERT INTO TipoProductoBanco (Nombre) VALUES ('" + Sitio.Unico("Ahorros") + "')");
            var ruta = "Gestion/EmpresaBancoProducto/Crear/" + empresa + "?bancoId=" + banco;
            var token = Sitio.Token(_sitio.Pagina(ruta));
            var producto = Campos("EmpresaId", empresa, "BancoId", banco, "NumeroCuenta", "123-45", "Nombre", "Nómina", "TipoId", tipo);
            Assert.Contains("Producto creado correctamente.", Sitio.Html(_sitio.Post("Gestion/EmpresaBancoProducto/Crear", token, producto)));
            // The second identical post hits the account-number rule. The message is matched
            // HTML-encoded, as the page renders it.
            Assert.Contains("Ya existe un producto con ese n&#250;mero de cuenta en el banco.", Sitio.Html(_sitio.Post("Gestion/EmpresaBancoProducto/Crear", token, producto)));
            producto["NumeroCuenta"] = "";
            Assert.Contains("Debes diligenciar el formulario correctamente.", Sitio.Html(_sitio.Post("Gestion/EmpresaBancoProducto/Crear", token, producto)));

            var lista = "Gestion/EmpresaBancoProducto/Listar/" + empresa + "?bancoId=" + banco;
            // The route with the bank as a path segment is expected to link to the query-string
            // form.
            Assert.Contains("Listar/" + empresa + "?bancoId=" + banco, _sitio.Pagina("Gestion/EmpresaBancoProducto/Listar/" + empresa + "/" + banco));
            var id = (string)_sitio.Listar(lista, "").Single()["Id"];
            producto["Id"] = id;
            producto["NumeroCuenta"] = "123-46";
            Assert.Contains("Producto editado correctamente.", Sitio.Html(_sitio.Post("Gestion/EmpresaBancoProducto/Editar", Sitio.Token(_sitio.Pagina("Gestion/EmpresaBancoProducto/Editar/" + id)), producto)));
            // CambiarEstado takes lower-case id and estado fields.
            Assert.True((bool)_sitio.Json(_sitio.Post("Gestion/EmpresaBancoProducto/CambiarEstado", null, Campos("id", id, "estado", "false")))["state"]);
            var fila = _sitio.Listar(lista, "").Single();
            Assert.Equal("123-46", (string)fila["NumeroCuenta"]);
            Assert.False((bool)fila["Estado"]);
        }

        /// <summary>
        /// Contacts: create and edit answer with a 302 redirect on success, while a failed post
        /// returns the form with its message.
        /// </summary>
        [Fact]
        public void EmpresaBancoContactoCreaYEdita()
        {
            var (banco, empresa) = BancoConEmpresa();
            var ruta = empresa + "?bancoId=" + banco;
            var token = Sitio.Token(_sitio.Pagina("Gestion/EmpresaBancoContacto/Crear/" + ruta));
            var contacto = Campos("EmpresaId", empresa, "BancoId", banco, "PrimerNombre", "Ana", "PrimerApellido", "Ruiz", "Area", "Comercial",
                "Cargo", "Gerente", "Correo", "ana@correo.co", "FechaNacimiento", "1985-04-20", "ListaTelefonos", "6041111,6042222");
            Assert.Equal(HttpStatusCode.Found, _sitio.Post("Gestion/EmpresaBancoContacto/Crear", token, contacto).StatusCode);
            contacto["PrimerNombre"] = "";
            Assert.Contains("Debes diligenciar el formulario correctamente.", Sitio.Html(_sitio.Post("Gestion/EmpresaBancoContacto/Crear", token, contacto)));

            var fila = _sitio.Listar("Gestion/EmpresaBancoContacto/Listar/" + ruta, "").Single();
            // With no SegundoNombre, the listed name holds two spaces between the first name and
            // the surname.
            Assert.Equal("Ana  Ruiz", (string)fila["Nombre"]);
            // The birth date is posted as yyyy-MM-dd and listed as dd/MM/yyyy.
            Assert.Equal("20/04/1985", (string)fila["FechaNacimiento"]);
            var editar = _sitio.Pagina("Gestion/EmpresaBancoContacto/Editar/" + fila["Id"]);
            // Phones created from ListaTelefonos are shown back in the edit form as one
            // comma-joined value.
            Assert.Contains("value=\"6041111,6042222\"", editar);
            // The edit sends phones in Telefonos rather than ListaTelefonos, and the listing then
            // shows only 6049999.
            var editado = Campos("Id", (string)fila["Id"], "EmpresaId", empresa, "BancoId", banco, "PrimerNombre", "Ana", "SegundoNombre", "María",
                "PrimerApellido", "Ruiz", "Area", "Finanzas", "Cargo", "Gerente", "FechaNacimiento", "1985-04-21", "Telefonos", "6049999");
            Assert.Equal(HttpStatusCode.Found, _sitio.Post("Gestion/EmpresaBancoContacto/Editar", Sitio.Token(editar), editado).StatusCode);
            fila = _sitio.Listar("Gestion/EmpresaBancoContacto/Listar/" + ruta, "").Single();
            Assert.Equal("Ana María Ruiz", (string)fila["Nombre"]);
            Assert.Equal("Finanzas", (string)fila["Area"]);
            Assert.Equal("6049999", (string)fila["Telefonos"]);
        }

        /// <summary>
        /// Ledger entries: a savings entry and a current-account entry are created, listed and
        /// deleted. A company not linked to the bank is refused.
        /// </summary>
        [Fact]
        public void LibroDeCuentasCreaListaYEliminaMovimientos()
        {
            var (banco, empresa) = BancoConEmpresa();
            var ahorros = Insertar("INSERT INTO TipoProductoBanco (Nombre) VALUES ('" + Sitio.Unico("Ahorros") + "')");
            var corriente = Insertar("INSERT INTO TipoProductoBanco (Nombre) VALUES ('" + Sitio.Unico("Corriente") + "')");
            // The product-type page offers the new savings type as an option value.
            Assert.Contains("value=\"" + ahorros + "\"", _sitio.Pagina("Gestion/EmpresaBancoLibro/ListarProducto/" + banco));
            Assert.Contains("CrearCuentaAhorro/" + ahorros + "?bancoId=" + banco, _sitio.Pagina("Gestion/EmpresaBancoLibro/ListarCuentasAhorros/" + ahorros + "?BancoId=" + banco));
            var libro = "Gestion/EmpresaBancoLibro/";
            Exito(_sitio.Enviar(libro + "CrearCuentaAhorro/" + ahorros + "?bancoId=" + banco, Campos("EmpresaId", empresa, "BancoId", banco, "AFavorDe", "Proveedor X", "Marca", "7", "Valor", "1500.5")));
            Exito(_sitio.Enviar(libro + "CrearCuentaCorriente/" + corriente + "?bancoId=" + banco, Campos("EmpresaId", empresa, "BancoId", banco, "Transferencia", "TR-1", "Motivo", "Pago", "Valor", "300")));
            var otra = Insertar("INSERT INTO Empresa (NombreComercial, Nit) VALUES ('" + Sitio.Unico("Empresa") + "', '" + Nit() + "')");
            Assert.Equal("La empresa no trabaja con el banco.", (string)_sitio.Enviar(libro + "CrearCuentaCorriente/" + corriente + "?bancoId=" + banco, Campos("EmpresaId", otra, "BancoId", banco, "Valor", "1"))["message"]);

            Assert.Contains("ListarCuentasAhorros?BancoId=" + banco, _sitio.Pagina("Gestion/BancoLibro/Listar/" + banco));
            // Without a product type in the path, the listing returns both entries, savings and
            // current.
            Assert.Equal(2, Filas(libro + "ListarCuentasAhorros?BancoId=" + banco).Count);
            // With the savings type id, only the savings entry comes back, with its text and
            // decimal value.
            var fila = _sitio.Listar(libro + "ListarCuentasAhorros/" + ahorros + "?BancoId=" + banco, "").Single();
            Assert.Equal("Proveedor X 1500.5", fila["AFavorDe"] + " " + (double)fila["Valor"]);
            // One token from the bank ledger page serves both delete posts.
            var token = Sitio.Token(_sitio.Pagina("Gestion/BancoLibro/Listar/" + banco));
            Exito((JObject)_sitio.Json(_sitio.Post(libro + "EliminarCuentaAhorro/" + fila["Id"], token, Campos())));
            // After the savings delete, the single remaining row is the current-account entry,
            // which is deleted through its own action.
            var restante = (string)Filas(libro + "ListarCuentasAhorros?BancoId=" + banco).Single()["Id"];
            Exito((JObject)_sitio.Json(_sitio.Post(libro + "EliminarCuentaCorriente/" + restante, token, Campos())));
            Assert.Empty(Filas(libro + "ListarCuentasAhorros?BancoId=" + banco));
        }
    }
}
