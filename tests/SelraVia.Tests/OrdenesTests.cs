/*
 * Tests purchase and production orders raised on a budget's items through the Produccion pages and
 * JSON actions. ContextoOrdenes adds two suppliers and a 19 % tax once per class. Its Presupuesto
 * method inserts a fresh budget with items on every call, so each test works on items of its own.
 * Crear and Cancelar open the page first and post with its token, while Post sends without one.
 * The tests check which items an order may take, the totals and taxes it yields, and that
 * cancelling or moving an order frees or moves its items.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Un presupuesto con dos ítems del proveedor A (uno con IVA 19 % y un asociado) y uno del proveedor B.</summary>
    public class ContextoOrdenes : ContextoPresupuesto
    {
        /// <summary>
        /// These Ids are stored as text since they are pasted into SQL and form fields.
        /// </summary>
        public string ProveedorA, ProveedorB, Impuesto;

        public ContextoOrdenes()
        {
            // Ten hex digits of a new GUID keep supplier names, Nit values and the tax name
            // distinct between runs.
            var u = System.Guid.NewGuid().ToString("N").Substring(0, 10);
            // Inserts a supplier in whichever city the LIMIT 1 subquery returns, taking that
            // city's department and country from the join. The first line of the result is the new
            // Id.
            string proveedor(string n) => Sitio.Sql("INSERT INTO Proveedor (NombreComercial, NombreLegal, Nit, ParPaisId, ParDepartamentoId, ParCiudadId, Direccion, Telefono, Correo, " +
                "FechaConstitucion, CorreoGerente) SELECT 'Prov " + n + u + "', 'Prov', '" + n + u + "', c.PaisId, c.DepartamentoId, c.Id, 'Calle', '555', 'p@x.co', '2020', 'g@x.co' " +
                "FROM (SELECT ci.Id, ci.DepartamentoId, d.PaisId FROM Ciudad ci JOIN Departamento d ON d.Id = ci.DepartamentoId LIMIT 1) c RETURNING Id").Split('\n')[0];
            ProveedorA = proveedor("A");
            ProveedorB = proveedor("B");
            // An IVA of type 1 at 19 %, in the lowest country Id found among the departments.
            Impuesto = Sitio.Sql("INSERT INTO Impuesto (Nombre, PaisId, TipoImpuestoId, Porcentaje) SELECT 'IVA " + u + "', MIN(PaisId), 1, 19 FROM Departamento RETURNING Id").Split('\n')[0];
        }

        /// <summary>Crea el presupuesto con sus ítems; devuelve su Id y los de los ítems (A con IVA, A, B) y del asociado (de A).</summary>
        public long[] Presupuesto() => Sitio.Sql(
            "WITH p AS (INSERT INTO Presupuesto (EmpresaId, TipoPresupuestoId, ClasificacionPresupuestoId, CentroCostoId, ClienteId, OrdenTrabajoId, EstadoPresupuestoId, UsuarioId) " +
            "  VALUES (" + Empresa + ", 3, 1, 1, " + Cliente + ", " + Ot + ", 5, 1) RETURNING Id), " +
            "v AS (INSERT INTO PresupuestoVersion (PresupuestoId, VersionInterna, VersionExterna, Referencia, VigenciaInicial, VigenciaFinal, UsuarioId) " +
            "  SELECT Id, 1, 1, 'Ordenes', '2026-01-01', '2026-12-31', 1 FROM p RETURNING Id), " +
            "i1 AS (INSERT INTO PresupuestoItem (PresupuestoVersionId, Orden, Nombre, ProveedorId, Dias, Cantidad, ValorUnitarioInterno, ImpuestosInterno) " +
            "  SELECT Id, 1, 'Luces', " + ProveedorA + ", 2, 3, 1000, ARRAY[" + Impuesto + "]::bigint[] FROM v RETURNING Id), " +
            "i2 AS (INSERT INTO PresupuestoItem (PresupuestoVersionId, Orden, Nombre, ProveedorId, ValorUnitarioInterno) SELECT Id, 2, 'Sonido', " + ProveedorA + ", 500 FROM v RETURNING Id), " +
            "i3 AS (INSERT INTO PresupuestoItem (PresupuestoVersionId, Orden, Nombre, ProveedorId, ValorUnitarioInterno) SELECT Id, 3, 'Tarima', " + ProveedorB + ", 700 FROM v RETURNING Id), " +
            "a AS (INSERT INTO PresupuestoItemAsociado (PresupuestoItemId, Orden, Nombre, ProveedorId, ValorUnitario) SELECT Id, 1, 'Transporte', " + ProveedorA + ", 200 FROM i1 RETURNING Id) " +
            "SELECT p.Id || ' ' || i1.Id || ' ' || i2.Id || ' ' || i3.Id || ' ' || a.Id FROM p, i1, i2, i3, a").Split(' ').Select(long.Parse).ToArray();
    }

    /// <summary>Producción: órdenes de compra y de producción de un presupuesto.</summary>
    public class OrdenesTests : IClassFixture<ContextoOrdenes>
    {
        /// <summary>
        /// Each test gets a new Sitio, while the fixture is shared by the class.
        /// </summary>
        private readonly Sitio _sitio = new Sitio();
        private readonly ContextoOrdenes _c;

        public OrdenesTests(ContextoOrdenes c) => _c = c;

        /// <summary>
        /// Sends the fields without a page token and casts the reply to a JSON object.
        /// </summary>
        private JObject Post(string ruta, params (string, object)[] campos) =>
            (JObject)_sitio.Json(ruta, null, campos);

        /// <summary>Abre el formulario de la orden y lo envía con los ítems y asociados dados.</summary>
        private JObject Crear(string controlador, long presupuesto, string proveedor, string lugar, long[] items, params long[] asociados)
        {
            // Loads the create form for this budget so that its token can be posted.
            var html = _sitio.Pagina("Produccion/" + controlador + "/Crear/" + presupuesto);
            var campos = new Dictionary<string, string>
            {
                ["PresupuestoId"] = presupuesto.ToString(), ["ProveedorId"] = proveedor, ["FormaPagoId"] = "1", ["FechaEntrega"] = "10/03/2026",
                ["FechaRadicacion"] = "01/03/2026", ["FechaVigenciaInicial"] = "01/03/2026", ["FechaVigenciaFinal"] = "31/03/2026", ["LugarEntrega"] = lugar,
                ["Observacion"] = "Entrega en bodega", ["Volumen"] = "0"
            };
            // Each item is sent as a repeated ListaItems field and each associate as
            // ListaItemsAsociados. With both arrays empty, no item field is sent at all.
            return (JObject)_sitio.Json(_sitio.Post("Produccion/" + controlador + "/Crear", Sitio.Token(html), campos,
                items.Select(i => Campos.Par("ListaItems", i)).Concat(asociados.Select(a => Campos.Par("ListaItemsAsociados", a))).ToArray()));
        }

        /// <summary>
        /// clave is the name of the Id field, which differs between the purchase form and the
        /// production form.
        /// </summary>
        private JObject Cancelar(string controlador, string clave, long id, string observaciones)
        {
            var html = _sitio.Pagina("Produccion/" + controlador + "/Cancelar/" + id);
            return (JObject)_sitio.Json(_sitio.Post("Produccion/" + controlador + "/Cancelar", Sitio.Token(html),
                new Dictionary<string, string> { [clave] = id.ToString(), ["ObservacionesCancelacion"] = observaciones }));
        }

        [Fact]
        public void OrdenDeCompraSeCreaConsultaEditaYCancela()
        {
            var p = _c.Presupuesto();
            // The create form offers supplier A, whose name begins with Prov A.
            Assert.Contains("Prov A", _sitio.Pagina("Produccion/PresupuestoOrdenCompra/Crear/" + p[0]));
            // The order takes Luces (p[1]) and its associate Transporte (p[4]), both from supplier
            // A. On success, data holds the new order's Id.
            var r = Crear("PresupuestoOrdenCompra", p[0], _c.ProveedorA, "Bodega norte", new[] { p[1] }, p[4]);
            Assert.True((bool)r["state"], (string)r["message"]);
            var oc = (long)r["data"];
            Assert.Contains("rdenes de compra del presupuesto " + p[0], _sitio.Pagina("Produccion/PresupuestoOrdenCompra/Listar?presupuestoId=" + p[0]));
            var fila = Post("Produccion/PresupuestoOrdenCompra/Listar?presupuestoId=" + p[0])["data"].Single();
            // Dates come back in day/month/year form, as they were sent.
            Assert.Equal(("Bodega norte", "Registrada", "01/03/2026"), ((string)fila["LugarEntrega"], (string)fila["Estado"], (string)fila["FechaRadicacion"]));

            var editar = _sitio.Pagina("Produccion/PresupuestoOrdenCompra/Editar/" + oc);
            // Only the dates, the place and the note are edited; no supplier or items are sent.
            r = (JObject)_sitio.Json(_sitio.Post("Produccion/PresupuestoOrdenCompra/Editar", Sitio.Token(editar), new Dictionary<string, string>
            {
                ["OrdenCompraId"] = oc.ToString(), ["FechaEntrega"] = "15/03/2026", ["FechaRadicacion"] = "02/03/2026", ["FechaVigenciaInicial"] = "01/03/2026",
                ["FechaVigenciaFinal"] = "30/04/2026", ["LugarEntrega"] = "Bodega sur", ["Observacion"] = "Cambio"
            }));
            Assert.True((bool)r["state"], (string)r["message"]);
            var consulta = _sitio.Pagina("Produccion/PresupuestoOrdenCompra/Consultar/" + oc);
            Assert.Contains("Bodega sur", consulta);
            Assert.Contains("15/03/2026", consulta);

            // Por presupuesto y por proveedor, con sus ítems y asociados; valores e impuestos para la factura.
            var porId = Post("Produccion/PresupuestoOrdenCompra/ListarPorId/" + p[0])["data"].Single();
            // The budget has one order, holding one item and one associate.
            Assert.Equal("Luces", (string)porId["ListaItem"].Single()["NombreItem"]);
            Assert.Equal("Transporte", (string)porId["ListaAsociado"].Single()["NombreItem"]);
            var version = Sitio.Sql("SELECT MAX(Id) FROM PresupuestoVersion WHERE PresupuestoId = " + p[0]);
            // For this version, supplier A counts one item in orders and B has none.
            Assert.Equal(1, (int)Post("Produccion/PresupuestoOrdenCompra/ListarPorProveedor/" + _c.ProveedorA, ("versionId", version))["data"].Single()["CantidadItem"]);
            Assert.Empty(Post("Produccion/PresupuestoOrdenCompra/ListarPorProveedor/" + _c.ProveedorB, ("versionId", version))["data"]);
            var factura = Post("Produccion/PresupuestoOrdenCompra/ListarPorIdFactura/" + oc)["data"].Single();
            // Traced: subtotal = Luces 2 days × 3 × 1000 = 6000, plus Transporte 200 = 6200. Tax =
            // 19 % of 6000 = 1140, since only Luces carries the IVA. Total = 6200 + 1140 = 7340.
            Assert.Equal(("6200.00", 1140L, "7340.00"), ((string)factura["Subtotal"], (long)factura["Impuesto"], (string)factura["Total"]));
            var impuesto = Post("Produccion/PresupuestoOrdenCompra/ConsultarImpuestosOrdenCompra/" + oc)["data"].Single();
            // The tax total equals the invoice tax to two decimals, and its name appears on the
            // tax page.
            Assert.Equal(1140.0, (double)impuesto["TotalImpuesto"], 2);
            Assert.Contains((string)impuesto["NombreImpuesto"], _sitio.Pagina("Produccion/PresupuestoOrdenCompra/VerImpuestoOrdenCompraFactura/" + oc));

            // Cancelar pide observaciones; libera el ítem y no se repite.
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)Cancelar("PresupuestoOrdenCompra", "OrdenCompraId", oc, "")["message"]);
            // An empty ObservacionesCancelacion failed the form check above. With a text, the
            // cancel succeeds, and once cancelled the order is no longer registered, so the next
            // cancel is refused.
            Assert.True((bool)Cancelar("PresupuestoOrdenCompra", "OrdenCompraId", oc, "Proveedor no disponible")["state"]);
            Assert.Equal("Solo se puede cancelar una orden registrada.", (string)Cancelar("PresupuestoOrdenCompra", "OrdenCompraId", oc, "Otra vez")["message"]);
            Assert.Equal("Cancelada", (string)Post("Produccion/PresupuestoOrdenCompra/Listar?presupuestoId=" + p[0])["data"].Single()["Estado"]);
            // After the cancel, both A items, Luces and Sonido, are listed again.
            Assert.Equal(2, Post("Produccion/PresupuestoItem/ListarItemsInternosPorProveedor", ("proveedorId", _c.ProveedorA), ("presupuestoId", p[0]))["data"].Count());
        }

        [Fact]
        public void OrdenRechazaItemsAjenosOVaciosYCamposVacios()
        {
            // A fresh budget, so the items used here sit in no other order.
            var p = _c.Presupuesto();
            // With no item or associate, the create is refused.
            Assert.Equal("Debe seleccionar al menos un ítem o asociado del proveedor.",
                (string)Crear("PresupuestoOrdenCompra", p[0], _c.ProveedorA, "Bodega", new long[0])["message"]);
            // p[3] belongs to supplier B, so including it rejects the whole order.
            Assert.Equal("Los ítems seleccionados deben ser del proveedor, de la versión vigente y no estar en otra orden.",
                (string)Crear("PresupuestoOrdenCompra", p[0], _c.ProveedorA, "Bodega", new[] { p[1], p[3] })["message"]);
            // An empty LugarEntrega also fails the form check on the production form.
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)Crear("PresupuestoOrdenProduccion", p[0], _c.ProveedorA, "", new[] { p[1] })["message"]);
            // A valid production order takes p[1].
            Assert.True((bool)Crear("PresupuestoOrdenProduccion", p[0], _c.ProveedorA, "Set", new[] { p[1] })["state"]);
            // p[1] already sits in the production order above, so a purchase order for it is
            // refused.
            Assert.Equal("Los ítems seleccionados deben ser del proveedor, de la versión vigente y no estar en otra orden.",
                (string)Crear("PresupuestoOrdenCompra", p[0], _c.ProveedorA, "Bodega", new[] { p[1] })["message"]);
        }

        [Fact]
        public void OrdenDeProduccionSeCreaCancelaYSeTrasladaAOrdenDeCompra()
        {
            var p = _c.Presupuesto();
            // A production order for both A items, Luces and Sonido.
            var r = Crear("PresupuestoOrdenProduccion", p[0], _c.ProveedorA, "Estudio", new[] { p[1], p[2] });
            Assert.True((bool)r["state"], (string)r["message"]);
            var op = (long)r["data"];
            // A second production order, for B's Tarima. It is cancelled below so that moving an
            // unregistered order can be tested.
            var otra = (long)Crear("PresupuestoOrdenProduccion", p[0], _c.ProveedorB, "Plaza", new[] { p[3] })["data"];
            // The page encodes ó as &#243;, so the text is matched in that form.
            Assert.Contains("rdenes de producci&#243;n del presupuesto " + p[0], _sitio.Pagina("Produccion/PresupuestoOrdenProduccion/Listar?presupuestoId=" + p[0]));
            // Rows come back in the order the orders were created.
            Assert.Equal(new[] { "Estudio", "Plaza" }, Post("Produccion/PresupuestoOrdenProduccion/Listar?presupuestoId=" + p[0])["data"].Select(f => (string)f["LugarEntrega"]));
            Assert.Contains("Estudio", _sitio.Pagina("Produccion/PresupuestoOrdenProduccion/Consultar/" + op));
            Assert.True((bool)Cancelar("PresupuestoOrdenProduccion", "OrdenProduccionId", otra, "Sin fecha")["state"]);

            // Moves the production order into a new purchase order; data holds the new order's Id.
            r = Post("Produccion/PresupuestoOrdenCompra/CrearApartirOrdenProduccion", ("OrdenProduccionId", op));
            Assert.True((bool)r["state"], (string)r["message"]);
            // The new purchase order carries both items of the production order.
            Assert.Equal(2, Post("Produccion/PresupuestoItem/ListarItemsInternosPorOrdenCompra", ("ordenCompraId", (long)r["data"]))["data"].Count());
            // The production order now shows as Trasladada.
            Assert.Contains("Trasladada", _sitio.Pagina("Produccion/PresupuestoOrdenProduccion/Consultar/" + op));
            // The cancelled production order cannot be moved.
            Assert.Equal("Solo se puede trasladar una orden de producción registrada.",
                (string)Post("Produccion/PresupuestoOrdenCompra/CrearApartirOrdenProduccion", ("OrdenProduccionId", otra))["message"]);

            // Un ítem que está en una orden no se elimina; al cancelar la orden de compra que vino de la de producción, sus ítems quedan libres.
            Assert.False((bool)Post("Produccion/PresupuestoItem/Eliminar", ("id", p[1]), ("presupuestoId", p[0]))["state"]);
            // Deleting p[1] failed just above because it is in an order. Cancelling the purchase
            // order that came from the production order frees both A items again.
            Assert.True((bool)Cancelar("PresupuestoOrdenCompra", "OrdenCompraId", (long)r["data"], "Cambio de proveedor")["state"]);
            Assert.Equal(2, Post("Produccion/PresupuestoItem/ListarItemsInternosPorProveedor", ("proveedorId", _c.ProveedorA), ("presupuestoId", p[0]))["data"].Count());
        }
    }
}
