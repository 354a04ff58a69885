/*
 * These tests drive the user-management screens over HTTP with an administrator session. That
 * session creates users, then grants own permissions, directors, traffic departments,
 * responsibilities, assignments, client products and approval hierarchies. Each step checks both
 * the success answer and the message for repeated or empty input. Rows the screens depend on are
 * seeded directly with Sitio.Sql, and results are read back through the listing endpoints or by
 * logging in as the new user. Usuario is the shared helper: it ties a fresh Persona and a role to
 * an account created from the page and returns its Id.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xunit;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Gestión: usuarios, sus permisos propios, directores y asignaciones.</summary>
    public class UsuariosTests
    {
        /// <summary>
        /// Session built with the parameterless Sitio constructor and used for every administrative
        /// request; xUnit creates a new class instance per fact, so each test gets its own.
        /// </summary>
        private readonly Sitio _admin = new Sitio();

        /// <summary>Una persona sin usuario (la página de personas la crea en PersonasTests).</summary>
        internal static string Persona(string nombre) =>
            Sitio.Sql("WITH p AS (INSERT INTO Persona (PrimerNombre, PrimerApellido, Documento) VALUES ('" + nombre + "', 'Prueba', '" + nombre + "') RETURNING Id) SELECT Id FROM p");

        /// <summary>Crea el usuario desde la página (rol sin permisos salvo que se indique) y devuelve su Id.</summary>
        internal static string Usuario(Sitio admin, string userName, string rolId = null)
        {
            // The persona's first name and document both equal the user name, so the creation page
            // lists it as "userName Prueba - userName", which the next assertion looks for.
            var persona = Persona(userName);
            // When no role Id is given, a role named after the user is inserted and no permissions
            // are attached to it here, so the user can log in but gets Forbidden on protected
            // pages.
            rolId = rolId ?? Sitio.Sql("WITH r AS (INSERT INTO Rol (Nombre) VALUES ('" + userName + "') RETURNING Id) SELECT Id FROM r");
            // The person has no user yet, so the creation page must offer it.
            Assert.Contains(userName + " Prueba - " + userName, admin.Pagina("Gestion/Usuario/Crear"));
            // Password and confirmation are identical, and EsDirector and HorasHombre are sent
            // explicitly as false.
            Exito(admin.Enviar("Gestion/Usuario/Crear", Campos("PersonaId", persona, "UserName", userName, "Password", "Clave1234*",
                "ConfirmarPassword", "Clave1234*", "RolId", rolId, "EsDirector", "false", "HorasHombre", "false")));
            // Listar filters by the user name, and Single fails the test unless exactly one row
            // matches.
            return (string)admin.Listar("Gestion/Usuario/Listar", userName).Single()["Id"];
        }

        /// <summary>
        /// A created user can log in, then is renamed and edited, and the listing and a fresh login
        /// reflect the changes.
        /// </summary>
        [Fact]
        public void UsuarioSeCreaIniciaSesionYSeEdita()
        {
            // Spaces are stripped because the value becomes a UserName.
            var nombre = Sitio.Unico("u").Replace(" ", "");
            var id = Usuario(_admin, nombre);
            // Building a Sitio with the new credentials is the login step; the instance is not
            // kept.
            new Sitio(nombre, "Clave1234*");
            // Once the persona has a user, the creation page no longer offers it.
            Assert.DoesNotContain(nombre + " Prueba", _admin.Pagina("Gestion/Usuario/Crear"));

            Assert.Contains("value=\"" + nombre + "\"", _admin.Pagina("Gestion/Usuario/Editar/" + id));
            // The edit appends "e" to the name, moves the user to role 1, and sets director and
            // HorasHombre to true and Estado to false; "Persona" carries an arbitrary value.
            Exito(_admin.Enviar("Gestion/Usuario/Editar/" + id, Campos("Id", id, "Persona", "x", "UserName", nombre + "e",
                "RolId", "1", "EsDirector", "true", "Estado", "false", "HorasHombre", "true")));
            var fila = _admin.Listar("Gestion/Usuario/Listar", nombre + "e").Single();
            // Role 1 is displayed as "Administrador", EsDirector true as "Sí", and Estado false as
            // "Inactivo".
            Assert.Equal(new[] { "Administrador", "Sí", "Inactivo" }, new[] { (string)fila["Rol"], (string)fila["EsDirector"], (string)fila["Estado"] });
            // A session built with null tries the renamed account with the unchanged password;
            // only a 200 OK status is checked.
            Assert.Equal(HttpStatusCode.OK, new Sitio(null).IniciarSesion(nombre + "e", "Clave1234*").StatusCode);
        }

        /// <summary>
        /// Three creations are refused, and each refusal is read from the JSON "message".
        /// </summary>
        [Fact]
        public void UsuarioRechazaPersonaONombreRepetidosYCampoVacio()
        {
            var nombre = Sitio.Unico("u").Replace(" ", "");
            // Role "1" is passed so no extra role row is inserted.
            Usuario(_admin, nombre, "1");
            var persona = Sitio.Sql("SELECT PersonaId FROM Usuario WHERE UserName = '" + nombre + "'");
            // Same PersonaId with a different name is refused because that person already has a
            // user.
            Assert.Equal("La persona ya tiene un usuario.", (string)_admin.Enviar("Gestion/Usuario/Crear", Campos("PersonaId", persona, "UserName", nombre + "x",
                "Password", "Clave1234*", "ConfirmarPassword", "Clave1234*", "RolId", "1", "EsDirector", "false"))["message"]);
            // A new person with the existing name in upper case is still refused, so the name
            // check ignores case.
            Assert.Equal("Ya existe un usuario con ese nombre de usuario.", (string)_admin.Enviar("Gestion/Usuario/Crear", Campos("PersonaId", Persona(nombre + "x"),
                "UserName", nombre.ToUpper(), "Password", "Clave1234*", "ConfirmarPassword", "Clave1234*", "RolId", "1", "EsDirector", "false"))["message"]);
            // An empty UserName gets the generic form-validation message, not a specific one.
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_admin.Enviar("Gestion/Usuario/Crear", Campos("PersonaId", Persona(nombre + "y"),
                "UserName", "", "Password", "Clave1234*", "ConfirmarPassword", "Clave1234*", "RolId", "1", "EsDirector", "false"))["message"]);
        }

        /// <summary>
        /// A permission granted to the user directly adds to the role's permissions, but only for
        /// sessions opened after the change.
        /// </summary>
        [Fact]
        public void PermisoPropioSeSumaAlRolEnElSiguienteInicioDeSesion()
        {
            var nombre = Sitio.Unico("u").Replace(" ", "");
            var id = Usuario(_admin, nombre);
            // The user's own role has no permissions, so listing countries is Forbidden.
            Assert.Equal(HttpStatusCode.Forbidden, new Sitio(nombre, "Clave1234*").Get("Parametrizacion/Pais/Listar").StatusCode);

            var ruta = "Gestion/UsuarioPermiso/";
            // The permission is looked up by its code; the same code comes back as the row's
            // Nombre at 75.
            var permiso = Sitio.Sql("SELECT Id FROM Permiso WHERE Codigo = 'PAR-PAIS_LISTAR'");
            Exito(_admin.Enviar(ruta + "Crear/" + id, Campos("UsuarioId", id, "PermisoId", permiso)));
            // Granting the same permission twice is refused.
            Assert.Equal("El usuario ya tiene ese permiso.", (string)_admin.Enviar(ruta + "Crear/" + id, Campos("UsuarioId", id, "PermisoId", permiso))["message"]);
            // A new login is needed to pick up the grant, so a fresh Sitio loads the page that was
            // Forbidden before.
            new Sitio(nombre, "Clave1234*").Pagina("Parametrizacion/Pais/Listar");

            var fila = _admin.Listar(ruta + "Listar/" + id, "").Single();
            Assert.Equal("PAR-PAIS_LISTAR", (string)fila["Nombre"]);
            // The edit is posted with the token taken from the user's permission listing page.
            Exito((JObject)_admin.Json(_admin.Post(ruta + "Editar", Sitio.Token(_admin.Pagina(ruta + "Listar/" + id)), Campos("Id", (string)fila["Id"], "Estado", "false"))));
            Assert.Equal("Inactivo", (string)_admin.Listar(ruta + "Listar/" + id, "").Single()["Estado"]);
            // With the own permission inactive, a new login is Forbidden again.
            Assert.Equal(HttpStatusCode.Forbidden, new Sitio(nombre, "Clave1234*").Get("Parametrizacion/Pais/Listar").StatusCode);
        }

        [Fact]
        public void DirectorSeAsignaSoloUnaVezYCambiaDeEstado()
        {
            // Both users get role "1"; the second one becomes the director.
            var usuario = Usuario(_admin, Sitio.Unico("u").Replace(" ", ""), "1");
            var nombreDirector = Sitio.Unico("d").Replace(" ", "");
            var director = Usuario(_admin, nombreDirector, "1");
            // The director flag is set in the database, not through the edit form.
            Sitio.Sql("UPDATE Usuario SET EsDirector = true WHERE Id = " + director);
            // A page length of 1000 keeps the new rows from being cut off by paging.
            var ofrecidos = (JArray)_admin.Json(_admin.Post("Gestion/Usuario/ListarNoAsignadosComoDirector/" + usuario, null, Campos("length", "1000")))["data"];
            Assert.Contains(ofrecidos, f => (string)f["Id"] == director);
            // A director must not appear among the non-director users.
            Assert.DoesNotContain((JArray)_admin.Json(_admin.Post("Gestion/Usuario/ListarNoDirectores", null, Campos("length", "1000")))["data"], f => (string)f["Id"] == director);

            var ruta = "Gestion/UsuarioDirector/";
            var token = Sitio.Token(_admin.Pagina(ruta + "Crear"));
            // A successful creation answers with a redirect (302 Found).
            Assert.Equal(HttpStatusCode.Found, _admin.Post(ruta + "Crear", token, Campos("UsuarioId", usuario, "UsuarioDirectorId", director)).StatusCode);
            // The repeat reuses the same token and gets back an HTML page whose text is
            // HTML-encoded, hence the decode before searching it.
            var repetido = _admin.Post(ruta + "Crear", token, Campos("UsuarioId", usuario, "UsuarioDirectorId", director)).Content.ReadAsStringAsync().Result;
            Assert.Contains("El usuario ya tiene asignado ese director.", WebUtility.HtmlDecode(repetido));
            // After assignment, the director is no longer offered for that user.
            Assert.DoesNotContain((JArray)_admin.Json(_admin.Post("Gestion/Usuario/ListarNoAsignadosComoDirector/" + usuario, null, Campos("length", "1000")))["data"], f => (string)f["Id"] == director);

            var fila = _admin.Listar(ruta + "Listar", nombreDirector).Single();
            Exito((JObject)_admin.Json(_admin.Post(ruta + "Editar", Sitio.Token(_admin.Pagina(ruta + "Listar")), Campos("Id", (string)fila["Id"], "Estado", "false"))));
            Assert.Equal("Inactivo", (string)_admin.Listar(ruta + "Listar", nombreDirector).Single()["Estado"]);
        }

        /// <summary>
        /// Posts the given name/value pairs without a token and returns the "data" array of the
        /// JSON answer.
        /// </summary>
        private JArray Filas(string ruta, params string[] campos) => (JArray)_admin.Json(_admin.Post(ruta, null, Campos(campos)))["data"];

        [Fact]
        public void DepartamentosResponsablesYAsignadosDelUsuario()
        {
            var nombre = Sitio.Unico("u").Replace(" ", "");
            var usuario = Usuario(_admin, nombre, "1");
            var asignado = Usuario(_admin, nombre + "a", "1");
            // The traffic department is seeded directly with a unique name.
            var departamento = Sitio.Sql("WITH d AS (INSERT INTO DepartamentoTrafico (Nombre) VALUES ('" + Sitio.Unico("Dep") + "') RETURNING Id) SELECT Id FROM d");

            var ruta = "Gestion/UsuarioDepartamento/";
            // DepartamentosTrafico can carry several Ids, which is why the repeat message speaks
            // of "alguno".
            Exito(_admin.Enviar(ruta + "Crear", Campos("UsuarioId", usuario, "DepartamentosTrafico", departamento)));
            Assert.Equal("El usuario ya pertenece a alguno de los departamentos.", (string)_admin.Enviar(ruta + "Crear", Campos("UsuarioId", usuario, "DepartamentosTrafico", departamento))["message"]);
            // The department is now the user's only active one.
            Assert.Equal(departamento, (string)Filas("Gestion/DepartamentoTrafico/ListarActivosPorUsuarioId/" + usuario).Single()["Id"]);
            // The search text is also the prefix of the second user's name, so the row is chosen
            // by exact UserName.
            var fila = _admin.Listar(ruta + "Listar", nombre).Single(f => (string)f["UserName"] == nombre);
            // Deactivating the membership removes the department from the user's active list, and
            // the next steps set Estado back to true.
            Exito((JObject)_admin.Json(_admin.Post(ruta + "Editar", Sitio.Token(_admin.Pagina(ruta + "Listar")), Campos("Id", (string)fila["Id"], "Estado", "false"))));
            Assert.Empty(Filas("Gestion/DepartamentoTrafico/ListarActivosPorUsuarioId/" + usuario));
            Exito((JObject)_admin.Json(_admin.Post(ruta + "Editar", Sitio.Token(_admin.Pagina(ruta + "Listar")), Campos("Id", (string)fila["Id"], "Estado", "true"))));

            ruta = "Gestion/UsuarioResponsable/";
            Exito(_admin.Enviar(ruta + "Crear", Campos("UsuarioId", usuario, "DepartamentosTrafico", departamento)));
            // Once the user is responsible for the department, it is no longer offered among the
            // non-responsible ones.
            Assert.DoesNotContain(Filas("Gestion/DepartamentoTrafico/ListarActivosFiltradoPorUsuarioNoResponsable/" + usuario, "length", "1000"), f => (string)f["Id"] == departamento);
            // Without any department, the post returns the form page containing the validation
            // text, not JSON.
            Assert.Contains("Debes diligenciar el formulario correctamente.", Sitio.Html(_admin.Post(ruta + "Crear", Sitio.Token(_admin.Pagina(ruta + "Crear")), Campos("UsuarioId", usuario))));
            Assert.Equal("Activo", (string)_admin.Listar(ruta + "Listar", nombre).Single()["Estado"]);

            ruta = "Gestion/UsuarioAsignado/";
            // Before assignment, the second user is offered under this user for the department.
            Assert.Contains(Filas("Gestion/Usuario/ListarNoAsignados", "id", departamento, "usuarioId", usuario, "length", "1000"), f => (string)f["Id"] == asignado);
            Exito(_admin.Enviar(ruta + "Crear", Campos("UsuarioId", usuario, "DepartamentoTraficoId", departamento, "AsignadosId", asignado)));
            Assert.Equal("Alguno de los usuarios ya está asignado al usuario en ese departamento.",
                (string)_admin.Enviar(ruta + "Crear", Campos("UsuarioId", usuario, "DepartamentoTraficoId", departamento, "AsignadosId", asignado))["message"]);
            // An empty department Id gets the generic validation message.
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_admin.Enviar(ruta + "Crear", Campos("UsuarioId", usuario, "DepartamentoTraficoId", "", "AsignadosId", asignado))["message"]);
            Assert.DoesNotContain(Filas("Gestion/Usuario/ListarNoAsignados", "id", departamento, "usuarioId", usuario, "length", "1000"), f => (string)f["Id"] == asignado);
            // The assignment row is found by the assigned user's name and shows it in
            // UserNameAsignado.
            fila = _admin.Listar(ruta + "Listar", nombre + "a").Single();
            Assert.Equal(nombre + "a", (string)fila["UserNameAsignado"]);
            Exito((JObject)_admin.Json(_admin.Post(ruta + "Editar", Sitio.Token(_admin.Pagina(ruta + "Listar")), Campos("Id", (string)fila["Id"], "Estado", "false"))));
            Assert.Equal("Inactivo", (string)_admin.Listar(ruta + "Listar", nombre + "a").Single()["Estado"]);
        }

        [Fact]
        public void ClientesYProductosDelUsuario()
        {
            // ContextoTrafico supplies related Empresa, Cliente and Producto Ids used by every
            // step.
            var t = new ContextoTrafico();
            var nombre = Sitio.Unico("u").Replace(" ", "");
            var usuario = Usuario(_admin, nombre, "1");
            // No clients are listed until the user is linked to a company.
            Assert.Empty(Filas("Gestion/UsuarioCliente/ListarClientes/" + usuario));
            // Linking the user to the company in the database makes that company's client, and its
            // product, appear in the next two lists.
            Sitio.Sql("INSERT INTO UsuarioEmpresa (UsuarioId, EmpresaId) VALUES (" + usuario + ", " + t.Empresa + ")");
            Assert.Equal(t.Cliente, (string)Filas("Gestion/UsuarioCliente/ListarClientes/" + usuario).Single()["Id"]);
            Assert.Equal(t.Producto, (string)Filas("Gestion/UsuarioCliente/ListarProductos/" + t.Cliente).Single()["Id"]);

            var ruta = "Gestion/UsuarioCliente/";
            Exito(_admin.Enviar(ruta + "Crear", Campos("UsuarioId", usuario, "ClienteId", t.Cliente, "Productos", t.Producto)));
            Assert.Equal("Alguno de los productos ya está asignado al usuario.", (string)_admin.Enviar(ruta + "Crear", Campos("UsuarioId", usuario, "ClienteId", t.Cliente, "Productos", t.Producto))["message"]);
            // A second ContextoTrafico yields a client that does not own the product, so the
            // product is refused.
            Assert.Equal("Alguno de los productos no es del cliente.", (string)_admin.Enviar(ruta + "Crear", Campos("UsuarioId", usuario, "ClienteId", new ContextoTrafico().Cliente, "Productos", t.Producto))["message"]);
            // Without Productos, the post returns the form page with the validation text.
            Assert.Contains("Debes diligenciar el formulario correctamente.", Sitio.Html(_admin.Post(ruta + "Crear", Sitio.Token(_admin.Pagina(ruta + "Crear")), Campos("UsuarioId", usuario, "ClienteId", t.Cliente))));
            var fila = _admin.Listar(ruta + "Listar", nombre).Single();
            Exito((JObject)_admin.Json(_admin.Post(ruta + "Editar", Sitio.Token(_admin.Pagina(ruta + "Listar")), Campos("Id", (string)fila["Id"], "Estado", "false"))));
            Assert.Equal("Inactivo", (string)_admin.Listar(ruta + "Listar", nombre).Single()["Estado"]);

            // The option endpoints return "Value" entries: products for the company and client,
            // and clients for the company.
            var opciones = (JObject)_admin.Json(_admin.Post(ruta + "ListarOpcionesProductoPorEmpresaYCliente", null, Campos("empresaId", t.Empresa, "clienteId", t.Cliente)));
            Assert.Equal(t.Producto, (string)opciones["data"].Single()["Value"]);
            Assert.Equal(t.Cliente, (string)((JObject)_admin.Json(_admin.Post(ruta + "ListarOpcionesPorEmpresa", null, Campos("empresaId", t.Empresa))))["data"].Single()["Value"]);
        }

        [Fact]
        public void JerarquiaDeAprobacionPorEmpresaConSusGrupos()
        {
            var nombre = Sitio.Unico("Empresa");
            // Both companies share the base name, so one search at 184 matches both.
            var empresas = new[] { nombre, nombre + " B" }.Select(n => Sitio.Sql("WITH e AS (INSERT INTO Empresa (NombreComercial) VALUES ('" + n + "') RETURNING Id) SELECT Id FROM e")).ToArray();
            var aprobador = Usuario(_admin, Sitio.Unico("u").Replace(" ", ""), "1");
            var ruta = "Gestion/JerarquiaAprobacion/";
            // Every request uses approval type 5, and the menu must link to its listing.
            Assert.Contains(ruta + "Listar/5", _admin.Pagina(ruta + "Menu"));
            Assert.Contains("Agregar grupo", _admin.Pagina(ruta + "Crear/5"));
            // CrearGrupo returns the template for one group, with __i__ in place of the index.
            Assert.Contains("Grupos[__i__].Usuarios", _admin.Pagina(ruta + "CrearGrupo/5"));
            // Fields for one group at index 0, with the aprobador as its only user.
            var grupo = new[] { global::SelraVia.Tests.Campos.Par("Grupos[0].Orden", 1), global::SelraVia.Tests.Campos.Par("Grupos[0].Grupo", "Gerencia"), global::SelraVia.Tests.Campos.Par("Grupos[0].PosicionRentabilidadId", 1), global::SelraVia.Tests.Campos.Par("Grupos[0].Usuarios", aprobador) };
            var crear = Campos("JerarquiaAprobacionTipoId", "5", "Empresas", empresas[0], "PorcentajeRentabilidad", "12");
            // Without groups, creation is refused.
            Assert.Equal("Debe agregar al menos un grupo, cada uno con nombre y usuarios.", (string)_admin.Enviar(ruta + "Crear/5", crear)["message"]);
            // The appended Empresas pair submits both companies, so one creation yields the two
            // rows counted at 185.
            Exito(_admin.Enviar(ruta + "Crear/5", crear, grupo.Append(global::SelraVia.Tests.Campos.Par("Empresas", empresas[1])).ToArray()));
            // Reposting for the first company collides with the hierarchy just created for it.
            Assert.Equal("Ya existe una jerarquía de aprobación de ese tipo para alguna de las combinaciones.", (string)_admin.Enviar(ruta + "Crear/5", crear, grupo)["message"]);

            _admin.Pagina(ruta + "Listar/5");
            var filas = (JArray)_admin.Json(_admin.Post(ruta + "Listar", null, Campos("jerarquiaAprobacionTipoId", "5", "search.value", nombre)))["data"];
            Assert.Equal(2, filas.Count);
            // The exact name selects the first company's row rather than the one ending in " B".
            var id = (string)filas.Single(f => (string)f["Empresa"] == nombre)["Id"];
            Assert.Contains("value=\"Gerencia\"", _admin.Pagina(ruta + "Editar/" + id));
            // The edit sets profitability from 12 to 20 and sends two groups: Gerencia keeps one
            // user, and Dirección gets the aprobador plus user 1. That gives the counts 1 and 2
            // checked at 191.
            Exito(_admin.Enviar(ruta + "Editar/" + id, Campos("Id", id, "JerarquiaAprobacionTipoId", "5", "PorcentajeRentabilidad", "20"), grupo.Concat(new[] {
                global::SelraVia.Tests.Campos.Par("Grupos[1].Orden", 2), global::SelraVia.Tests.Campos.Par("Grupos[1].Grupo", "Dirección"), global::SelraVia.Tests.Campos.Par("Grupos[1].Usuarios", aprobador), global::SelraVia.Tests.Campos.Par("Grupos[1].Usuarios", 1) }).ToArray()));
            var grupos = (JArray)_admin.Json(_admin.Post(ruta + "ListarGrupos", null, Campos("jerarquiaAprobacionId", id)))["data"];
            // The sequence assertion also requires Gerencia to come before Dirección.
            Assert.Equal(new[] { "Gerencia:1", "Dirección:2" }, grupos.Select(g => (string)g["Grupo"] + ":" + ((JArray)g["Usuarios"]).Count));
            // CambiarEstado is posted without a token.
            Exito((JObject)_admin.Json(_admin.Post(ruta + "CambiarEstado", null, Campos("Id", id, "Estado", "false"))));
            var fila = ((JArray)_admin.Json(_admin.Post(ruta + "Listar", null, Campos("jerarquiaAprobacionTipoId", "5", "search.value", nombre)))["data"]).Single(f => (string)f["Id"] == id);
            // The row shows the edited profitability, 20, and Estado false as "Inactivo".
            Assert.Equal(new[] { "20", "Inactivo" }, new[] { (string)fila["Rentabilidad"], (string)fila["Estado"] });
        }
    }
}
