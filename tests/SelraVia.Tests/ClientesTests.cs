/*
 * Checks the Gestion client pages and provides helpers that the other test classes import with
 * using static. Campos turns alternating name/value arguments into form fields, and Exito asserts
 * a successful JSON reply. Ubicacion, Empresa, Cliente, Producto and ClienteDeEmpresa build the
 * data a test needs, each returning Ids as strings for later URLs and fields. Ubicacion writes its
 * rows straight to the database, while clients, companies, products and associations go through
 * their own pages. The helpers find what they created with Single on listed rows, so they depend
 * on the unique names from Sitio.Unico.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Gestión de clientes: el cliente, sus empresas, contactos, contratos, documentos legales y planes de negocio.</summary>
    public class ClientesTests
    {
        private readonly Sitio _sitio = new Sitio();
        /// <summary>
        /// A single generator shared by every Nit call.
        /// </summary>
        private static readonly Random Azar = new Random();

        /// <summary>
        /// Arguments are read two at a time: Campos("Id", 5, "Estado", "false") gives Id="5" and
        /// Estado="false". A repeated name keeps its last value, a null value becomes "", and an
        /// odd count throws IndexOutOfRangeException at the last name.
        /// </summary>
        internal static Dictionary<string, string> Campos(params object[] pares)
        {
            var campos = new Dictionary<string, string>();
            for (var i = 0; i < pares.Length; i += 2) campos[(string)pares[i]] = Convert.ToString(pares[i + 1]);
            return campos;
        }

        /// <summary>
        /// When state is false the assertion fails with the reply's message, so a failing test
        /// shows the server's reason.
        /// </summary>
        internal static void Exito(JObject respuesta) => Assert.True((bool)respuesta["state"], (string)respuesta["message"]);

        /// <summary>País, departamento y ciudad (de Parametrización) para ubicar al cliente.</summary>
        internal static string[] Ubicacion()
        {
            // Each insert returns the new Id as the first line of the Sql text, and that Id
            // becomes the parent of the next insert: country, then department, then city.
            var pais = Sitio.Sql("INSERT INTO Pais (Nombre, Moneda, SimboloMonetario) VALUES ('" + Sitio.Unico("Pais") + "', 'Peso', 'COP') RETURNING Id").Split('\n')[0];
            var depto = Sitio.Sql("INSERT INTO Departamento (Nombre, PaisId) VALUES ('Depto', " + pais + ") RETURNING Id").Split('\n')[0];
            var ciudad = Sitio.Sql("INSERT INTO Ciudad (Nombre, DepartamentoId) VALUES ('Ciudad', " + depto + ") RETURNING Id").Split('\n')[0];
            return new[] { pais, depto, ciudad };
        }

        /// <summary>Empresa del grupo (la crean las páginas de empresas).</summary>
        internal static string Empresa() =>
            GestionEmpresasTests.CrearEmpresa(new Sitio(), Sitio.Unico("Empresa"));

        /// <summary>
        /// Nine digits from Next (upper bound excluded), a hyphen and one digit from 0 to 9, for
        /// example "123456789-4".
        /// </summary>
        internal static string Nit() => Azar.Next(100000000, 999999999) + "-" + Azar.Next(10);

        /// <summary>
        /// ubicacion must hold the country, department and city Ids in that order, as Ubicacion
        /// returns them. The name is used as NombreComercial, and with " SAS" added as NombreLegal.
        /// </summary>
        internal static Dictionary<string, string> DatosCliente(string nombre, string nit, string[] ubicacion) => Campos(
            "NombreLegal", nombre + " SAS", "NombreComercial", nombre, "Nit", nit, "PaisId", ubicacion[0], "DepartamentoId", ubicacion[1],
            "CiudadId", ubicacion[2], "Telefonos", "5551234", "Direccion", "Calle 1", "FechaAniversario", "15/03/2010",
            "CorreoContacto", "contacto@cliente.co", "CorreoGerente", "gerente@cliente.co");

        /// <summary>Crea un cliente por su página y devuelve su Id.</summary>
        internal static string Cliente(Sitio sitio, string[] ubicacion = null)
        {
            var nombre = Sitio.Unico("Cliente");
            // Without a location, a new country, department and city are created for this client.
            Exito(sitio.Enviar("Gestion/Cliente/Crear", DatosCliente(nombre, Nit(), ubicacion ?? Ubicacion())));
            // The client is found in the list by its unique name.
            return (string)sitio.Listar("Gestion/Cliente/Listar", nombre).Single()["Id"];
        }

        [Fact]
        public void ClienteSeCreaListaVeYEdita()
        {
            var ubicacion = Ubicacion();
            var (nombre, nit) = (Sitio.Unico("Cliente"), Nit());
            Assert.Contains("value=\"" + ubicacion[0] + "\"", _sitio.Pagina("Gestion/Cliente/Crear"));
            Exito(_sitio.Enviar("Gestion/Cliente/Crear", DatosCliente(nombre, nit, ubicacion)));
            // This lookup searches by Nit, so the random Nit must match only this client.
            var id = (string)_sitio.Listar("Gestion/Cliente/Listar", nit).Single()["Id"];
            // The Ver page shows the anniversary date posted by DatosCliente.
            Assert.Contains("15/03/2010", _sitio.Pagina("Gestion/Cliente/Ver/" + id));
            Assert.Contains("Cliente/Editar/" + id, _sitio.Pagina("Gestion/Cliente/Menu/" + id));

            // Keeps the client's own Nit and location, changes the name and phone, and adds the
            // Id.
            var editar = DatosCliente(nombre + " E", nit, ubicacion);
            editar["Id"] = id;
            editar["Telefonos"] = "999";
            Exito(_sitio.Enviar("Gestion/Cliente/Editar/" + id, editar));
            var fila = _sitio.Listar("Gestion/Cliente/Listar", nit).Single();
            Assert.Equal(nombre + " E", (string)fila["NombreComercial"]);
            Assert.Equal("999", (string)fila["Telefonos"]);
            // The city column shows the name inserted by Ubicacion.
            Assert.Equal("Ciudad", (string)fila["Ciudad"]);
        }

        [Fact]
        public void ClienteRechazaNitRepetidoYCamposVacios()
        {
            var (ubicacion, nit) = (Ubicacion(), Nit());
            Exito(_sitio.Enviar("Gestion/Cliente/Crear", DatosCliente(Sitio.Unico("Cliente"), nit, ubicacion)));
            // The second client shares the Nit and differs only in name; it is refused.
            Assert.Equal("Ya existe un cliente con ese Nit.", (string)_sitio.Enviar("Gestion/Cliente/Crear", DatosCliente(Sitio.Unico("Cliente"), nit, ubicacion))["message"]);
            // An empty name leaves NombreComercial "" and NombreLegal " SAS", and the form is
            // refused.
            var vacio = DatosCliente("", Nit(), ubicacion);
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_sitio.Enviar("Gestion/Cliente/Crear", vacio)["message"]);
        }

        [Fact]
        public void ClienteSeAsociaAEmpresasYSusEstadosDecidenLasOpciones()
        {
            var (cliente, empresa) = (Cliente(_sitio), Empresa());
            Assert.Contains("value=\"" + empresa + "\"", _sitio.Pagina("Gestion/Cliente/Asociar?clienteId=" + cliente));
            var asociar = Campos("ClienteId", cliente, "EmpresaId", empresa, "Identificador", "CLI-1");
            Exito(_sitio.Enviar("Gestion/Cliente/Asociar?clienteId=" + cliente, asociar));
            // Posting the same client and company again is refused.
            Assert.Equal("El cliente ya está asociado a esa empresa.", (string)_sitio.Enviar("Gestion/Cliente/Asociar?clienteId=" + cliente, asociar)["message"]);
            // The token from the Ver page is passed with both state changes below.
            var token = Sitio.Token(_sitio.Pagina("Gestion/Cliente/Ver/" + cliente));
            var asociacion = ((JArray)_sitio.Json(_sitio.Post("Gestion/Cliente/ListarAsociacionClienteEmpresas/" + cliente, null, Campos("start", 0, "length", 10)))["data"]).Single();
            Assert.Equal("CLI-1", (string)asociacion["Identificador"]);

            // Posts empresaId to the given route and returns the data rows of the reply.
            Func<string, JArray> opciones = ruta => (JArray)_sitio.Json(_sitio.Post(ruta, null, Campos("empresaId", empresa)))["data"];
            Assert.Contains(opciones("Gestion/Cliente/ListarPorEmpresa"), o => (string)o["Value"] == cliente);
            // Deactivating the association removes the client from ListarPorEmpresa for that
            // company.
            Exito((JObject)_sitio.Json(_sitio.Post("Gestion/Cliente/CambiarEstadoAsociaionClienteEmpresa", token, Campos("Id", asociacion["Id"], "Estado", "false"))));
            Assert.DoesNotContain(opciones("Gestion/Cliente/ListarPorEmpresa"), o => (string)o["Value"] == cliente);

            Producto(_sitio, cliente, "Producto");
            // After one product is created, the active list reports CantidadProductos 1 for this
            // client.
            Assert.Equal(1, (int)((JArray)_sitio.Json(_sitio.Post("Gestion/Cliente/ListarActivos", null, Campos()))["data"]).Single(o => (string)o["Id"] == cliente)["CantidadProductos"]);
            // ListarOpciones still offers the client while the association is inactive. Only
            // deactivating the client itself removes it here and from ListarActivos.
            Assert.Contains(opciones("Gestion/Cliente/ListarOpciones"), o => (string)o["Value"] == cliente);
            Exito((JObject)_sitio.Json(_sitio.Post("Gestion/Cliente/CambiarEstado", token, Campos("Id", cliente, "Estado", "false"))));
            Assert.DoesNotContain(opciones("Gestion/Cliente/ListarOpciones"), o => (string)o["Value"] == cliente);
            Assert.DoesNotContain((JArray)_sitio.Json(_sitio.Post("Gestion/Cliente/ListarActivos", null, Campos()))["data"], o => (string)o["Id"] == cliente);
        }

        /// <summary>Productos y subproductos del cliente (y del producto, si se pide) que lista la página.</summary>
        internal static JArray Productos(Sitio sitio, string cliente, string producto = "0") =>
            (JArray)sitio.Json(sitio.Post("Gestion/ClienteProducto/Listar", null, Campos("FiltroClienteId", cliente, "FiltroProductoId", producto, "start", 0, "length", 50)))["data"];

        /// <summary>Crea por su página un producto del cliente (o un subproducto del producto dado) y devuelve su Id.</summary>
        internal static string Producto(Sitio sitio, string cliente, string nombre, string producto = "")
        {
            // An empty ProductoId creates a top-level product, and a product Id creates a
            // subproduct under it. Fee is fixed at 1.5.
            Exito(sitio.Enviar("Gestion/ClienteProducto/Crear", Campos("ClienteId", cliente, "ProductoId", producto, "Nombre", nombre, "Fee", "1.5")));
            // Looks in the listing with FiltroProductoId "0". A subproduct row is matched by
            // SubProducto, and a top-level row, whose SubProducto is null, by Producto.
            return (string)Productos(sitio, cliente).Single(f => ((string)f["SubProducto"] ?? (string)f["Producto"]) == nombre)["Id"];
        }

        [Fact]
        public void ProductosYSubproductosDelClienteSeCreanFiltranEditanYCambianDeEstado()
        {
            var cliente = Cliente(_sitio);
            Assert.Contains("ClienteProducto/Listar", _sitio.Pagina("Gestion/Menu"));
            Assert.Contains("value=\"" + cliente + "\"", _sitio.Pagina("Gestion/ClienteProducto/Listar"));
            Assert.Contains("ClienteProducto/ListaOpcionesPorCliente", _sitio.Pagina("Gestion/ClienteProducto/Crear"));
            // The tuple is evaluated left to right, so uno is created before dos.
            var (uno, dos) = (Producto(_sitio, cliente, "Uno"), Producto(_sitio, cliente, "Dos"));
            var sub = Producto(_sitio, cliente, "Sub", uno);
            // The options list only top-level products: dos before uno even though uno was created
            // first, and sub is absent.
            Assert.Equal(new[] { dos, uno }, ((JObject)_sitio.Json(_sitio.Post("Gestion/ClienteProducto/ListaOpcionesPorCliente/" + cliente, null, Campos())))["data"].Select(o => (string)o["Value"]));
            // The subproduct's row carries its parent's name in Producto, its own name in
            // SubProducto, and the fee.
            Assert.Equal("Uno Sub 1.5", Productos(_sitio, cliente, uno).Select(f => f["Producto"] + " " + f["SubProducto"] + " " + f["Fee"]).Single(f => f.Contains("Sub")));
            // Filtering by uno returns the product and then its subproduct.
            Assert.Equal(new[] { uno, sub }, Productos(_sitio, cliente, uno).Select(f => (string)f["Id"]));
            // "dos" in lowercase clashes with "Dos", so the name check ignores case.
            Assert.Equal("El cliente ya tiene un producto con ese nombre.", (string)_sitio.Enviar("Gestion/ClienteProducto/Crear", Campos("ClienteId", cliente, "Nombre", "dos"))["message"]);

            Assert.Contains("value=\"Dos\"", _sitio.Pagina("Gestion/ClienteProducto/Editar/" + dos));
            // An empty Fee is accepted and lists as nothing after the space, giving "Dos E ".
            Exito(_sitio.Enviar("Gestion/ClienteProducto/Editar/" + dos, Campos("Id", dos, "Nombre", "Dos E", "Fee", "")));
            Assert.Equal("Dos E ", Productos(_sitio, cliente, dos).Select(f => f["Producto"] + " " + f["Fee"]).Single());
            var token = Sitio.Token(_sitio.Pagina("Gestion/ClienteProducto/Listar"));
            Exito((JObject)_sitio.Json(_sitio.Post("Gestion/ClienteProducto/CambiarEstado", token, Campos("Id", dos, "Estado", "false"))));
            Assert.False((bool)Productos(_sitio, cliente, dos).Single()["Estado"]);
            // The deactivated product leaves the options, so only uno remains.
            Assert.Equal(new[] { uno }, ((JObject)_sitio.Json(_sitio.Post("Gestion/ClienteProducto/ListaOpcionesPorCliente/" + cliente, null, Campos())))["data"].Select(o => (string)o["Value"]));
        }

        /// <summary>Cliente asociado a una empresa nueva; devuelve { empresa, cliente, asociación }.</summary>
        internal static string[] ClienteDeEmpresa(Sitio sitio)
        {
            // Identificador is "CLI-" followed by the client Id, so each association gets its own
            // text.
            var (cliente, empresa) = (Cliente(sitio), Empresa());
            Exito(sitio.Enviar("Gestion/Cliente/Asociar?clienteId=" + cliente, Campos("ClienteId", cliente, "EmpresaId", empresa, "Identificador", "CLI-" + cliente)));
            // The query returns the association Id as text. The array is ordered empresa, cliente,
            // asociación, as callers unpack it.
            return new[] { empresa, cliente, Sitio.Sql("SELECT Id FROM EmpresaCliente WHERE ClienteId = " + cliente) };
        }

        /// <summary>
        /// The paging pairs go first, then the caller's pairs, and all pass through Campos.
        /// </summary>
        private JArray Filas(string ruta, params object[] campos) =>
            (JArray)_sitio.Json(_sitio.Post(ruta, null, Campos(new object[] { "start", 0, "length", 50 }.Concat(campos).ToArray())))["data"];

        [Fact]
        public void ContactosDelClienteSeCreanListanYEditan()
        {
            var cliente = Cliente(_sitio);
            // The cargo is inserted straight into the database so the contact form can offer it.
            var cargo = Sitio.Sql("INSERT INTO Cargo (Nombre, Descripcion, RolId) VALUES ('" + Sitio.Unico("Cargo") + "', 'Contacto', 1) RETURNING Id").Split('\n')[0];
            Assert.Contains("ClienteContacto/Listar", _sitio.Pagina("Gestion/ClienteContacto/ListarClientes"));
            Assert.Contains("value=\"" + cargo + "\"", _sitio.Pagina("Gestion/ClienteContacto/Crear/" + cliente));
            var contacto = Campos("ClientesId", cliente, "PrimerNombre", "Ana", "PrimerApellido", "Gómez", "Cargo", cargo, "Correo", "ana@cliente.co",
                "Telefono", "5551234", "Celular", "3001234567", "FechaNacimiento", "20/07/1990", "Estado", "true");
            Exito(_sitio.Enviar("Gestion/ClienteContacto/Crear/" + cliente, contacto));
            // With PrimerNombre cleared, the same form is refused.
            contacto["PrimerNombre"] = "";
            Assert.Equal("Debe diligenciar el formulario correctamente.", (string)_sitio.Enviar("Gestion/ClienteContacto/Crear/" + cliente, contacto)["message"]);

            _sitio.Pagina("Gestion/ClienteContacto/Listar/" + cliente);
            var fila = Filas("Gestion/ClienteContacto/Listar/" + cliente).Single();
            Assert.Equal("Ana Gómez", (string)fila["NombreCompleto"]);
            // The month of FechaNacimiento 20/07/1990 is listed by name, as Julio.
            Assert.Equal("Julio", (string)fila["Mes"]);
            // The edit sends Mes and Dia instead of a full birth date, and Cargo as text. The list
            // then shows Directora, Agosto and 21.
            Exito(_sitio.Enviar("Gestion/ClienteContacto/Editar/" + fila["Id"], Campos("Id", fila["Id"], "PrimerNombre", "Ana", "PrimerApellido", "Pérez",
                "Cargo", "Directora", "Correo", "ana@cliente.co", "Celular", "3001234567", "Mes", 8, "Dia", 21)));
            fila = Filas("Gestion/ClienteContacto/Listar/" + cliente).Single();
            Assert.Equal("Ana Pérez Directora Agosto 21", fila["NombreCompleto"] + " " + fila["Cargo"] + " " + fila["Mes"] + " " + fila["Dia"]);
            // The only option offered for this client is this contact.
            Assert.Equal((string)fila["Id"], (string)((JArray)_sitio.Json(_sitio.Post("Gestion/ClienteContacto/ListarOpciones", null, Campos("clienteId", cliente)))["data"]).Single()["Value"]);
        }

        [Fact]
        public void EmpresaClienteYSusContactos()
        {
            var d = ClienteDeEmpresa(_sitio);
            var (empresa, cliente, asociacion) = (d[0], d[1], d[2]);
            Assert.Contains("EmpresaClienteContacto/Listar/" + empresa, _sitio.Pagina("Gestion/EmpresaCliente/Menu/" + empresa));
            _sitio.Pagina("Gestion/EmpresaCliente/Listar/" + empresa);
            // The company's client list shows the association Id returned by ClienteDeEmpresa.
            Assert.Equal(asociacion, (string)Filas("Gestion/EmpresaCliente/Listar/" + empresa).Single()["Id"]);
            Assert.Contains("Calle 1", _sitio.Pagina("Gestion/EmpresaCliente/Ver/" + asociacion));
            Assert.Equal(cliente, (string)Filas("Gestion/EmpresaCliente/ListarOpcionesPorEmpresa/" + empresa).Single()["Value"]);

            var ruta = "Gestion/EmpresaClienteContacto/";
            _sitio.Pagina(ruta + "Listar/" + empresa);
            Assert.Contains("value=\"" + cliente + "\"", _sitio.Pagina(ruta + "Crear/" + empresa));
            var contacto = Campos("EmpresaId", empresa, "ClienteId", cliente, "PrimerNombre", "Luis", "PrimerApellido", "Díaz", "Cargo", "Compras",
                "Correo", "luis@cliente.co", "Celular", "3001234567", "Mes", 13, "Dia", 5);
            // Mes 13 is refused; with Mes 3 the same fields are then accepted.
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_sitio.Enviar(ruta + "Crear/" + empresa, contacto)["message"]);
            contacto["Mes"] = "3";
            Exito(_sitio.Enviar(ruta + "Crear/" + empresa, contacto));
            var fila = Filas(ruta + "Listar/" + empresa, "clienteId", cliente).Single();
            Assert.Equal("Luis Díaz", (string)fila["NombreCompleto"]);
            Exito(_sitio.Enviar(ruta + "Editar/" + fila["Id"], Campos("Id", fila["Id"], "PrimerNombre", "Luisa", "PrimerApellido", "Díaz", "Cargo", "Compras",
                "Correo", "luis@cliente.co", "Celular", "3001234567", "Mes", 3, "Dia", 6)));
            // A contact created through the company page also appears in the client's contact list
            // filtered by empresaId.
            Assert.Equal("Luisa Díaz", (string)Filas("Gestion/ClienteContacto/Listar/" + cliente, "empresaId", empresa).Single()["NombreCompleto"]);

            Func<JArray> opciones = () => (JArray)_sitio.Json(_sitio.Post(ruta + "ListarOpciones", null, Campos("empresaId", empresa, "clienteId", cliente)))["data"];
            // Exactly one active contact is offered, and after deactivation none.
            Assert.Single(opciones());
            Exito((JObject)_sitio.Json(_sitio.Post(ruta + "CambiarEstado", null, Campos("Id", fila["Id"], "Estado", "false"))));
            Assert.Empty(opciones());
        }

        [Fact]
        public void PlanDeNegocioDelClienteSeCreaFiltraYEdita()
        {
            var d = ClienteDeEmpresa(_sitio);
            var (empresa, cliente) = (d[0], d[1]);
            // The cost center is inserted for the company so both plan pages offer it.
            var centro = Sitio.Sql("INSERT INTO EmpresaCentroCosto (EmpresaId, Nombre) VALUES (" + empresa + ", 'Creativo') RETURNING Id").Split('\n')[0];
            var ruta = "Gestion/EmpresaClientePlanNegocio/";
            Assert.Contains("value=\"" + centro + "\"", _sitio.Pagina(ruta + "Listar/" + empresa));
            Assert.Contains("value=\"" + cliente + "\"", _sitio.Pagina(ruta + "Crear/" + empresa));
            var plan = Campos("EmpresaId", empresa, "ClienteId", cliente, "CentroCostoId", centro, "Anio", 2018);
            var meses = new[] { "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio", "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre" };
            // Every month starts at 1000.
            foreach (var mes in meses) plan[mes] = "1000";
            // Success redirects (302 Found). Posting the same client, cost center and year again
            // returns the page with the duplicate message, HTML-encoded.
            Assert.Equal(System.Net.HttpStatusCode.Found, _sitio.Post(ruta + "Crear/" + empresa, null, plan).StatusCode);
            Assert.Contains("Ya existe un plan de negocio para ese cliente, centro de costo y a&#241;o.", _sitio.Post(ruta + "Crear/" + empresa, null, plan).Content.ReadAsStringAsync().Result);
            plan["Marzo"] = "2500.5";
            // Editar is posted to the company's URL with the same key fields; only Marzo has
            // changed.
            Assert.Equal(System.Net.HttpStatusCode.Found, _sitio.Post(ruta + "Editar/" + empresa, null, plan).StatusCode);
            plan["Anio"] = "2019";
            // Year 2019 with a non-numeric January is refused, so no 2019 plan exists afterwards.
            plan["Enero"] = "mil";
            Assert.Contains("El valor de cada mes debe ser un n&#250;mero.", _sitio.Post(ruta + "Crear/" + empresa, null, plan).Content.ReadAsStringAsync().Result);

            // This list reply is a bare JSON array, not an object with data.
            var fila = ((JArray)_sitio.Json(_sitio.Post(ruta + "Listar/" + empresa, null, Campos("ClienteId", cliente, "Anio", 2018)))).Single();
            // Marzo is listed with two decimals, so 2500.5 becomes "2500.50".
            Assert.Equal("2500.50", (string)fila["Marzo"]);
            Assert.Empty((JArray)_sitio.Json(_sitio.Post(ruta + "Listar/" + empresa, null, Campos("Anio", 2019))));
        }
    }
}
