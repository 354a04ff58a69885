using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Producción: anticipos sobre ítems de un presupuesto y su desembolso.</summary>
    public class AnticiposTests : IClassFixture<ContextoOrdenes>
    {
        private readonly Sitio _sitio = new Sitio();
        private readonly ContextoOrdenes _c;

        public AnticiposTests(ContextoOrdenes c) => _c = c;

        /// <summary>
        /// Posts the fields with no token (null) and expects a JSON object back.
        /// </summary>
        private JObject Post(string ruta, params (string, object)[] campos) =>
            (JObject)_sitio.Json(ruta, null, campos);

        /// <summary>Presupuesto con el ítem "Luces" (costo 7140) al 50 % de anticipo; devuelve presupuesto, versión e ítem.</summary>
        private (long P, string V, long Item) Presupuesto()
        {
            // p[0] is the presupuesto and p[1] its item; at 50 % of the 7140 cost, up to 3570 may
            // be advanced.
            var p = _c.Presupuesto();
            Sitio.Sql("UPDATE PresupuestoItem SET PorcentajeAnticipo = 50 WHERE Id = " + p[1]);
            // The newest version of the presupuesto, kept as the text that Sitio.Sql returns.
            return (p[0], Sitio.Sql("SELECT MAX(Id) FROM PresupuestoVersion WHERE PresupuestoId = " + p[0]), p[1]);
        }

        private JObject Pedir((long P, string V, long Item) d, string valor, string razones = "Compra de material", params KeyValuePair<string, string>[] mas)
        {
            // The Crear page is loaded first because the post carries the token read from its
            // HTML.
            var ruta = "Produccion/PresupuestoItemAnticipo/Crear?presupuestoId=" + d.P + "&versionPresupuestoId=" + d.V + "&itemId=" + d.Item + "&asociado=0";
            var html = _sitio.Pagina(ruta);
            // Impuestos is always 190, so each anticipo totals valor + 190 (1000 gives 1190, 500
            // gives 690). Extra fields such as attachments go in mas.
            return (JObject)_sitio.Json(_sitio.Post("Produccion/PresupuestoItemAnticipo/Crear", Sitio.Token(html), new Dictionary<string, string>
            {
                ["PresupuestoId"] = d.P.ToString(), ["VersionPresupuestoId"] = d.V, ["Item"] = d.Item.ToString(), ["Asociado"] = "0",
                ["TipoAnticipoId"] = Sitio.Sql("SELECT MIN(Id) FROM TipoAnticipo"), ["FormaPagoId"] = Sitio.Sql("SELECT MIN(Id) FROM TipoPago"),
                ["FechaAnticipo"] = "05/03/2026", ["FechaLegalizacionAnticipo"] = "30/03/2026", ["Razones"] = razones,
                ["Anticipos[0].Id"] = d.Item.ToString(), ["Anticipos[0].ValorAnticipo"] = valor, ["Anticipos[0].Impuestos"] = "190"
            }, mas));
        }

        [Fact]
        public void AnticipoSePideConAdjuntosSeConsultaYSeCancela()
        {
            // ON CONFLICT DO NOTHING lets every test seed the same names again; Pedir then takes
            // MIN(Id) of each table.
            Sitio.Sql("INSERT INTO TipoAnticipo (Nombre) VALUES ('Anticipo de compra') ON CONFLICT DO NOTHING; INSERT INTO TipoPago (Nombre) VALUES ('Transferencia') ON CONFLICT DO NOTHING");
            var d = Presupuesto();
            Assert.Contains("rdenes de compra", _sitio.Pagina("Produccion/Presupuesto/Consultar/" + d.P));
            Assert.Contains("Anticipos del presupuesto " + d.P, _sitio.Pagina("Produccion/PresupuestoItemAnticipo/Listar?presupuestoId=" + d.P + "&versionPresupuestoId=" + d.V));
            // Each upload returns a Name and Path that are posted back as Adjuntos[i], indexed
            // from 0 without gaps.
            var adjuntos = new[] { "uno.txt", "dos.txt" }.SelectMany((n, i) =>
            {
                var f = _sitio.Json(_sitio.PostArchivos("Produccion/PresupuestoItemAnticipo/UploadFile", null, new Dictionary<string, string>(), ("file", n, "text/plain", new byte[] { 65, 66 })))["data"];
                return new[] { Campos.Par("Adjuntos[" + i + "].Name", (string)f["Name"]), Campos.Par("Adjuntos[" + i + "].Path", (string)f["Path"]) };
            }).ToArray();
            var r = Pedir(d, "1000", "Compra de material", adjuntos);
            Assert.True((bool)r["state"], (string)r["message"]);
            var id = (long)r["data"];

            // Single holds because Presupuesto() makes a new presupuesto per test, so this is its
            // only anticipo.
            var fila = Post("Produccion/PresupuestoItemAnticipo/Listar", ("presupuestoId", d.P), ("versionPresupuestoId", d.V))["data"].Single();
            Assert.Equal((id, "Registrado", 1190m), ((long)fila["Id"], (string)fila["Estado"], (decimal)fila["TotalAnticipo"]));
            // With attachments saved, the consult page must mention a .zip.
            Assert.Contains(".zip", _sitio.Pagina("Produccion/PresupuestoItemAnticipo/Consultar?presupuestoId=" + d.P + "&versionPresupuestoId=" + d.V + "&itemId=" + id));
            var item = Post("Produccion/PresupuestoItemAnticipo/ListarItemAnticipos", ("presupuestoId", d.P), ("versionPresupuestoId", d.V), ("itemId", d.Item), ("asociado", 0))["data"].Single();
            // Disponible is the 3570 ceiling less the amount requested: 3570 - 1000 = 2570. The
            // 190 in taxes does not count against it.
            Assert.Equal((1000m, 2570m), ((decimal)item["TotalSolicitado"], (decimal)item["Disponible"]));
            var detalle = Post("Produccion/PresupuestoItemAnticipo/ListarItemAnticiposDetalle", ("presupuestoId", d.P), ("versionPresupuestoId", d.V), ("itemId", id))["data"].Single();
            Assert.Equal(("Luces", 1190m), ((string)detalle["Nombre"], (decimal)detalle["ValorTotal"]));
            // One active anticipo on the item before cancelling, and 0 after.
            Assert.Equal(1, (int)Post("Produccion/PresupuestoItemAnticipo/ValidarAnticiposItem", ("itemId", d.Item), ("presupuestoId", d.P), ("versionPresupuestoId", d.V))["data"]);

            // Lo pedido no pasa del disponible; valor y razones obligatorios.
            Assert.Equal("El valor del anticipo supera el disponible del ítem (2,570.00).", (string)Pedir(d, "2600")["message"]);
            Assert.Equal("El valor del anticipo debe ser mayor que cero.", (string)Pedir(d, "0")["message"]);
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)Pedir(d, "10", "")["message"]);

            // Sent twice: the second time the anticipo is already cancelled and the request is
            // refused.
            var cancelar = new[] { ("PresupuestoId", (object)d.P), ("VersionPresupuestoId", d.V), ("ItemId", id), ("estado", true) };
            Assert.True((bool)Post("Produccion/PresupuestoItemAnticipo/Cancelar", cancelar)["state"]);
            Assert.Equal(0, (int)Post("Produccion/PresupuestoItemAnticipo/ValidarAnticiposItem", ("itemId", d.Item), ("presupuestoId", d.P), ("versionPresupuestoId", d.V))["data"]);
            Assert.Equal("Solo se puede cancelar un anticipo que no se ha desembolsado.", (string)Post("Produccion/PresupuestoItemAnticipo/Cancelar", cancelar)["message"]);
        }

        [Fact]
        public void AnticipoAprobadoSeDesembolsaYSeDeshace()
        {
            Sitio.Sql("INSERT INTO TipoAnticipo (Nombre) VALUES ('Anticipo de compra') ON CONFLICT DO NOTHING; INSERT INTO TipoPago (Nombre) VALUES ('Transferencia') ON CONFLICT DO NOTHING");
            var d = Presupuesto();
            var id = (long)Pedir(d, "500")["data"];
            Sitio.Sql("UPDATE Anticipo SET EstadoAnticipoId = 3 WHERE Id = " + id); // la aprobación es de AprobacionAnticipo
            Assert.Contains("Anticipos por estado", _sitio.Pagina("Produccion/Anticipo/Listar"));
            // The test relies on length 0 returning every row, so the new anticipo is found
            // whatever the page size.
            Assert.Contains(Post("Produccion/Anticipo/Listar", ("estadoAnticipoId", 3), ("length", 0))["data"], f => (long)f["Id"] == id);

            var ruta = "Produccion/Anticipo/Crear?presupuestoId=" + d.P + "&versionPresupuestoId=" + d.V + "&itemId=" + id;
            var campos = new Dictionary<string, string> { ["Id"] = id.ToString(), ["PresupuestoId"] = d.P.ToString(), ["VersionPresupuestoId"] = d.V,
                ["FormaPagoId"] = Sitio.Sql("SELECT MIN(Id) FROM TipoPago"), ["FechaDesembolso"] = "06/03/2026", ["Observaciones"] = "Pagado" };
            // Each disbursement post needs a fresh token from the Crear page.
            var r = (JObject)_sitio.Json(_sitio.Post("Produccion/Anticipo/Crear", Sitio.Token(_sitio.Pagina(ruta)), campos));
            Assert.True((bool)r["state"], (string)r["message"]);
            // Estado 5 after disbursement; 690 = 500 requested + 190 taxes.
            var fila = Post("Produccion/Anticipo/Listar", ("estadoAnticipoId", 5), ("length", 0))["data"].Single(f => (long)f["Id"] == id);
            Assert.Equal(690m, (decimal)fila["TotalDesembolsado"]);
            // The form date 06/03/2026 is read day first, as to_char with DD/MM/YYYY shows.
            Assert.Equal("06/03/2026", Sitio.Sql("SELECT to_char(FechaDesembolso, 'DD/MM/YYYY') FROM Anticipo WHERE Id = " + id));
            // A second disbursement is refused because the anticipo is no longer in estado 3.
            Assert.Equal("Solo se puede desembolsar un anticipo aprobado.", (string)_sitio.Json(_sitio.Post("Produccion/Anticipo/Crear", Sitio.Token(_sitio.Pagina(ruta)), campos))["message"]);

            // Undoing the disbursement returns the anticipo to Aprobado, and undoing it a second
            // time is refused.
            Assert.True((bool)Post("Produccion/PresupuestoItemAnticipo/CancelarDesembolsar", ("AnticipoId", id))["state"]);
            Assert.Equal("Aprobado", Sitio.Sql("SELECT e.Nombre FROM Anticipo a JOIN EstadoAnticipo e ON e.Id = a.EstadoAnticipoId WHERE a.Id = " + id));
            Assert.Equal("Solo se puede cancelar el desembolso de un anticipo desembolsado.", (string)Post("Produccion/PresupuestoItemAnticipo/CancelarDesembolsar", ("AnticipoId", id))["message"]);
        }
    }
}
