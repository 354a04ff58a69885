/*
 * Integration tests that drive the management screens over HTTP and check what the server answers:
 * the company rate sheet with its group, subgroup and item levels, the client rate groups and
 * client rates, the company-client rates, and the general budget with its own groups and items.
 * Each test builds its data through the site's forms, inserting rows with SQL only where no form
 * is used, and reads results back through list, option and query endpoints. The helpers chain:
 * EmpresaConImpuesto supplies a company and a tax, GrupoSubGrupoItem builds on them, and
 * PresupuestoGeneral builds a whole budget that the last two tests extend. Names come from
 * Sitio.Unico so repeated runs do not collide on the duplicate-name checks.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Xunit;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Gestión: tarifario de la empresa, grupos tarifarios de clientes y grupos/ítems del presupuesto general.</summary>
    public class TarifarioTests
    {
        /// <summary>
        /// xUnit creates a new instance of the test class for each fact, so every test gets its own
        /// Sitio and no client state carries over between tests.
        /// </summary>
        private readonly Sitio _sitio = new Sitio();

        /// <summary>Envía un formulario que responde con su vista parcial; devuelve el HTML con sus mensajes.</summary>
        private string EnviarHtml(string ruta, Dictionary<string, string> campos)
        {
            // The form page is fetched first so its token can be posted back. A form endpoint
            // answers 200 even when it rejects the input, and the outcome is read from the message
            // text in the returned partial view.
            var respuesta = _sitio.Post(ruta, Sitio.Token(_sitio.Pagina(ruta)), campos);
            Assert.Equal(HttpStatusCode.OK, respuesta.StatusCode);
            // The HTML is decoded so that messages with accents, such as "Ítem creado
            // correctamente.", match the plain strings in the assertions.
            return WebUtility.HtmlDecode(respuesta.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Posts without a token and parses the JSON answer. When no fields are given it sends an
        /// empty field set.
        /// </summary>
        private JToken PostJson(string ruta, Dictionary<string, string> campos = null) => _sitio.Json(_sitio.Post(ruta, null, campos ?? Campos()));

        /// <summary>Una empresa con su país y un impuesto de ese país: (empresa, impuesto).</summary>
        private static (string, string) EmpresaConImpuesto()
        {
            // The method is static, so it cannot use the instance field and opens its own Sitio to
            // create the company.
            var empresa = GestionEmpresasTests.CrearEmpresa(new Sitio(), Sitio.Unico("Empresa"));
            var pais = Sitio.Sql("SELECT PaisId FROM Empresa WHERE Id = " + empresa);
            // The tax gets the company's country so that it is offered in that company's item
            // form. Only the first line of the SQL output, the returned Id, is kept.
            var impuesto = Sitio.Sql("INSERT INTO Impuesto (Nombre, PaisId, TipoImpuestoId, Porcentaje) VALUES ('IVA', " + pais + ", 1, 19) RETURNING Id").Split('\n')[0];
            return (empresa, impuesto);
        }

        /// <summary>Grupo, subgrupo e ítem de la empresa creados por sus formularios: (grupo, subgrupo, ítem).</summary>
        private (string, string, string) GrupoSubGrupoItem(string empresa, string impuesto)
        {
            var r = "Gestion/Tarifario/";
            Assert.Contains("Grupo creado correctamente.", EnviarHtml(r + "CrearGrupo/" + empresa, Campos("Nombre", "Impresos")));
            var grupo = (string)_sitio.Listar(r + "ListarGrupo/" + empresa, "Impresos").Single()["Id"];
            // The new group must be listed as an option in the subgroup form before that form is
            // submitted.
            Assert.Contains("value=\"" + grupo + "\"", _sitio.Pagina(r + "CrearSubGrupo/" + empresa));
            // The create form sends the group id under the field NombreGrupo, not GrupoId.
            Assert.Contains("Subgrupo creado correctamente.", EnviarHtml(r + "CrearSubGrupo/" + empresa, Campos("NombreGrupo", grupo, "SubNombre", "Volantes")));
            var subgrupo = (string)_sitio.Listar(r + "ListarSubGrupo/" + empresa, "Volantes").Single()["Id"];
            Assert.Contains("value=\"" + impuesto + "\"", _sitio.Pagina(r + "CrearItem/" + empresa));
            // CrearItem takes the group and subgroup ids in NombreGrupo and SubNombre, while
            // EditarItem takes them in GrupoId and SubGrupoId.
            Assert.Contains("Ítem creado correctamente.", EnviarHtml(r + "CrearItem/" + empresa, Campos("GesEmpresaId", empresa, "NombreGrupo", grupo,
                "SubNombre", subgrupo, "Item", "Volante carta", "Tarifas", "Millar", "Impuesto", impuesto, "Valor", "150000", "Volumen", "10", "DescuentosAdicionales", "5%")));
            var item = (string)_sitio.Listar(r + "ListarItem/" + empresa, "Volante carta").Single()["Id"];
            return (grupo, subgrupo, item);
        }

        [Fact]
        public void TarifarioGrupoRechazaRepetidoYVacioYSeEdita()
        {
            var (empresa, _) = EmpresaConImpuesto();
            var r = "Gestion/Tarifario/";
            // Checks that the rate sheet menu links to the company's group list and that the
            // company menu links to the rate sheet.
            Assert.Contains("ListarGrupo/" + empresa, _sitio.Pagina(r + "Menu/" + empresa));
            Assert.Contains("Tarifario/Menu/" + empresa, _sitio.Pagina("Gestion/Empresa/Menu/" + empresa));
            Assert.Contains("Grupo creado correctamente.", EnviarHtml(r + "CrearGrupo/" + empresa, Campos("Nombre", "Digital")));
            // The name check ignores case: "DIGITAL" clashes with the existing "Digital".
            Assert.Contains("Ya existe un grupo con ese nombre en el tarifario.", EnviarHtml(r + "CrearGrupo/" + empresa, Campos("Nombre", "DIGITAL")));
            Assert.Contains("Debes diligenciar el formulario correctamente.", EnviarHtml(r + "CrearGrupo/" + empresa, Campos("Nombre", "")));
            var id = (string)_sitio.Listar(r + "ListarGrupo/" + empresa, "Digital").Single()["Id"];
            // The edit post sends the Id and EmpresaId along with the new name.
            Assert.Contains("Grupo editado correctamente.", EnviarHtml(r + "EditarGrupo/" + id, Campos("Id", id, "EmpresaId", empresa, "Nombre", "Digital y redes")));
            // The search term "redes" matches only the edited name, so exactly one option with
            // that label comes back.
            var opciones = PostJson(r + "ListarGrupoPorEmpresa/" + empresa, Campos("term", "redes"))["data"];
            Assert.Equal("Digital y redes", (string)opciones.Single()["Label"]);
        }

        [Fact]
        public void TarifarioSubGrupoEItemSeCreanEditanYConsultan()
        {
            var (empresa, impuesto) = EmpresaConImpuesto();
            var (grupo, subgrupo, item) = GrupoSubGrupoItem(empresa, impuesto);
            var r = "Gestion/Tarifario/";
            // This endpoint returns a bare JSON array rather than an object with a data property,
            // hence the cast to JArray.
            Assert.Equal("Volantes", (string)((JArray)PostJson(r + "ListaSubgruposPorGrupos/" + grupo)).Single()["Text"]);
            Assert.Contains("Subgrupo editado correctamente.", EnviarHtml(r + "EditarSubGrupo/" + subgrupo, Campos("Id", subgrupo, "EmpresaId", empresa, "NombreGrupo", grupo, "SubNombre", "Volantes color")));
            // The item edit form must show the item's subgroup as the selected option.
            Assert.Contains("selected=\"selected\" value=\"" + subgrupo + "\"", _sitio.Pagina(r + "EditarItem/" + item));
            Assert.Contains("Ítem editado correctamente.", EnviarHtml(r + "EditarItem/" + item, Campos("Id", item, "GesEmpresaId", empresa, "GrupoId", grupo, "SubGrupoId", subgrupo,
                "Item", "Volante carta", "Tarifa", "Unidad", "Impuesto", impuesto, "Valor", "200", "Volumen", "20", "DescuentosAdicionales", "0")));
            var fila = _sitio.Listar(r + "ListarItem/" + empresa, "Volante carta").Single();
            Assert.Equal("Volantes color", (string)fila["SubNombre"]);
            Assert.Equal("IVA", (string)fila["Impuesto"]);
            var consulta = PostJson(r + "ConsultarItemPorId/" + item)["data"];
            // ConsultarItemPorId must reflect the edit: the rate becomes Unidad and the value 200.
            Assert.Equal(("Unidad", "200"), ((string)consulta["Tarifa"], (string)consulta["Valor"]));
            // ListarItemPorGrupo filters by term, and "carta" matches only this item.
            Assert.Equal(item, (string)PostJson(r + "ListarItemPorGrupo/" + grupo, Campos("term", "carta"))["data"].Single()["Id"]);
        }

        [Fact]
        public void TarifarioEliminaSoloLoQueNadieUsaYCargaLaTarifaDelProveedorPorCantidad()
        {
            var (empresa, impuesto) = EmpresaConImpuesto();
            var (grupo, subgrupo, item) = GrupoSubGrupoItem(empresa, impuesto);
            var r = "Gestion/Tarifario/";
            var proveedor = (string)ProveedoresTests.Proveedor(_sitio, ProveedoresTests.Empresa().Split(','))["Id"];
            var cliente = ClientesTests.Cliente(_sitio);
            // Three supplier rates for the item. Two have no client, for quantities 1–100 at 1200
            // and 101–1000 at 1000. One is for this client, for 1–1000 at 900.
            Sitio.Sql("INSERT INTO TarifarioItemProveedor (TarifarioItemId, ProveedorId, ClienteId, Minimo, Maximo, Valor, Volumen) VALUES (" +
                item + ", " + proveedor + ", NULL, 1, 100, 1200, 2), (" + item + ", " + proveedor + ", NULL, 101, 1000, 1000, 3), (" + item + ", " + proveedor + ", " + cliente + ", 1, 1000, 900, 1)");

            // All three rows belong to the same supplier, so it is listed only once.
            Assert.Equal(proveedor, (string)PostJson(r + "ListarProveedoresPorTarifario/" + item)["data"].Single()["Value"]);
            var tarifa = Campos("proveedorId", proveedor, "tarifarioId", item, "cantidad", "150", "clienteId", cliente);
            // CargarTarifa is expected to pick the row with no client whose range holds the
            // quantity: 150 falls in 101–1000, so the value is 1000.
            Assert.Equal(1000d, (double)PostJson(r + "CargarTarifa", tarifa)["data"]["Valor"]);
            // CargarTarifaExterna with the same fields is expected to return the client's own
            // rate, 900.
            Assert.Equal(900d, (double)PostJson(r + "CargarTarifaExterna", tarifa)["data"]["Valor"]);
            tarifa["cantidad"] = "5000";
            // A quantity of 5000 is outside every range, so a message comes back instead of a
            // value.
            Assert.Equal("El proveedor no tiene tarifa para esa cantidad.", (string)PostJson(r + "CargarTarifa", tarifa)["message"]);

            // One token, taken from the group list page, is reused for every delete post below.
            var token = Sitio.Token(_sitio.Pagina(r + "ListarGrupo/" + empresa));
            var rechazo = _sitio.Post(r + "EliminarGrupo/" + grupo, token, Campos());
            Assert.Equal(HttpStatusCode.InternalServerError, rechazo.StatusCode);
            // The rate sheet reports a refused delete as HTTP 500, with the reason in the status
            // line's reason phrase rather than in the body.
            Assert.Equal("No se puede eliminar el grupo porque tiene subgrupos.", rechazo.ReasonPhrase);
            // The item cannot be deleted while supplier rate rows still point to it.
            Assert.Equal(HttpStatusCode.InternalServerError, _sitio.Post(r + "EliminarItem/" + item, token, Campos()).StatusCode);
            Sitio.Sql("DELETE FROM TarifarioItemProveedor WHERE TarifarioItemId = " + item);
            // Deletion runs child first, item then subgroup then group, because each parent
            // refuses deletion while it still has children. Each successful delete returns the
            // deleted Id.
            foreach (var (accion, id) in new[] { ("EliminarItem/", item), ("EliminarSubGrupo/", subgrupo), ("EliminarGrupo/", grupo) })
                Assert.Equal(id, (string)_sitio.Json(_sitio.Post(r + accion + id, token, Campos()))["Id"]);
            // With an empty filter the list returns every group of the company, so an empty result
            // means the company has none left.
            Assert.Empty(_sitio.Listar(r + "ListarGrupo/" + empresa, ""));
        }

        [Fact]
        public void ClienteGrupoTarifario()
        {
            var r = "Gestion/ClienteGrupoTarifario/";
            var nombre = Sitio.Unico("Grupo");
            Exito(_sitio.Enviar(r + "Crear", Campos("Nombre", nombre)));
            // The uppercased name clashes with the existing one, so the duplicate check ignores
            // case.
            Assert.Equal("Ya existe un grupo tarifario con ese nombre.", (string)_sitio.Enviar(r + "Crear", Campos("Nombre", nombre.ToUpper()))["message"]);
            // The three-letter name "abc" is rejected by form validation.
            Assert.Equal("Debe diligenciar el formulario correctamente.", (string)_sitio.Enviar(r + "Crear", Campos("Nombre", "abc"))["message"]);
            var id = (string)_sitio.Listar(r + "Listar", nombre).Single()["Id"];
            Exito(_sitio.Enviar(r + "Editar/" + id, Campos("Id", id, "Nombre", nombre + " E", "Estado", "false")));
            // Posting Estado "false" makes the list show the group as Inactivo.
            Assert.Equal("Inactivo", (string)_sitio.Listar(r + "Listar", nombre + " E").Single()["Estado"]);
        }

        [Fact]
        public void ClienteTarifarioSeCreaEditaYCambiaDeEstado()
        {
            var cliente = ClientesTests.Cliente(_sitio);
            var grupo = Sitio.Unico("Grupo");
            Exito(_sitio.Enviar("Gestion/ClienteGrupoTarifario/Crear", Campos("Nombre", grupo)));
            var grupoId = (string)_sitio.Listar("Gestion/ClienteGrupoTarifario/Listar", grupo).Single()["Id"];
            var r = "Gestion/ClienteTarifario/";
            // The client list page must point its data-ver attribute at the client rate list.
            Assert.Contains("data-ver=\"/Gestion/ClienteTarifario/Listar\"", _sitio.Pagina(r + "ListarClientes"));
            // The client rate form must offer the newly created rate group.
            Assert.Contains("value=\"" + grupoId + "\"", _sitio.Pagina(r + "Crear/" + cliente));
            Exito(_sitio.Enviar(r + "Crear/" + cliente, Campos("ClienteId", cliente, "Nombre", "Hora creativa", "Tarifa", "85000.5", "GrupoTarifarioId", grupoId)));
            // The duplicate check for rates is per client and ignores case.
            Assert.Equal("Ya existe una tarifa con ese nombre para el cliente.",
                (string)_sitio.Enviar(r + "Crear/" + cliente, Campos("ClienteId", cliente, "Nombre", "HORA CREATIVA", "Tarifa", "1", "GrupoTarifarioId", grupoId))["message"]);
            Assert.Equal("Debe diligenciar el formulario correctamente.",
                (string)_sitio.Enviar(r + "Crear/" + cliente, Campos("ClienteId", cliente, "Nombre", "", "Tarifa", "1", "GrupoTarifarioId", grupoId))["message"]);
            var id = (string)_sitio.Listar(r + "Listar/" + cliente, "Hora creativa").Single()["Id"];
            Exito(_sitio.Enviar(r + "Editar/" + id, Campos("Id", id, "ClienteId", cliente, "Nombre", "Hora senior", "Tarifa", "95000", "GrupoTarifarioId", grupoId)));
            // The state changes through a GET with estado in the query string, and the response
            // returns the rate's Id.
            Assert.Equal(id, (string)_sitio.Json(_sitio.Get(r + "CambiarEstado/" + id + "?estado=false"))["Id"]);
            var fila = _sitio.Listar(r + "Listar/" + cliente, "Hora senior").Single();
            // The list shows the group by name, not by Id, together with the edited rate and the
            // inactive state.
            Assert.Equal((95000m, false, grupo), ((decimal)fila["Tarifa"], (bool)fila["Estado"], (string)fila["GrupoTarifario"]));
            // The rate comes back as a string with '.' as the decimal separator, so it is parsed
            // with the invariant culture.
            Assert.Equal(95000m, decimal.Parse((string)PostJson(r + "ConsultarItemPorId/" + id)["data"]["Tarifa"], CultureInfo.InvariantCulture));
        }

        [Fact]
        public void EmpresaClienteTarifarioOfreceLosClientesDeLaEmpresa()
        {
            var (empresa, _) = EmpresaConImpuesto();
            var cliente = ClientesTests.Cliente(_sitio);
            var r = "Gestion/EmpresaClienteTarifario/";
            // The client is not offered until it is linked to the company in EmpresaCliente. The
            // insert below creates that link, and the option then appears.
            Assert.DoesNotContain("<option value=\"" + cliente + "\"", _sitio.Pagina(r + "Crear/" + empresa));
            Sitio.Sql("INSERT INTO EmpresaCliente (EmpresaId, ClienteId, Identificador) VALUES (" + empresa + ", " + cliente + ", 'A1')");
            Assert.Contains("<option value=\"" + cliente + "\"", _sitio.Pagina(r + "Crear/" + empresa));
            Assert.Contains("Tarifa creada correctamente.", EnviarHtml(r + "Crear/" + empresa, Campos("ClienteId", cliente, "Nombre", "Fee mensual", "Tarifa", "1500000")));
            Assert.Contains("Ya existe una tarifa con ese nombre para el cliente en la empresa.",
                EnviarHtml(r + "Crear/" + empresa, Campos("ClienteId", cliente, "Nombre", "FEE MENSUAL", "Tarifa", "1")));
            // A rate that is not a number fails validation.
            Assert.Contains("Debes diligenciar el formulario correctamente.", EnviarHtml(r + "Crear/" + empresa, Campos("ClienteId", cliente, "Nombre", "Otra", "Tarifa", "abc")));
            Assert.Equal(1500000, (int)_sitio.Listar(r + "Listar/" + empresa, "Fee mensual").Single()["Tarifa"]);
        }

        [Fact]
        public void PresupuestoGeneralGruposEItems()
        {
            var r = "Gestion/PresupuestoGeneralTarifario/";
            Assert.Contains("ListarGrupo", _sitio.Pagina(r + "Menu"));
            var grupo = Sitio.Unico("Ingresos");
            Exito(_sitio.Enviar(r + "CrearGrupo", Campos("Nombre", grupo, "Tipo", "Ingreso")));
            // The uppercased name clashes with the existing group, so this check also ignores
            // case.
            Assert.Equal("Ya existe un grupo con ese nombre.", (string)_sitio.Enviar(r + "CrearGrupo", Campos("Nombre", grupo.ToUpper(), "Tipo", "Ingreso"))["message"]);
            // An empty Tipo fails validation even though the name is new.
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_sitio.Enviar(r + "CrearGrupo", Campos("Nombre", grupo + "x", "Tipo", ""))["message"]);
            // The group list is filtered through the search.value field of the post.
            var id = (string)_sitio.Json(_sitio.Post(r + "ListarGrupo", null, Campos("search.value", grupo)))["data"].Single()["Id"];
            Exito(_sitio.Enviar(r + "EditarGrupo/" + id, Campos("Id", id, "Nombre", grupo + " E")));
            Assert.Contains(PostJson(r + "ListarOpcionesGrupo")["data"], o => (string)o["Text"] == grupo + " E");

            Assert.Contains("value=\"" + id + "\"", _sitio.Pagina(r + "CrearItem"));
            Exito(_sitio.Enviar(r + "CrearItem", Campos("GrupoId", id, "Nombre", "Fee")));
            var item = PostJson(r + "ListarItem", Campos("search.value", grupo)).SelectToken("data").Single();
            // The item has no Tipo field of its own and is listed with the Tipo of its group,
            // Ingreso.
            Assert.Equal(("Fee", "Ingreso"), ((string)item["Nombre"], (string)item["Tipo"]));
            Exito(_sitio.Enviar(r + "EditarItem/" + item["Id"], Campos("Id", (string)item["Id"], "GrupoId", id, "Nombre", "Fee mensual")));
            // Unlike the rate sheet, this controller reports a refused delete as a JSON message,
            // not as an HTTP error.
            Assert.Equal("No se puede eliminar el grupo porque tiene ítems.", (string)PostJson(r + "EliminarGrupo/" + id)["message"]);
            Exito((JObject)PostJson(r + "EliminarItem/" + item["Id"]));
            Exito((JObject)PostJson(r + "EliminarGrupo/" + id));
        }
        /// <summary>Un presupuesto general creado por su página para una empresa asignada al administrador, con dos ítems de un grupo nuevo: (presupuesto, ítem1, ítem2).</summary>
        private (string, string, string) PresupuestoGeneral()
        {
            var (empresa, _) = EmpresaConImpuesto();
            // Links the admin user to the new company so that the company is offered in the
            // budget's create form.
            Sitio.Sql("INSERT INTO UsuarioEmpresa (UsuarioId, EmpresaId) SELECT Id, " + empresa + " FROM Usuario WHERE UserName = 'admin'");
            var t = "Gestion/PresupuestoGeneralTarifario/";
            var grupo = Sitio.Unico("Grupo");
            Exito(_sitio.Enviar(t + "CrearGrupo", Campos("Nombre", grupo, "Tipo", "Ingreso")));
            var grupoId = (string)PostJson(t + "ListarGrupo", Campos("search.value", grupo))["data"].Single()["Id"];
            Exito(_sitio.Enviar(t + "CrearItem", Campos("GrupoId", grupoId, "Nombre", "Fee")));
            Exito(_sitio.Enviar(t + "CrearItem", Campos("GrupoId", grupoId, "Nombre", "Comisiones")));
            // Sorting by name puts Comisiones in items[0] and Fee in items[1].
            var items = PostJson(t + "ListarItem", Campos("search.value", grupo))["data"].OrderBy(i => (string)i["Nombre"]).Select(i => (string)i["Id"]).ToArray();

            var r = "Gestion/PresupuestoGeneral/";
            Assert.Contains("PresupuestoGeneralTarifario/Menu", _sitio.Pagina(r + "Menu"));
            Assert.Contains("PresupuestoGeneral/Menu", _sitio.Pagina("Gestion/Menu"));
            Assert.Contains("value=\"" + empresa + "\"", _sitio.Pagina(r + "Crear"));
            var anio = Campos("anio", "2026", "EmpresaId", empresa);
            // The year check must be false before creation and true after it.
            Assert.False((bool)PostJson(r + "ExistePresupuestoPorAnio", anio)["data"]);
            // The budget is created with only one item, Fee (items[1]), bound through indexed
            // Items[0] fields. Comisiones is left out so that the next test can add it.
            Exito(_sitio.Enviar(r + "Crear", Campos("Anio", "2026", "EmpresaId", empresa, "Items[0].Id", items[1], "Items[0].ValorMes", "1234567.89")));
            Assert.True((bool)PostJson(r + "ExistePresupuestoPorAnio", anio)["data"]);
            // A second budget for the same company and year is refused.
            Assert.Equal("Ya existe un presupuesto general de la empresa para ese año.", (string)_sitio.Enviar(r + "Crear", Campos("Anio", "2026", "EmpresaId", empresa))["message"]);
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_sitio.Enviar(r + "Crear", Campos("Anio", "2026", "EmpresaId", ""))["message"]);
            // The budget list is filtered by the company's commercial name, which is read from the
            // database.
            var nombre = Sitio.Sql("SELECT NombreComercial FROM Empresa WHERE Id = " + empresa);
            var id = (string)_sitio.Listar(r + "Listar", nombre).Single()["Id"];
            // Returns the budget, then Fee, then Comisiones.
            return (id, items[1], items[0]);
        }

        [Fact]
        public void PresupuestoGeneralSeParametrizaConPorcentajesPorEmpresa()
        {
            var (id, fee, comisiones) = PresupuestoGeneral();
            var r = "Gestion/PresupuestoGeneral/";
            // Two more companies are created, and their taxes are discarded.
            var ((e1, _), (e2, _)) = (EmpresaConImpuesto(), EmpresaConImpuesto());
            Assert.Contains(PostJson(r + "ListaEmpresas")["data"], e => (string)e["Id"] == e1);
            Assert.Contains("Adicionar", _sitio.Pagina(r + "Parametrizar/" + id));
            Exito(_sitio.Enviar(r + "AdicionarItem?PresupuestoGeneralId=" + id, Campos("PresupuestoGeneralId", id, "ItemId", comisiones, "ValorMes", "1234567.89")));
            // Adding an item that is already in the budget is refused.
            Assert.Equal("El ítem ya está en el presupuesto general.",
                (string)_sitio.Enviar(r + "AdicionarItem?PresupuestoGeneralId=" + id, Campos("PresupuestoGeneralId", id, "ItemId", comisiones, "ValorMes", "1"))["message"]);
            // Builds the percentage form for Fee across both companies: the first is fixed at 60
            // and the second is given by the argument.
            Func<string, Dictionary<string, string>> porcentajes = segundo => Campos("PresupuestoGeneralId", id, "Empresas[0].Id", e1, "Empresas[0].ItemId", fee,
                "Empresas[0].Porcentaje", "60", "Empresas[1].Id", e2, "Empresas[1].ItemId", fee, "Empresas[1].Porcentaje", segundo);
            // 60 + 41 = 101 goes over 100, so it is rejected, while 60 + 40 = 100 on the next line
            // is accepted.
            Assert.Equal("La suma de los porcentajes de un ítem no puede superar el 100%.", (string)_sitio.Enviar(r + "Parametrizar/" + id, porcentajes("41"))["message"]);
            Exito(_sitio.Enviar(r + "Parametrizar/" + id, porcentajes("40")));
            // The field prefix is spelled ItemsParametizar. This call changes Fee's monthly value
            // from its creation value to 1200.
            Exito((JObject)PostJson(r + "ActualizarItem", Campos("PresupuestoGeneralId", id, "ItemsParametizar[0].ItemId", fee, "ItemsParametizar[0].ValorMes", "1200")));

            var items = PostJson(r + "ListarItems/" + id)["data"].Single()["Items"];
            var itemFee = items.Single(i => (string)i["Id"] == fee);
            // After the update, Fee shows 1200 per month and a running percentage of 60 + 40 =
            // 100.
            Assert.Equal((1200d, 100), ((double)itemFee["ValorMes"], (int)itemFee["PorcentajeAcumulado"]));
            // The shares are sorted before comparing, so the test does not depend on the order the
            // server returns them in.
            Assert.Equal(new[] { 60d, 40d }, itemFee["Porcentajes"].Select(p => (double)p["Porcentaje"]).OrderByDescending(p => p));
            // Comisiones keeps the monthly value it was added with.
            Assert.Equal(1234567.89d, (double)items.Single(i => (string)i["Id"] == comisiones)["ValorMes"]);

            Exito((JObject)PostJson(r + "EliminarItem", Campos("id", id, "itemId", comisiones)));
            // After the delete only Fee is left in the budget.
            Assert.Single(PostJson(r + "ListarItems/" + id)["data"].Single()["Items"]);
        }

        [Fact]
        public void PresupuestoGeneralSeAlimentaConValoresYMetasPorMes()
        {
            var (id, fee, _) = PresupuestoGeneral();
            var r = "Gestion/PresupuestoGeneral/";
            Assert.Contains("pg-alimentar", _sitio.Pagina(r + "Alimentar/" + id));
            Assert.Contains("ListarAlimentacionItemsMetas", _sitio.Pagina(r + "AlimentarMetas/" + id));
            // Builds a one-entry form that feeds Fee with a value for a given month.
            Func<string, string, Dictionary<string, string>> mes = (m, valor) => Campos("PresupuestoGeneralId", id,
                "ItemsAlimentacion[0].ItemId", fee, "ItemsAlimentacion[0].Mes", m, "ItemsAlimentacion[0].Valor", valor);
            Exito((JObject)PostJson(r + "Alimentar", mes("1", "1100")));
            // A second feed for the same month replaces the first, so January reads 1234567.89,
            // not 1100.
            Exito((JObject)PostJson(r + "Alimentar", mes("1", "1234567.89")));
            Exito((JObject)PostJson(r + "AlimentarMetas", mes("1", "1500")));
            // Month 13 is rejected because months must be between 1 and 12.
            Assert.Equal("El mes debe estar entre 1 y 12.", (string)PostJson(r + "Alimentar", mes("13", "1"))["message"]);
            // Reads the January value of the budget's single item from the given list action,
            // which holds the only month fed.
            Func<string, double> enero = accion => (double)PostJson(r + accion + "/" + id)["data"].Single()["Items"].Single()["Meses"].Single()["Valor"];
            // Values and targets are stored separately: the target of 1500 leaves the fed value
            // unchanged.
            Assert.Equal((1234567.89d, 1500d), (enero("ListarAlimentacionItems"), enero("ListarAlimentacionItemsMetas")));
            // ValorMes is still the value Fee was created with, so feeding a month does not change
            // it.
            Assert.Equal(1234567.89d, (double)PostJson(r + "ListarAlimentacionItems/" + id)["data"].Single()["Items"].Single()["ValorMes"]);
            // A budget item that is used in a general budget cannot be deleted from the item
            // catalog.
            Assert.Equal("No se puede eliminar el ítem porque está en un presupuesto general.",
                (string)PostJson("Gestion/PresupuestoGeneralTarifario/EliminarItem/" + fee)["message"]);
        }
    }
}
