/*
 * Runs the customer invoice and customer payment screens and checks how each action moves the
 * budget's state by name. Presupuesto inserts an approved budget with one item worth 1000.
 * Facturar posts the invoice form, and the local Pagar posts payments against one invoice. Accion
 * posts other actions with a token fetched once from the invoice creation page and then cached in
 * _token. Each test creates its own budget, so the amounts in the checks start from a known 1000.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Producción: facturas de clientes sobre un presupuesto y sus pagos (estados del presupuesto).</summary>
    public class FacturasTests : IClassFixture<ContextoPresupuesto>
    {
        private readonly Sitio _sitio = new Sitio();
        private readonly ContextoPresupuesto _c;

        public FacturasTests(ContextoPresupuesto c) => _c = c;

        /// <summary>Un presupuesto aprobado por el cliente con un ítem de valor externo 1000 (sin impuestos).</summary>
        private string Presupuesto()
        {
            // The budget starts in state 5, the state the first test expects back once every
            // invoice is cancelled. Only the first line of the SQL result is kept as the Id.
            var id = Sitio.Sql("INSERT INTO Presupuesto (EmpresaId, TipoPresupuestoId, ClasificacionPresupuestoId, CentroCostoId, ClienteId, OrdenTrabajoId, EstadoPresupuestoId, UsuarioId) " +
                "VALUES (" + _c.Empresa + ", 3, 1, 1, " + _c.Cliente + ", " + _c.Ot + ", 5, 1) RETURNING Id").Split('\n')[0];
            // The CTE inserts the version and then its single item, with external value 1000, in
            // one statement, using the new version's Id.
            Sitio.Sql("WITH v AS (INSERT INTO PresupuestoVersion (PresupuestoId, VersionInterna, VersionExterna, Referencia, VigenciaInicial, VigenciaFinal, UsuarioId) " +
                "VALUES (" + id + ", 1, 1, 'Factura', now(), now(), 1) RETURNING Id) INSERT INTO PresupuestoItem (PresupuestoVersionId, Orden, ValorUnitarioExterno) SELECT Id, 1, 1000 FROM v");
            // A matching history row is written with the same version data and state.
            Sitio.Sql("INSERT INTO PresupuestoHistorico (PresupuestoId, VersionInterna, VersionExterna, Referencia, VigenciaInicial, VigenciaFinal, EstadoPresupuestoId, UsuarioId) " +
                "VALUES (" + id + ", 1, 1, 'Factura', now(), now(), 5, 1)");
            return id;
        }

        /// <summary>
        /// Filled on the first Accion call and reused by every later call on this instance.
        /// </summary>
        private string _token;

        /// <summary>
        /// Values are converted with the invariant culture, so numbers are sent with a dot and no
        /// culture-specific grouping.
        /// </summary>
        private JToken Accion(string ruta, params (string, object)[] campos) =>
            _sitio.Json(_sitio.Post(ruta, _token ?? (_token = Sitio.Token(_sitio.Pagina("Produccion/FacturaCliente/Crear"))), campos.ToDictionary(c => c.Item1, c => System.Convert.ToString(c.Item2, System.Globalization.CultureInfo.InvariantCulture))));

        /// <summary>
        /// Returns the state's name rather than its Id, which is what the assertions compare.
        /// </summary>
        private static string Estado(string presupuestoId) =>
            Sitio.Sql("SELECT e.Nombre FROM Presupuesto p JOIN EstadoPresupuesto e ON e.Id = p.EstadoPresupuestoId WHERE p.Id = " + presupuestoId);

        /// <summary>
        /// Company, customer, product and work order come from the fixture; the date and file path
        /// are fixed. valor and iva are sent separately, and both count against the pending amount.
        /// </summary>
        private JObject Facturar(string presupuestoId, string numero, decimal valor, decimal iva = 0) =>
            _sitio.Enviar("Produccion/FacturaCliente/Crear", new Dictionary<string, string>
            {
                ["EmpresaId"] = _c.Empresa, ["ClienteId"] = _c.Cliente, ["ProductoId"] = _c.Producto, ["OrdenTrabajoId"] = _c.Ot, ["PresupuestoId"] = presupuestoId,
                ["NumeroFactura"] = numero, ["FechaFactura"] = "15/03/2026", ["ValorFacturaSinIva"] = valor.ToString(System.Globalization.CultureInfo.InvariantCulture),
                ["ValorIvaFactura"] = iva.ToString(System.Globalization.CultureInfo.InvariantCulture), ["Archivo"] = "temp/factura.pdf"
            });

        [Fact]
        public void FacturaClienteSeCreaListaConsultaYCancelaMoviendoElEstadoDelPresupuesto()
        {
            Assert.Contains("Facturas de clientes", _sitio.Pagina("Produccion/FacturaCliente/Menu"));
            var ppto = Presupuesto();
            var numero = Sitio.Unico("FC");
            // A 300 invoice plus 100 tax totals 400, so the pending amount drops from 1000 to 600
            // and the budget becomes partially invoiced.
            var r = Facturar(ppto, numero, 300, 100);
            Assert.True((bool)r["state"], (string)r["message"]);
            var id = (long)r["data"][0];
            Assert.Equal("Parcialmente facturado", Estado(ppto));
            Assert.Equal(600m, (decimal)Accion("Produccion/Presupuesto/ConsultarValorPendienteFacturar/" + ppto)["data"]);

            // The March date window contains the 15/03 invoice; Single finds it by its unique
            // number.
            var fila = (JObject)Accion("Produccion/FacturaCliente/Listar", ("empresaId", _c.Empresa), ("fechaInico", "01/03/2026"), ("fechaFin", "31/03/2026"), ("length", 0))["data"]
                .Single(f => (string)f["Factura"] == numero);
            Assert.Equal(400m, (decimal)fila["Total"]);
            Assert.Equal("Registrada", (string)fila["EstadoFactura"]);
            // A window starting in April excludes the invoice dated in March.
            Assert.Empty(Accion("Produccion/FacturaCliente/Listar", ("empresaId", _c.Empresa), ("fechaInico", "01/04/2026"), ("length", 0))["data"]);
            Assert.Contains(numero, _sitio.Pagina("Produccion/FacturaCliente/Consultar?facturaId=" + id));
            Assert.Equal(ppto, (string)Accion("Produccion/FacturaCliente/ConsultarDetalleFacturaCliente", ("facturaId", id))["data"]["NumeroPresupuesto"]);
            Assert.Equal(numero, (string)Accion("Produccion/FacturaCliente/ListarOpcionesPorPresupuesto/" + ppto)["data"].Single()["Text"]);
            Assert.Equal(400.0, (double)Accion("Produccion/FacturaCliente/ConsultarValoresTotales/" + id)["data"]["ValorTotalFactura"]);

            // Más de lo pendiente, el mismo número o sin número: rechazados.
            Assert.StartsWith("El valor de la factura supera el valor pendiente", (string)Facturar(ppto, Sitio.Unico("FC"), 601)["message"]);
            Assert.Equal("Ya existe una factura registrada con ese número.", (string)Facturar(ppto, numero, 10)["message"]);
            Assert.Equal("Debe diligenciar el presupuesto, el número, la fecha y el valor de la factura.", (string)Facturar(ppto, "", 10)["message"]);

            // Exactly 600 uses up the pending amount, so the budget becomes fully invoiced.
            var segunda = (long)Facturar(ppto, Sitio.Unico("FC"), 600)["data"][0];
            Assert.Equal("Facturado", Estado(ppto));
            Assert.Contains("Facturas del presupuesto", _sitio.Pagina("Produccion/FacturaCliente/Historico/" + ppto));
            // Cancelling the second invoice restores the partial state; cancelling the first as
            // well returns the budget to "Aprobado por el cliente".
            Assert.True((bool)Accion("Produccion/FacturaCliente/Cancelar", ("facturaId", segunda), ("presupuestoId", ppto))["state"]);
            Assert.Equal("Parcialmente facturado", Estado(ppto));
            Assert.Equal("La factura no existe o ya está cancelada.", (string)Accion("Produccion/FacturaCliente/Cancelar", ("facturaId", segunda), ("presupuestoId", ppto))["message"]);
            Assert.True((bool)Accion("Produccion/FacturaCliente/Cancelar", ("facturaId", id), ("presupuestoId", ppto))["state"]);
            Assert.Equal("Aprobado por el cliente", Estado(ppto));
            var historico = Accion("Produccion/FacturaCliente/VerHistorico/" + ppto, ("length", 0))["data"];
            // Both cancelled invoices appear in the history with sigla C, and the first names the
            // admin user who cancelled it.
            Assert.Equal(new[] { "C", "C" }, historico.Select(h => (string)h["EstadoSigla"]));
            Assert.Equal("admin", (string)historico[0]["UsuarioRechazo"]);
        }

        [Fact]
        public void FacturaClienteOfreceClientesProductosOtsImpuestosYSubeArchivo()
        {
            Assert.Contains("Registrar factura", _sitio.Pagina("Produccion/FacturaCliente/Crear"));
            // The lists cascade: customers by company, products by customer, then work orders by
            // all three.
            Assert.Contains(Accion("Produccion/FacturaCliente/ListarClientes/" + _c.Empresa), o => (string)o["Value"] == _c.Cliente);
            Assert.Contains(Accion("Produccion/FacturaCliente/ListarProductos/" + _c.Cliente), o => (string)o["Value"] == _c.Producto);
            Assert.Contains(Accion("Produccion/FacturaCliente/ListarOts", ("empresaId", _c.Empresa), ("clienteId", _c.Cliente), ("productoId", _c.Producto)), o => (string)o["Value"] == _c.Ot);
            // The tax is attached to the lowest Pais Id at 19 percent; its detail must report that
            // same percentage.
            var iva = Sitio.Sql("INSERT INTO Impuesto (Nombre, PaisId, TipoImpuestoId, Porcentaje) SELECT '" + Sitio.Unico("IVA") + "', MIN(p.Id), 1, 19 FROM Pais p RETURNING Id").Split('\n')[0];
            Assert.Equal(19.0, (double)Accion("Produccion/FacturaCliente/ConsultarDetalleImpuesto/" + iva)["Porcentaje"]);
            var subido = _sitio.Json(_sitio.PostArchivos("Produccion/FacturaCliente/UploadArchivoCrear", null, new Dictionary<string, string>(), ("file", "factura.png", "image/png", new byte[] { 137, 80, 78, 71 })));
            Assert.True((bool)subido["state"], (string)subido["message"]);
            Assert.Equal("factura.png", (string)subido["data"]["OriginalName"]);
        }

        [Fact]
        public void PagosDeClienteMuevenElPresupuestoAPagadoYSeCancelan()
        {
            Assert.Contains("Pagos de clientes", _sitio.Pagina("Produccion/FacturaPagoCliente/Menu"));
            var ppto = Presupuesto();
            // A single invoice for the full 1000 leaves a balance of 1000 to pay.
            var factura = (string)Facturar(ppto, Sitio.Unico("FP"), 1000)["data"][0];
            JObject Pagar(decimal valor, string fecha = "20/03/2026") => _sitio.Enviar("Produccion/FacturaPagoCliente/Crear", new Dictionary<string, string>
            {
                ["EmpresaId"] = _c.Empresa, ["ClienteId"] = _c.Cliente, ["PresupuestoId"] = ppto, ["FacturaId"] = factura, ["TipoPagoId"] = "1",
                ["ValorPagado"] = valor.ToString(System.Globalization.CultureInfo.InvariantCulture), ["FechaPago"] = fecha
            });
            // 400 paid leaves a balance of 600 and the budget partially paid.
            var r = Pagar(400);
            Assert.True((bool)r["state"], (string)r["message"]);
            Assert.Equal("Pagado parcialmente", Estado(ppto));
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)Pagar(100, "")["message"]);
            // The empty-date and 601 attempts are both rejected. The 600 that follows exactly
            // clears the balance, and the payments total 1000.
            Assert.StartsWith("El valor del pago supera el saldo de la factura", (string)Pagar(601)["message"]);
            var ultimo = (string)Pagar(600)["data"];
            Assert.Equal("Pagado", Estado(ppto));
            Assert.Equal(1000.0, (double)Accion("Produccion/FacturaCliente/ConsultarValoresTotales/" + factura)["data"]["ValorTotalPagoCliente"]);

            // Only the 400 and 600 payments are listed, in that order, so neither rejected attempt
            // stored a row.
            var pagos = Accion("Produccion/FacturaPagoCliente/Listar", ("empresaId", _c.Empresa), ("length", 0))["data"].Where(p => (string)p["NumeroInternoFactura"] == factura).ToList();
            Assert.Equal(new[] { 400.0, 600.0 }, pagos.Select(p => (double)p["TotalPago"]));
            Assert.Contains("Cancelar pago", _sitio.Pagina("Produccion/FacturaPagoCliente/Consultar?idPagoCliente=" + ultimo));
            // Cancelling the last 600 payment leaves only 400 paid, so the budget goes back to
            // partially paid and the payment shows as cancelled.
            Assert.True((bool)Accion("Produccion/FacturaPagoCliente/Cancelar", ("id", ultimo))["state"]);
            Assert.Equal("Pagado parcialmente", Estado(ppto));
            Assert.Contains("Cancelado", _sitio.Pagina("Produccion/FacturaPagoCliente/Consultar?idPagoCliente=" + ultimo));
        }
    }
}
