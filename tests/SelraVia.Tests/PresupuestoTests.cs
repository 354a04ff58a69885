/*
 * Tests budgets in the Producción module. ContextoPresupuesto extends the traffic fixture by
 * inserting one work order. Through IClassFixture, that company, client and order are shared by
 * every test in PresupuestoTests, while each test creates its own budgets with Crear. Most actions
 * go through Accion, which reuses one token per test instance, and through Filas and Items, which
 * read listing data. The expected totals are traced from the item values that each test sends.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Empresa, cliente y orden de trabajo (de Gestión y Tráfico) para los presupuestos.</summary>
    public class ContextoPresupuesto : ContextoTrafico
    {
        /// <summary>
        /// Id of the work order, taken from the first line of the insert output.
        /// </summary>
        public string Ot;

        /// <summary>
        /// The base fixture constructor runs first, so Empresa, Unidad, Cliente, Producto and
        /// Director are already set. The code is "PPTO-" plus the first ten hex digits of a new
        /// Guid. Director fills both the director and executive columns.
        /// </summary>
        public ContextoPresupuesto() =>
            Ot = Sitio.Sql("INSERT INTO OrdenTrabajo (Codigo, EmpresaId, UnidadNegocioId, ClienteId, ProductoId, DirectorId, EjecutivoId, Referencia, Descripcion, UsuarioCreacionId) " +
                "VALUES ('PPTO-" + System.Guid.NewGuid().ToString("N").Substring(0, 10) + "', " + Empresa + ", " + Unidad + ", " + Cliente + ", " + Producto + ", " + Director + ", " +
                Director + ", 'Referencia OT', 'Campaña', 1) RETURNING Id").Split('\n')[0];
    }

    /// <summary>Producción: presupuestos, ítems, asociados, versiones, cotizaciones, histórico, rentabilidad y búsqueda.</summary>
    public class PresupuestoTests : IClassFixture<ContextoPresupuesto>
    {
        private readonly Sitio _sitio = new Sitio();
        /// <summary>
        /// Shared by every test in the class. Each test creates its own budget, so the tests do not
        /// see one another's items.
        /// </summary>
        private readonly ContextoPresupuesto _c;

        public PresupuestoTests(ContextoPresupuesto c) => _c = c;

        private (string Empresa, string Cliente, string Ot) Datos() => (_c.Empresa, _c.Cliente, _c.Ot);

        /// <summary>
        /// Finds the client-list URL in the data-url attribute next to ClienteId on the Crear page
        /// and posts to it with the company appended. It then checks that the fixture client is
        /// among the options before creating the budget. Type 3 produces "Inicial sin aprobar" and
        /// type 1 produces "Cotización sin aprobar".
        /// </summary>
        private long Crear(long tipo, string referencia)
        {
            var d = Datos();
            // El cliente, de la lista que la página pide al elegir la empresa.
            var clientes = _sitio.Json(_sitio.Post(System.Text.RegularExpressions.Regex.Match(_sitio.Pagina("Produccion/Presupuesto/Crear"),
                "data-url=\"/([^\"]+)\" id=\"ClienteId\"").Groups[1].Value + "/" + d.Empresa, null, new Dictionary<string, string>()))["data"];
            var r = _sitio.Enviar("Produccion/Presupuesto/Crear", new Dictionary<string, string>
            {
                ["EmpresaId"] = d.Empresa, ["TipoPresupuestoId"] = tipo.ToString(), ["ClasificacionPresupuestoId"] = "1", ["CentroCostoId"] = "1",
                ["ClienteId"] = (string)clientes.Single(c => (string)c["Value"] == d.Cliente)["Value"], ["OrdenTrabajoId"] = d.Ot, ["Referencia"] = referencia, ["VigenciaInicial"] = "01/02/2026",
                ["VigenciaFinal"] = "28/02/2026", ["LugarEjecucion"] = "Bogotá"
            });
            // The server message is used as the assertion text, so a failed create shows why.
            Assert.True((bool)r["state"], (string)r["message"]);
            return (long)r["data"]["Id"];
        }

        /// <summary>
        /// Read from the Crear page on first use and reused for every later Accion call in this
        /// test instance. Accion also converts field values with the invariant culture.
        /// </summary>
        private string _token;

        /// <summary>POST de una acción de la página del presupuesto, con el token de la sesión que llevan sus formularios.</summary>
        private JObject Accion(string ruta, params (string, object)[] campos) =>
            (JObject)_sitio.Json(_sitio.Post(ruta, _token ?? (_token = Sitio.Token(_sitio.Pagina("Produccion/Presupuesto/Crear"))), campos.ToDictionary(c => c.Item1, c => System.Convert.ToString(c.Item2, System.Globalization.CultureInfo.InvariantCulture))));

        /// <summary>
        /// Adds a length field of 0 to the request and returns the data array. The tests still
        /// expect every row back.
        /// </summary>
        private JArray Filas(string ruta, params (string, object)[] campos) =>
            (JArray)Accion(ruta, campos.Concat(new[] { ("length", (object)0) }).ToArray())["data"];

        /// <summary>
        /// Asks ConsultarDatos for the budget's current version, so every call reflects any version
        /// created since the last one.
        /// </summary>
        private long Version(long id) => (long)Accion("Produccion/Presupuesto/ConsultarDatos/" + id)["data"]["PresupuestoVersionId"];

        /// <summary>
        /// Lists the items of the version that Version currently reports.
        /// </summary>
        private JArray Items(long id) => Filas("Produccion/PresupuestoItem/Listar", ("presupuestoId", id), ("presupuestoVersionId", Version(id)));

        [Fact]
        public void PresupuestoSeCreaConsultaEditaYGuardaHistorico()
        {
            Assert.Contains("Crear presupuesto", _sitio.Pagina("Produccion/Presupuesto/Crear"));
            var referencia = Sitio.Unico("Campana");
            var id = Crear(3, referencia);
            Assert.Contains(referencia, _sitio.Pagina("Produccion/Presupuesto/Consultar/" + id));
            // The Editar page is fetched once, and its token is used for both edit posts below.
            var editar = _sitio.Pagina("Produccion/Presupuesto/Editar/" + id);
            // The edit form names its dates VigenciaInicialEditar and VigenciaFinalEditar instead
            // of the create names.
            var campos = new Dictionary<string, string>
            {
                ["Id"] = id.ToString(), ["EmpresaId"] = Datos().Empresa, ["TipoPresupuestoId"] = "3", ["ClasificacionPresupuestoId"] = "1", ["CentroCostoId"] = "1",
                ["ClienteId"] = Datos().Cliente, ["OrdenTrabajoId"] = Datos().Ot, ["TipoComisionId"] = "0", ["Referencia"] = referencia + " B",
                ["VigenciaInicialEditar"] = "01/03/2026", ["VigenciaFinalEditar"] = "31/03/2026", ["LugarEjecucion"] = "Cali", ["Observaciones"] = "Cambio de fechas"
            };
            var r = (JObject)_sitio.Json(_sitio.Post("Produccion/Presupuesto/Editar", Sitio.Token(editar), campos));
            Assert.True((bool)r["state"], (string)r["message"]);
            var datos = Accion("Produccion/Presupuesto/ConsultarDatos/" + id)["data"];
            Assert.Equal(referencia + " B", (string)datos["Referencia"]);
            Assert.Equal("01/03/2026", (string)datos["VigenciaInicial"]);
            // Editing leaves the type-3 budget in its initial state.
            Assert.Equal("Inicial sin aprobar", (string)datos["Estado"]);
            Assert.Equal("Producto", (string)datos["Producto"]);
            var historico = Filas("Produccion/PresupuestoHistorico/Listar", ("presupuestoId", id));
            // The history has one row per saved state: the original reference first, then the
            // edited one.
            Assert.Equal(new[] { referencia, referencia + " B" }, historico.Select(h => (string)h["Referencia"]));

            // Without Observaciones the same edit is rejected, so that field is required when
            // editing.
            campos.Remove("Observaciones");
            var vacio = (JObject)_sitio.Json(_sitio.Post("Produccion/Presupuesto/Editar", Sitio.Token(editar), campos));
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)vacio["message"]);
        }

        [Fact]
        public void ItemsCalculanTotalesImpuestosYRentabilidad()
        {
            var id = Crear(3, Sitio.Unico("Items"));
            // Inserts a 19 % tax tied to the lowest country Id and tax-type Id, and keeps its Id
            // for the first item's external taxes.
            var iva = Sitio.Sql("INSERT INTO Impuesto (Nombre, PaisId, TipoImpuestoId, Porcentaje) SELECT '" + Sitio.Unico("IVA") + "', MIN(p.Id), MIN(t.Id), 19 FROM Pais p, TipoImpuesto t RETURNING Id").Split('\n')[0];
            Assert.True((bool)Accion("Produccion/PresupuestoItem/Crear", ("presupuestoId", id))["state"]);
            Assert.True((bool)Accion("Produccion/PresupuestoItem/Crear", ("presupuestoId", id))["state"]);
            // The two blank items, in listing order; positions 0 and 1 in the edit below match
            // these.
            var ids = Items(id).Select(i => (string)i["Id"]).ToList();
            // Ítem 1: 2 días x 3 unidades; interno 100 (sin impuesto), externo 150 con IVA 19 %. Ítem 2: 1 x 1, interno 50, externo 80, no comisionable.
            var r = Accion("Produccion/PresupuestoItem/EditarListaItems?id=" + id,
                ("listaItems[0].Id", ids[0]), ("listaItems[0].Grupo", "Producción"), ("listaItems[0].Nombre", "Cámara"), ("listaItems[0].Dias", 2), ("listaItems[0].Cantidad", 3),
                ("listaItems[0].ValorUnitarioInterno", 100), ("listaItems[0].ValorUnitarioExterno", 150), ("listaItems[0].ImpuestosExterno[0]", iva), ("listaItems[0].Volumen", 1),
                ("listaItems[1].Id", ids[1]), ("listaItems[1].Grupo", "Logística"), ("listaItems[1].Nombre", "Transporte"), ("listaItems[1].Dias", 1), ("listaItems[1].Cantidad", 1),
                ("listaItems[1].ValorUnitarioInterno", 50), ("listaItems[1].ValorUnitarioExterno", 80), ("listaItems[1].Volumen", 1));
            Assert.True((bool)r["state"], (string)r["message"]);
            // Marks the second item as not commissionable; the activity summary below splits the
            // totals on this flag.
            Assert.True((bool)Accion("Produccion/PresupuestoItem/EditarComision", ("id", id), ("itemId", ids[1]), ("comisionable", false))["state"]);
            var items = Items(id);
            // 2 days × 3 units × 100 = 600.
            Assert.Equal(600m, (decimal)items[0]["SubTotalInterno"]);
            // 2 × 3 × 150 = 900.
            Assert.Equal(900m, (decimal)items[0]["SubTotalExterno"]);
            // External cost adds the tax: 900 + 19 % (171) = 1071.
            Assert.Equal(1071m, (decimal)items[0]["CostoExterno"]);
            // External minus internal subtotal: 900 − 600 = 300.
            Assert.Equal(300m, (decimal)items[0]["RentabilidadParcial"]);
            Assert.False((bool)items[1]["Comisionable"]);

            var rentabilidad = Accion("Produccion/PresupuestoHistorico/ConsultarRentabilidad", ("id", id))["data"];
            // 600 + 50 = 650 internal; 900 + 80 = 980 external; gross profit 980 − 650 = 330;
            // external cost 1071 + 80 = 1151, since the second item has no tax.
            Assert.Equal(650m, (decimal)rentabilidad["SubTotalInterno"]);
            Assert.Equal(980m, (decimal)rentabilidad["SubTotalExterno"]);
            Assert.Equal(330m, (decimal)rentabilidad["RentabilidadBruta"]);
            Assert.Equal(1151m, (decimal)rentabilidad["TotalCostoExterno"]);
            Assert.True((bool)Accion("Produccion/Presupuesto/EditarFactoring", ("Id", id), ("Valor", 30))["state"]);
            // Matches the gross 330 minus the factoring value of 30.
            Assert.Equal(300m, (decimal)Accion("Produccion/PresupuestoHistorico/ConsultarRentabilidad", ("id", id))["data"]["RentabilidadNeta"]);
            var actividad = Filas("Produccion/Presupuesto/ListarResumenActividad", ("presupuestoId", id)).Single();
            // Only the first item is commissionable (900); the second item's 80 goes to the
            // non-commissionable total.
            Assert.Equal(900m, (decimal)actividad["TotalValoresComisionables"]);
            Assert.Equal(80m, (decimal)actividad["TotalValoresNoComisionables"]);
            var impuestos = Filas("Produccion/Presupuesto/ListarResumenImpuestos", ("presupuestoId", id)).Single();
            // The only tax is 19 % of 900 = 171, and ConsultarValorImpuestos returns the same
            // figure.
            Assert.Equal(171m, (decimal)impuestos["TotalImpuestos"]);
            Assert.Equal(171m, (decimal)Accion("Produccion/Presupuesto/ConsultarValorImpuestos/" + id)["data"]);
            // Ítems ejecutados: ninguno está en una orden todavía.
            Assert.Empty(Filas("Produccion/PresupuestoItem/ListarEjecutado", ("presupuestoId", id), ("presupuestoVersionId", Version(id))));
        }

        [Fact]
        public void NegociacionConElClienteDaLaComisionDelPresupuesto()
        {
            var regimen = Sitio.Unico("Regimen");
            ClientesTests.Exito(_sitio.Enviar("Parametrizacion/TipoRegimen/Crear", ClientesTests.Campos("Nombre", regimen)));
            var ruta = "Gestion/EmpresaClienteNegociacion/";
            Assert.Contains(ruta + "Listar/" + Datos().Empresa, _sitio.Pagina("Gestion/EmpresaCliente/Menu/" + Datos().Empresa));
            // Commission type 1 with value 10. The regime Id comes from the listing of the regime
            // just created.
            var negociacion = ClientesTests.Campos("EmpresaId", Datos().Empresa, "ClienteId", Datos().Cliente, "TipoRegimenId", _sitio.Listar("Parametrizacion/TipoRegimen/Listar", regimen).Single()["Id"],
                "TipoComisionId", 1, "ValorComision", 10, "AutoRetenedor", true, "DiaCierreFacturacion", 25, "DiasPlazo", 30, "Estado", true);
            ClientesTests.Exito(_sitio.Enviar(ruta + "Crear/" + Datos().Empresa, negociacion));
            // The same negotiation with type 2 and value 150 is rejected, while the value 5 below
            // is accepted.
            negociacion["TipoComisionId"] = "2";
            negociacion["ValorComision"] = "150";
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_sitio.Enviar(ruta + "Crear/" + Datos().Empresa, negociacion)["message"]);
            negociacion["ValorComision"] = "5";
            ClientesTests.Exito(_sitio.Enviar(ruta + "Crear/" + Datos().Empresa, negociacion));
            var filas = _sitio.Listar(ruta + "Listar/" + Datos().Empresa, "");
            // The rows come back in creation order: the type-1 negotiation (10) first, then the
            // type-2 one (5).
            Assert.Equal(new[] { "10", "5" }, filas.Select(f => (string)f["ValorComision"]));
            var fee = (string)filas[1]["Id"];
            negociacion["Id"] = fee;
            negociacion["DiasPlazo"] = "60";
            ClientesTests.Exito(_sitio.Enviar(ruta + "Editar/" + fee, negociacion));
            ClientesTests.Exito((JObject)_sitio.Json(_sitio.Post(ruta + "CambiarEstado", Sitio.Token(_sitio.Pagina(ruta + "Listar/" + Datos().Empresa)), ClientesTests.Campos("Id", fee, "Estado", false))));
            var fila = _sitio.Listar(ruta + "Listar/" + Datos().Empresa, "")[1];
            // The edited payment term of 60 and the inactive state 0 show on the second row, along
            // with the regime name.
            Assert.Equal("60 0 " + regimen, fila["PlazoPago"] + " " + fila["Estado"] + " " + fila["TipoRegimen"]);

            // El presupuesto ofrece la comisión negociada activa (al crearlo, por la empresa y el cliente elegidos) y suma su 10 % sobre lo comisionable.
            var comisiones = _sitio.Json(_sitio.Post(System.Text.RegularExpressions.Regex.Match(_sitio.Pagina("Produccion/Presupuesto/Crear"),
                "data-url=\"/([^\"]+)\" id=\"TipoComisionId\"").Groups[1].Value, null, ClientesTests.Campos("clienteId", Datos().Cliente, "empresaId", Datos().Empresa)))["data"];
            // Only "0" and the active type-1 negotiation are offered; the deactivated type-2 one
            // is left out.
            Assert.Equal(new[] { "0", "1" }, comisiones.Select(c => (string)c["Value"]));
            var id = Crear(3, Sitio.Unico("Comision"));
            var editar = _sitio.Pagina("Produccion/Presupuesto/Editar/" + id);
            Assert.Contains("sobre el valor externo", editar);
            Assert.DoesNotContain("Fee mensual", editar);
            // Saves the budget with commission type 1, so its 10 % applies to the items.
            ClientesTests.Exito((JObject)_sitio.Json(_sitio.Post("Produccion/Presupuesto/Editar", Sitio.Token(editar), ClientesTests.Campos("Id", id, "EmpresaId", Datos().Empresa,
                "TipoPresupuestoId", 3, "ClasificacionPresupuestoId", 1, "CentroCostoId", 1, "ClienteId", Datos().Cliente, "OrdenTrabajoId", Datos().Ot, "TipoComisionId", 1,
                "Referencia", "Comisión", "VigenciaInicialEditar", "01/03/2026", "VigenciaFinalEditar", "31/03/2026", "LugarEjecucion", "Cali", "Observaciones", "Comisión"))));
            Accion("Produccion/PresupuestoItem/Crear", ("presupuestoId", id));
            // One item with an external value of 900 and no internal value; 10 % of 900 gives the
            // 90 checked next.
            Accion("Produccion/PresupuestoItem/EditarListaItems?id=" + id, ("listaItems[0].Id", (string)Items(id)[0]["Id"]), ("listaItems[0].Nombre", "Cámara"),
                ("listaItems[0].Dias", 1), ("listaItems[0].Cantidad", 1), ("listaItems[0].ValorUnitarioExterno", 900));
            Assert.Equal(90m, (decimal)Filas("Produccion/Presupuesto/ListarResumenActividad", ("presupuestoId", id)).Single()["TotalComisionPresupuesto"]);
        }

        [Fact]
        public void ItemsSeDuplicanInsertanYEliminanEnOrden()
        {
            var id = Crear(3, Sitio.Unico("Orden"));
            Accion("Produccion/PresupuestoItem/Crear", ("presupuestoId", id));
            var primero = (string)Items(id)[0]["Id"];
            Accion("Produccion/PresupuestoItem/EditarListaItems?id=" + id, ("listaItems[0].Id", primero), ("listaItems[0].Grupo", "G1"), ("listaItems[0].Nombre", "A"),
                ("listaItems[0].ValorUnitarioInterno", 10), ("listaItems[0].ValorUnitarioExterno", 20));
            // Duplicating the item, duplicating it by group, and creating a blank item all refer
            // to the first item as the selected one.
            Assert.True((bool)Accion("Produccion/PresupuestoItem/Duplicar", ("presupuestoId", id), ("itemSeleccionadoId", primero))["state"]);
            Assert.True((bool)Accion("Produccion/PresupuestoItem/DuplicarPorGrupo", ("presupuestoId", id), ("itemSeleccionadoId", primero))["state"]);
            Assert.True((bool)Accion("Produccion/PresupuestoItem/Crear", ("presupuestoId", id), ("itemSeleccionadoId", primero))["state"]);
            var items = Items(id);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, items.Select(i => (int)i["Orden"]));
            // The blank item from Crear lands at position 2, right after the selected item, and
            // the copies shift down.
            Assert.Equal(new[] { "A", null, "A", "A", "A" }, items.Select(i => (string)i["Nombre"]));
            Assert.True((bool)Accion("Produccion/PresupuestoItem/Eliminar", ("id", (string)items[1]["Id"]), ("presupuestoId", id))["state"]);
            // Deleting the second item renumbers the rest to 1–4 with no gap.
            Assert.Equal(new[] { 1, 2, 3, 4 }, Items(id).Select(i => (int)i["Orden"]));

            // Copiar a otro presupuesto los ítems de este.
            var otro = Crear(3, Sitio.Unico("Copia"));
            // The item Ids to copy are sent as an indexed list, and the target is the new budget.
            Assert.True((bool)Accion("Produccion/PresupuestoItem/DuplicarOtroPresupuesto", ("presupuestoId", otro), ("items[0]", primero))["state"]);
            Assert.Equal("A", (string)Items(otro).Single()["Nombre"]);
        }

        [Fact]
        public void AsociadosSumanAlCostoDelItem()
        {
            var id = Crear(3, Sitio.Unico("Asociados"));
            Accion("Produccion/PresupuestoItem/Crear", ("presupuestoId", id));
            var item = (string)Items(id)[0]["Id"];
            Assert.Contains("Asociados del ítem", _sitio.Pagina("Produccion/PresupuestoItemAsociado/Listar/" + item + "?presupuestoId=" + id));
            Assert.True((bool)Accion("Produccion/PresupuestoItemAsociado/Crear", ("presupuestoId", id), ("itemId", item))["state"]);
            var asociado = (string)Filas("Produccion/PresupuestoItemAsociado/Listar", ("itemId", item))[0]["Id"];
            Assert.True((bool)Accion("Produccion/PresupuestoItemAsociado/EditarListaAsociados", ("presupuestoId", id), ("itemId", item),
                ("listaAsociados[0].Id", asociado), ("listaAsociados[0].Nombre", "Sonido"), ("listaAsociados[0].Dias", 2), ("listaAsociados[0].Cantidad", 1),
                ("listaAsociados[0].ValorUnitario", 40))["state"]);
            // 2 days × 1 × 40 = 80, and the same amount appears on the item as SubTotalAsociados.
            Assert.Equal(80m, (decimal)Filas("Produccion/PresupuestoItemAsociado/Listar", ("itemId", item))[0]["SubTotal"]);
            Assert.Equal(80m, (decimal)Items(id)[0]["SubTotalAsociados"]);
            Assert.True((bool)Accion("Produccion/PresupuestoItemAsociado/Eliminar", ("itemAsociadoId", asociado), ("itemId", item), ("presupuestoId", id))["state"]);
            // After the deletion, the item's associate count drops back to 0.
            Assert.Equal(0, (int)Items(id)[0]["CantidadAsociados"]);
        }

        [Fact]
        public void VersionesCopianItemsYBloqueoImpideCambios()
        {
            var id = Crear(3, Sitio.Unico("Versiones"));
            Accion("Produccion/PresupuestoItem/Crear", ("presupuestoId", id));
            // The budget starts at version 1.1. An internal version adds 1.2, and an external
            // version adds 2.1, restarting the internal number at 1.
            Assert.True((bool)Accion("Produccion/PresupuestoVersion/CrearInterna", ("presupuestoId", id))["state"]);
            Assert.True((bool)Accion("Produccion/PresupuestoVersion/CrearExterna", ("presupuestoId", id))["state"]);
            var versiones = Filas("Produccion/PresupuestoRentabilidad/Listar", ("presupuestoId", id));
            Assert.Equal(new[] { "1.1", "1.2", "2.1" }, versiones.Select(v => v["PresupuestoVersionExterna"] + "." + v["PresupuestoVersionInterna"]));
            // The current version still has exactly the one item copied from the earlier version.
            Assert.Single(Items(id));

            // Estado 1 locks the budget, and every change is refused with the lock message until
            // estado 0 unlocks it.
            Assert.True((bool)Accion("Produccion/Presupuesto/Bloqueo", ("presupuestoId", id), ("estado", 1))["state"]);
            var bloqueado = Accion("Produccion/PresupuestoItem/Crear", ("presupuestoId", id));
            Assert.Equal("No se puede editar el presupuesto ya que esta bloqueado", (string)bloqueado["message"]);
            // This raw post carries no token, and only its HTTP status code is checked: 500.
            Assert.Equal(500, (int)_sitio.Post("Produccion/PresupuestoItem/DuplicarOtroPresupuesto", null, new Dictionary<string, string> { ["presupuestoId"] = id.ToString() }).StatusCode);
            Assert.True((bool)Accion("Produccion/Presupuesto/Bloqueo", ("presupuestoId", id), ("estado", 0))["state"]);
            // Cancellation needs the current version, which is read right before the call.
            Assert.True((bool)Accion("Produccion/Presupuesto/Cancelacion", ("presupuestoId", id), ("presupuestoVersionId", Version(id)))["state"]);
            Assert.Equal("Cancelado", (string)Accion("Produccion/Presupuesto/ConsultarDatos/" + id)["data"]["Estado"]);
        }

        [Fact]
        public void CotizacionSeConvierteEnPresupuestoUnaVez()
        {
            var id = Crear(1, Sitio.Unico("Cotización"));
            Assert.Equal("Cotización sin aprobar", (string)Accion("Produccion/Presupuesto/ConsultarDatos/" + id)["data"]["Estado"]);
            // The first conversion turns the quotation into an initial budget. A second one fails,
            // because the budget is no longer a quotation.
            Assert.True((bool)Accion("Produccion/PresupuestoCotizacion/ConvertirEnPresupuesto", ("PresupuestoId", id))["state"]);
            Assert.Equal("Inicial sin aprobar", (string)Accion("Produccion/Presupuesto/ConsultarDatos/" + id)["data"]["Estado"]);
            Assert.Equal("El presupuesto no es una cotización.", (string)Accion("Produccion/PresupuestoCotizacion/ConvertirEnPresupuesto", ("PresupuestoId", id))["message"]);
        }

        [Fact]
        public void BusquedaPorNumeroOrdenYEstadoConSusMenus()
        {
            // Each of these menu and search pages is loaded before the searches run.
            foreach (var ruta in new[] { "Produccion/Menu", "Produccion/Aprobacion/Menu", "Produccion/IngresoCosto/Menu", "Produccion/BuscarPresupuesto/Listar" })
                _sitio.Pagina(ruta);
            var referencia = Sitio.Unico("Buscar");
            var id = Crear(3, referencia);
            // Option 2 searches by the budget's own Id and must return only that budget.
            Assert.Equal(referencia, (string)Filas("Produccion/BuscarPresupuesto/Buscar", ("opcion", 2), ("filtro", id)).Single()["Referencia"]);
            Assert.Contains(Filas("Produccion/BuscarPresupuesto/Buscar", ("opcion", 1), ("filtro", Datos().Ot)), f => (long)f["Id"] == id);
            // Option 3 with filter 1 must also include the new budget.
            Assert.Contains(Filas("Produccion/BuscarPresupuesto/Buscar", ("opcion", 3), ("filtro", 1)), f => (long)f["Id"] == id);
            // The options listed for the work order include the new budget's Id.
            Assert.Contains(Filas("Produccion/Presupuesto/ListarOpcionesPorOrdenTrabajo/" + Datos().Ot), f => (string)f["Value"] == id.ToString());
        }
    }
}
