/*
 * Runs the supplier invoice and supplier payment screens end to end over HTTP, preparing the
 * database with direct SQL. OrdenCompra turns the fixture's budget into a purchase order and links
 * an item and an associated item to it, which give the amounts the forms show. Facturar posts the
 * invoice form with a token read from the creation page, and the local Pagar posts the payment
 * form for that invoice. EstadoOrden reads the order's state column, so each step can be checked
 * in the database. The order must exist before invoicing, and the invoice before paying.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Producción: facturas de proveedores sobre una orden de compra y sus pagos.</summary>
    public class FacturasProveedorTests : IClassFixture<ContextoOrdenes>
    {
        /// <summary>
        /// Each test instance gets its own Sitio, while xUnit shares one ContextoOrdenes across
        /// every test in the class.
        /// </summary>
        private readonly Sitio _sitio = new Sitio();
        private readonly ContextoOrdenes _c;

        public FacturasProveedorTests(ContextoOrdenes c) => _c = c;

        private JToken Accion(string ruta, params (string, object)[] campos) =>
            _sitio.Json(ruta, null, campos);

        /// <summary>Una orden de compra del proveedor A con el ítem de IVA (6000 + 1140) y su asociado (200).</summary>
        private string OrdenCompra()
        {
            // The returned array is used by position: p[0] as the budget Id, p[1] as the item Id
            // and p[4] as the associated item Id.
            var p = _c.Presupuesto();
            // INSERT ... SELECT takes the version Id from PresupuestoVersion, so it inserts one
            // order per version of the budget; only the first line of the result is kept as the
            // order Id.
            var oc = Sitio.Sql("INSERT INTO OrdenCompra (PresupuestoId, PresupuestoVersionId, ProveedorId, FormaPagoOrdenId, FechaEntrega, FechaRadicacion, FechaVigenciaInicial, " +
                "FechaVigenciaFinal, LugarEntrega, Observacion, UsuarioId) SELECT " + p[0] + ", Id, " + _c.ProveedorA + ", 1, now(), now(), now(), now(), 'Bodega', 'OC', 1 " +
                "FROM PresupuestoVersion WHERE PresupuestoId = " + p[0] + " RETURNING Id").Split('\n')[0];
            // Linking both rows gives the order its amounts: item 6000 plus associated 200 gives
            // the 6200 document value, and adding the 1140 tax gives 7340.
            Sitio.Sql("UPDATE PresupuestoItem SET OrdenCompraId = " + oc + " WHERE Id = " + p[1] + "; UPDATE PresupuestoItemAsociado SET OrdenCompraId = " + oc + " WHERE Id = " + p[4]);
            return oc;
        }

        private static string EstadoOrden(string oc) => Sitio.Sql("SELECT EstadoOrdenCompraId FROM OrdenCompra WHERE Id = " + oc);

        /// <summary>
        /// The amounts are fixed at 6200 + 1140 = 7340 to match the order. The token comes from the
        /// html argument, so the caller must load the Crear page for that order first. The extra
        /// pairs in mas carry attachment fields.
        /// </summary>
        private JObject Facturar(string oc, string html, long numero, string fecha = "05/03/2026", params KeyValuePair<string, string>[] mas) =>
            (JObject)_sitio.Json(_sitio.Post("Produccion/FacturaProveedor/Crear", Sitio.Token(html), new Dictionary<string, string>
            {
                ["OrdenCompra"] = oc, ["TipoDocumento"] = "1", ["NumeroDocumento"] = numero.ToString(), ["FechaDocumento"] = fecha, ["FechaVencimientoDocumento"] = "05/04/2026",
                ["ValorDocumento"] = "6200", ["ImpuestoDocumento"] = "1140", ["ValorTotalDocumento"] = "7340", ["Volumen"] = "0", ["Observacion"] = "Factura de luces"
            }, mas));

        [Fact]
        public void FacturaProveedorSeRegistraConAdjuntoConsultaYCancela()
        {
            Assert.Contains("Facturas de proveedores", _sitio.Pagina("Produccion/FacturaProveedor/Menu"));
            var oc = OrdenCompra();
            var html = _sitio.Pagina("Produccion/FacturaProveedor/Crear/" + oc);
            // The Crear page pre-fills the values derived from the linked rows: 6200 for the
            // document and 7340 for the total.
            Assert.Contains("value=\"6200\"", html);
            Assert.Contains("value=\"7340\"", html);
            Assert.Contains(Accion("Produccion/FacturaProveedor/ListarTipoDocumento")["data"], t => (string)t["Text"] == "Factura");
            // The upload reply gives Name, Path and OriginalName. The next call sends them back as
            // Adjuntos[0] fields to attach the file to the invoice.
            var subido = _sitio.Json(_sitio.PostArchivos("Produccion/FacturaProveedor/CrearUpload", null, new Dictionary<string, string>(), ("file", "factura.pdf", "application/pdf", new byte[] { 37, 80, 68, 70 })))["data"];
            // The ticks remainder is below one billion and differs from run to run, so the first
            // Facturar does not collide with an invoice number left in the database.
            var numero = System.DateTime.Now.Ticks % 1000000000;
            var r = Facturar(oc, html, numero, "05/03/2026", Campos.Par("Adjuntos[0].Name", subido["Name"]), Campos.Par("Adjuntos[0].Path", subido["Path"]),
                Campos.Par("Adjuntos[0].OriginalName", subido["OriginalName"]));
            Assert.True((bool)r["state"], (string)r["message"]);
            var id = (string)r["data"];
            // Registering the invoice moves the order to state 3.
            Assert.Equal("3", EstadoOrden(oc));
            // Reusing the number on the same order is rejected before anything is stored.
            Assert.Equal("Ya existe un documento con ese número para la orden de compra.", (string)Facturar(oc, html, numero)["message"]);
            // numero + 1 keeps the duplicate rule out of the way, so the rejection comes from the
            // empty document date.
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)Facturar(oc, html, numero + 1, "")["message"]);

            // The order has exactly one invoice; Single would throw if the rejected attempts had
            // been stored.
            Assert.Equal(7340.0, (double)Accion("Produccion/FacturaProveedor/ListarPorId/" + oc, ("length", 0))["data"].Single()["ValorTotalDocumento"]);
            Assert.Contains(Accion("Produccion/FacturaProveedor/Listar", ("length", 0), ("search.value", numero))["data"], f => (string)f["Id"] == id);
            Assert.Equal("Facturada pendiente por aprobar", (string)Accion("Produccion/FacturaProveedor/ConsultarFactura/" + id)["data"]["EstadoOrden"]);
            var detalle = Accion("Produccion/FacturaProveedor/ConsultarFacturaOrden", ("ordenId", oc), ("factura", numero))["data"];
            Assert.Contains("Produccion/FacturaProveedor", (string)detalle["AdjuntoComprimido"]);
            Assert.Contains("Factura de luces", _sitio.Pagina("Produccion/FacturaProveedor/Consultar?ordenCompraId=" + oc));
            // No advances were registered for this order, so the advance list is empty.
            Assert.Empty(Accion("Produccion/FacturaProveedor/ListarAnticipo/" + oc, ("length", 0))["data"]);

            // Cancel takes the order Id as "id" and the invoice Id as "factura". Cancelling
            // returns the order to state 1, and a second cancel of the same invoice fails with the
            // "no existe o ya está cancelada" message.
            Assert.True((bool)Accion("Produccion/FacturaProveedor/Cancelar", ("id", oc), ("factura", id))["state"]);
            Assert.Equal("1", EstadoOrden(oc));
            Assert.Equal("La factura no existe o ya está cancelada.", (string)Accion("Produccion/FacturaProveedor/Cancelar", ("id", oc), ("factura", id))["message"]);
        }
        [Fact]
        public void PagoProveedorPagaLaOrdenYSeCancelaConObservaciones()
        {
            Assert.Contains("Pagos a proveedores", _sitio.Pagina("Produccion/FacturaPagoProveedor/Menu"));
            var oc = OrdenCompra();
            var numero = System.DateTime.Now.Ticks % 1000000000;
            var factura = (string)Facturar(oc, _sitio.Pagina("Produccion/FacturaProveedor/Crear/" + oc), numero)["data"];
            // Sends the payment for this order and invoice: the invoice Id goes in
            // NumeroFacturaProveedorId and the document number goes as text in Factura. Callers
            // vary only the date and the extra fields.
            JObject Pagar(string fecha, params KeyValuePair<string, string>[] mas) => _sitio.Enviar("Produccion/FacturaPagoProveedor/Crear", new Dictionary<string, string>
            {
                ["NumeroOrdenCompra"] = oc, ["NumeroFacturaProveedorId"] = factura, ["Factura"] = numero.ToString(), ["FechaPago"] = fecha, ["ValorIvaFactura"] = "340"
            }, mas);
            var soporte = _sitio.Json(_sitio.PostArchivos("Produccion/FacturaProveedor/CrearUpload", null, new Dictionary<string, string>(), ("file", "soporte.pdf", "application/pdf", new byte[] { 37, 80, 68, 70 })))["data"];
            // The support file is attached the same way as the invoice attachment, from the upload
            // reply fields.
            var r = Pagar("10/03/2026", Campos.Par("Adjuntos[0].Name", soporte["Name"]), Campos.Par("Adjuntos[0].Path", soporte["Path"]), Campos.Par("Adjuntos[0].OriginalName", soporte["OriginalName"]));
            Assert.True((bool)r["state"], (string)r["message"]);
            var pago = (string)r["data"];
            // Paying moves the order from state 3 to state 5.
            Assert.Equal("5", EstadoOrden(oc));
            // The invoice already has a payment, so a second one is refused even with a different
            // date.
            Assert.Equal("La factura ya tiene un pago registrado.", (string)Pagar("11/03/2026")["message"]);
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)Pagar("")["message"]);

            Assert.Contains(Accion("Produccion/FacturaPagoProveedor/ListarEmpresas")["data"], e => (string)e["Value"] == _c.Empresa);
            Assert.Contains(Accion("Produccion/FacturaPagoProveedor/ListarOts", ("empresaId", _c.Empresa), ("clienteId", _c.Cliente), ("productoId", _c.Producto)), o => (string)o["Value"] == _c.Ot);
            // The list is filtered by company, and the test picks the single row whose IdFactura
            // is this invoice.
            var fila = Accion("Produccion/FacturaPagoProveedor/Listar", ("empresaId", _c.Empresa), ("length", 0))["data"].Single(f => (string)f["IdFactura"] == factura);
            Assert.Equal(pago, (string)fila["NumeroPago"]);
            Assert.Equal("Pagado", (string)fila["EstadoPago"]);
            var consulta = _sitio.Pagina("Produccion/FacturaPagoProveedor/Consultar?idPagoProveedor=" + pago);
            Assert.Contains("Pagado", consulta);
            // Takes the href of the "Soporte del pago" link from the consult page. The bytes
            // downloaded from it must equal the uploaded ones.
            var enlace = System.Text.RegularExpressions.Regex.Match(consulta, "href=\"([^\"]+)\">Soporte del pago").Groups[1].Value;
            Assert.Equal(new byte[] { 37, 80, 68, 70 }, _sitio.Get(enlace.TrimStart('/')).Content.ReadAsByteArrayAsync().Result);

            var cancelar = "Produccion/FacturaPagoProveedor/Cancelar?idPagoProveedor=" + pago + "&idFactura=" + numero + "&idOrdenCompra=" + oc;
            var campos = new Dictionary<string, string> { ["idPagoProveedor"] = pago, ["idFactura"] = numero.ToString(), ["idOrdenCompra"] = oc };
            // The token comes from the cancel page opened with the same three values in the query
            // string. Both posts below reuse that token.
            var token = Sitio.Token(_sitio.Pagina(cancelar));
            // Without Observacion the cancellation is refused with the form message.
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_sitio.Json(_sitio.Post("Produccion/FacturaPagoProveedor/Cancelar", token, campos))["message"]);
            campos["Observacion"] = "Pago duplicado en el banco";
            // Once the observation is added, the cancellation succeeds. The order goes back to
            // state 3 and the payment row reads Cancelado.
            Assert.True((bool)_sitio.Json(_sitio.Post("Produccion/FacturaPagoProveedor/Cancelar", token, campos))["state"]);
            Assert.Equal("3", EstadoOrden(oc));
            Assert.Equal("Cancelado", (string)Accion("Produccion/FacturaPagoProveedor/Listar", ("empresaId", _c.Empresa), ("length", 0))["data"].Single(f => (string)f["IdFactura"] == factura)["EstadoPago"]);
        }
    }
}
