/*
 * Runs one end-to-end scenario for legalizing an advance payment through the
 * Produccion/Legalizacion pages and JSON actions. It writes an already disbursed advance, a
 * company tax of 19 and a 4 % withholding straight into the database. It then creates a
 * legalization, adds, edits and cancels invoices, and creates and cancels a new version, checking
 * totals and states after each step. The steps build on each other and must run in the order
 * written. Post sends fields without a form token, while Enviar first loads a page so that page's
 * token travels with the form.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Producción: legalizaciones de un anticipo desembolsado (facturas, impuestos, retenciones, versiones).</summary>
    public class LegalizacionesTests : IClassFixture<ContextoOrdenes>
    {
        private readonly Sitio _sitio = new Sitio();
        /// <summary>
        /// Set by the constructor from the xUnit class fixture, which xUnit creates once and hands
        /// to every test instance of this class.
        /// </summary>
        private readonly ContextoOrdenes _c;

        public LegalizacionesTests(ContextoOrdenes c) => _c = c;

        /// <summary>
        /// Sends the name/value pairs with no form token and casts the reply to JObject, so a reply
        /// that is not a JSON object throws here.
        /// </summary>
        private JObject Post(string ruta, params (string, object)[] campos) =>
            (JObject)_sitio.Json(ruta, null, campos);

        /// <summary>
        /// Builds one invoice's fields with a fixed date, number, NIT and supplier. CiudadId is
        /// queried on every call as the lowest Ciudad Id, so a Ciudad row is expected to exist.
        /// </summary>
        private static Dictionary<string, string> Factura(string concepto, string valor) => new Dictionary<string, string>
        {
            ["Concepto"] = concepto, ["ValorItem"] = valor, ["FechaFactura"] = "07/03/2026", ["NumeroFactura"] = "F-1", ["Nit"] = "900", ["Beneficiario"] = "Ferretería",
            ["Telefono"] = "555", ["CiudadId"] = Sitio.Sql("SELECT MIN(Id) FROM Ciudad"), ["Direccion"] = "Calle 123"
        };

        /// <summary>
        /// Loads the named page so its token goes with the post, then sends campos plus any extra
        /// pairs to the action under Produccion/Legalizacion.
        /// </summary>
        private JObject Enviar(string accion, string pagina, Dictionary<string, string> campos, params KeyValuePair<string, string>[] mas) =>
            (JObject)_sitio.Json(_sitio.Post("Produccion/Legalizacion/" + accion, Sitio.Token(_sitio.Pagina(pagina)), campos, mas));

        [Fact]
        public void LegalizacionConFacturasImpuestosRetencionesYVersiones()
        {
            // ON CONFLICT DO NOTHING lets the statement succeed even when conflicting type rows
            // already exist; the advance below takes the lowest Id of each type either way.
            Sitio.Sql("INSERT INTO TipoAnticipo (Nombre) VALUES ('Anticipo de compra') ON CONFLICT DO NOTHING; INSERT INTO TipoPago (Nombre) VALUES ('Transferencia') ON CONFLICT DO NOTHING");
            // p[0] is used as the budget Id in the SQL below. The advance insert aggregates over
            // the cross join of versions and types, so it yields one row with the latest version
            // Id and the lowest type Ids. Split('\n')[0] keeps the first returned line as the new
            // Id.
            var p = _c.Presupuesto();
            // Anticipo ya desembolsado (su solicitud y desembolso están en AnticiposTests); la empresa tiene el IVA del contexto; una retención del 4 %.
            var anticipo = Sitio.Sql("INSERT INTO Anticipo (PresupuestoId, PresupuestoVersionId, TipoAnticipoId, TipoPagoId, FechaAnticipo, FechaLegalizacionAnticipo, Razones, " +
                "EstadoAnticipoId, UsuarioId, TotalDesembolsado) SELECT " + p[0] + ", MAX(v.Id), MIN(ta.Id), MIN(tp.Id), '2026-03-01', '2026-03-30', 'Compras', 5, 1, 1000 " +
                "FROM PresupuestoVersion v, TipoAnticipo ta, TipoPago tp WHERE v.PresupuestoId = " + p[0] + " RETURNING Id").Split('\n')[0];
            // Gives the context company the tax with value '19'; the option and tax lookups below
            // must return it as Porcentaje 19.
            Sitio.Sql("INSERT INTO EmpresaImpuesto (EmpresaId, ImpuestoId, PeriocidadId, Valor, FechaVencimiento) VALUES (" + _c.Empresa + ", " + _c.Impuesto + ", 1, '19', '2026-12-31')");
            // The withholding carries Porcentaje 4, and its name includes the advance Id, so each
            // run creates a different name.
            var rte = Sitio.Sql("INSERT INTO Impuesto (Nombre, PaisId, TipoImpuestoId, Porcentaje) VALUES ('RTE " + anticipo + "', 1, 2, 4) RETURNING Id").Split('\n')[0];

            Assert.Contains("Legalizaciones del presupuesto " + p[0], _sitio.Pagina("Produccion/Legalizacion/Listar/" + p[0]));
            Assert.Contains(Post("Produccion/Legalizacion/ListarAnticipos", ("presupuestoId", p[0]))["data"], f => (string)f["Id"] == anticipo);
            Assert.Equal(19.0, (double)Post("Produccion/Legalizacion/ListarOpcionesPorEmpresa", ("idAnticipo", anticipo))["data"].Single()["Porcentaje"]);
            Assert.Equal(19.0, (double)Post("Produccion/Legalizacion/ConsultarImpuestosEmpresa", ("anticipoId", anticipo), ("impuestoId", _c.Impuesto))["data"].Single()["Porcentaje"]);
            // RetencionesEmpresa reports the percentage under Value, not Porcentaje.
            Assert.Equal(4.0, (double)Post("Produccion/Legalizacion/RetencionesEmpresa", ("retenciones", rte))["data"].Single()["Value"]);

            // Crear: 100 + IVA 19 - retención 4 = 115; el anticipo solo tiene una legalización vigente; los campos son obligatorios.
            var campos = Factura("Tornillos", "100");
            campos["AnticipoId"] = anticipo;
            campos["ImpuestoId"] = _c.Impuesto;
            // Retenciones goes as an extra pair beside the invoice fields. The 19 is 19 % of 100
            // and the 4 is 4 % of 100, which gives the total checked below. The server message is
            // the failure text.
            var r = Enviar("Crear", "Produccion/Legalizacion/Crear", campos, Campos.Par("Retenciones", rte));
            Assert.True((bool)r["state"], (string)r["message"]);
            // data carries the new legalization's Id, which every later step uses.
            var id = (long)r["data"];
            // Single fails unless the budget lists exactly this one legalization.
            var fila = Post("Produccion/Legalizacion/Listar/" + p[0])["data"].Single();
            Assert.Equal((115m, "Registrada", 1), ((decimal)fila["TotalLegalizado"], (string)fila["Estado"], (int)fila["Version"]));
            // The same fields sent to Crear a second time are refused, because the advance already
            // has a legalization.
            Assert.Equal("El anticipo ya tiene una legalización: agregue las facturas a ella.", (string)Enviar("Crear", "Produccion/Legalizacion/Crear", campos)["message"]);
            // With Concepto blank, CrearItem must reject the invoice. LegalizacionId is appended
            // through Concat and ToDictionary, which would throw if campos already held that key.
            campos["Concepto"] = "";
            Assert.Equal("Debe diligenciar los campos obligatorios.", (string)_sitio.Json(_sitio.Post("Produccion/Legalizacion/CrearItem",
                Sitio.Token(_sitio.Pagina("Produccion/Legalizacion/CrearItem?legalizacionId=" + id + "&anticipoId=" + anticipo)), campos.Concat(new[] { Campos.Par("LegalizacionId", id) }).ToDictionary(c => c.Key, c => c.Value)))["message"]);

            // Otra factura con impuesto manual; editarla; cancelar la primera.
            var segunda = Factura("Pintura", "50");
            segunda["LegalizacionId"] = id.ToString();
            // With Manual true, the tax is taken from TotalImpuestos, and no withholding is sent:
            // 50 + 5 = 55, so the legalization shows 115 + 55 = 170.
            segunda["Manual"] = "true";
            segunda["TotalImpuestos"] = "5";
            Assert.True((bool)Enviar("CrearItem", "Produccion/Legalizacion/CrearItem?legalizacionId=" + id + "&anticipoId=" + anticipo, segunda)["state"]);
            Assert.Contains("170", _sitio.Pagina("Produccion/Legalizacion/Consultar?legalizacionId=" + id));
            var items = Post("Produccion/Legalizacion/ListarItemDetalle", ("legalizacionId", id))["data"];
            // The items come back in creation order, the first invoice at 115 and the manual one
            // at 55, so items[1] is the one edited below.
            Assert.Equal(new[] { 115m, 55m }, items.Select(i => (decimal)i["Total"]));
            var item = (long)items[1]["Id"];
            Assert.Contains("Facturas de la legalizaci", _sitio.Pagina("Produccion/Legalizacion/ConsultarItemAEditar?idPresupuesto=" + p[0] + "&idLegalizacion=" + id + "&idAnticipo=" + anticipo));
            // The edited invoice keeps a manual tax of 5: 1234567.89 + 5 = 1234572.89. Once the
            // first invoice is cancelled, that amount is the whole legalized total.
            var editar = Factura("Pintura blanca", "1234567.89");
            editar["Id"] = item.ToString();
            editar["Manual"] = "true";
            editar["TotalImpuestos"] = "5";
            Assert.True((bool)Enviar("Editar", "Produccion/Legalizacion/Editar/" + item, editar)["state"]);
            // The item Id is sent under the key legaliacionItemId, spelled as written.
            Assert.True((bool)Post("Produccion/Legalizacion/CancelarItem", ("legalizacionId", id), ("legaliacionItemId", (long)items[0]["Id"]))["state"]);
            Assert.Equal(1234572.89m, (decimal)Post("Produccion/Legalizacion/Listar/" + p[0])["data"].Single()["TotalLegalizado"]);

            // Nueva versión con las facturas vigentes; la anterior queda cancelada; cancelar la nueva.
            r = Post("Produccion/Legalizacion/CrearVersion", ("LegalizacionId", id));
            Assert.True((bool)r["state"], (string)r["message"]);
            // CrearVersion returns the new version's Id and its Items; only the invoice still in
            // force is carried into it.
            var nueva = (long)r["data"]["Id"];
            Assert.Equal("Pintura blanca", (string)r["data"]["Items"].Single()["Concepto"]);
            Assert.Equal(new[] { "Cancelada", "Registrada" }, Post("Produccion/Legalizacion/Listar/" + p[0])["data"].Select(f => (string)f["Estado"]));
            // The first cancel of the new version succeeds. Sending the same request again is
            // answered with the refusal message checked next.
            Assert.True((bool)Post("Produccion/Legalizacion/Cancelar", ("legalizacionId", nueva), ("estado", true))["state"]);
            Assert.Equal("Solo se puede cancelar una legalización que no está aprobada.", (string)Post("Produccion/Legalizacion/Cancelar", ("legalizacionId", nueva), ("estado", true))["message"]);
        }
    }
}
