/*
 * Tests the production document review flow end to end through the site. A purchase order with one
 * supplier invoice is inserted straight into the database. The invoice is sent for review and then
 * approved or rejected, and each step is checked through the send and review listings and their
 * histories. Factura builds the data, Enviar sends it and Lista reads listings, and all of them
 * post through Post to this instance's Sitio. The ContextoOrdenes fixture supplies the budget and
 * supplier that orders hang on, and both tests share it; each test creates its own order and
 * filters listings by that order's Id.
 */
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Producción: documentos (facturas de proveedor) enviados a revisión, y su revisión (aprobar, rechazar, históricos).</summary>
    public class DocumentosTests : IClassFixture<ContextoOrdenes>
    {
        private readonly Sitio _sitio = new Sitio();
        /// <summary>
        /// Shared by both tests of the class, since xUnit creates the fixture once and passes it to
        /// every test instance.
        /// </summary>
        private readonly ContextoOrdenes _c;

        public DocumentosTests(ContextoOrdenes c) => _c = c;

        /// <summary>
        /// Casts the parsed response to JObject, so it expects the endpoint to answer with a JSON
        /// object rather than an array.
        /// </summary>
        private JObject Post(string ruta, string token, params (string, object)[] campos) =>
            (JObject)_sitio.Json(ruta, token, campos);

        /// <summary>Una orden de compra con una factura registrada; devuelve los Id de la orden y de la factura.</summary>
        private string[] Factura()
        {
            // First budget Id from the fixture; the order and the invoice are both tied to it.
            var p = _c.Presupuesto()[0];
            // The CTE inserts one OrdenCompra per PresupuestoVersion row of the budget, then one
            // FacturaProveedor per inserted order, numbered 4700 + order Id. The code keeps only
            // the first returned line "orderId invoiceId" and splits it on the space. For example,
            // "12 30" gives ["12", "30"]. The invoice date 2026-03-05 is what the listing later
            // shows as 05/03/2026.
            return Sitio.Sql("WITH o AS (INSERT INTO OrdenCompra (PresupuestoId, PresupuestoVersionId, ProveedorId, FormaPagoOrdenId, FechaEntrega, FechaRadicacion, FechaVigenciaInicial, " +
                "FechaVigenciaFinal, LugarEntrega, Observacion, EstadoOrdenCompraId, UsuarioId) SELECT " + p + ", Id, " + _c.ProveedorA + ", 1, now(), now(), now(), now(), 'Bodega', 'OC', 3, 1 " +
                "FROM PresupuestoVersion WHERE PresupuestoId = " + p + " RETURNING Id) INSERT INTO FacturaProveedor (OrdenCompraId, TipoDocumentoId, NumeroDocumento, FechaDocumento, " +
                "FechaVencimiento, ValorDocumento, UsuarioId) SELECT Id, 1, 4700 + Id, '2026-03-05', '2026-04-05', 100, 1 FROM o RETURNING OrdenCompraId || ' ' || Id").Split('\n')[0].Split(' ');
        }

        /// <summary>
        /// Sends a single invoice with user 1 as its only reviewer and without a token.
        /// </summary>
        private JObject Enviar(string factura) =>
            Post("Produccion/EnviarDocumento/EnviarDocumento", null, ("ListaDocumento[0].FacturaId", factura), ("ListaUsuario", 1));

        /// <summary>
        /// Appends length=0 to the caller's filters and returns only the "data" array of the
        /// answer.
        /// </summary>
        private JToken Lista(string ruta, params (string, object)[] filtros) =>
            Post(ruta, null, filtros.Concat(new (string, object)[] { ("length", 0) }).ToArray())["data"];

        [Fact]
        public void DocumentoSeEnviaARevisionConCorreoYSeAprueba()
        {
            Assert.Contains("Revisar documentos", _sitio.Pagina("Produccion/Menu"));
            var f = Factura();
            string oc = f[0], factura = f[1];
            // The history page of the order carries the order Id in its heading.
            Assert.Contains("Enviar documentos a revisión de la orden de compra " + oc, _sitio.Pagina("Produccion/EnviarDocumento/VerHistoricoAnticipoDocumento/" + oc));
            // A fresh invoice is the only document pending to send for its order, so Single holds.
            var fila = Lista("Produccion/EnviarDocumento/ListarDocumento/" + oc).Single();
            Assert.Equal(factura, (string)fila["DocumentoId"]);
            Assert.Equal("Factura", (string)fila["Tipo"]);
            Assert.Equal("05/03/2026", (string)fila["Fecha"]);
            // A search text that matches nothing gives an empty list rather than an error.
            Assert.Empty(Lista("Produccion/EnviarDocumento/ListarDocumento/" + oc, ("parametro", "x")));

            // Each required list is checked on its own: first without documents, then without
            // reviewers.
            Assert.Equal("Debe seleccionar al menos un documento.", (string)Post("Produccion/EnviarDocumento/EnviarDocumento", null, ("ListaUsuario", "1"))["message"]);
            Assert.Equal("Debe seleccionar al menos un usuario que revise los documentos.", (string)Post("Produccion/EnviarDocumento/EnviarDocumento", null, ("ListaDocumento[0].FacturaId", factura))["message"]);
            // Counts mail files before sending so that the count afterwards proves sending wrote
            // at least one new message.
            var correos = Directory.GetFiles(Path.Combine(Sitio.Raiz, "src/App_Data/Mail")).Length;
            var r = Enviar(factura);
            Assert.True((bool)r["state"], (string)r["message"]);
            Assert.Equal("Se enviaron 1 documentos a revisión.", (string)r["message"]);
            Assert.True(Directory.GetFiles(Path.Combine(Sitio.Raiz, "src/App_Data/Mail")).Length > correos);
            // Once sent, the invoice leaves the pending list, and sending it again is refused with
            // the "already sent or missing" message.
            Assert.Empty(Lista("Produccion/EnviarDocumento/ListarDocumento/" + oc));
            Assert.Equal("Los documentos elegidos ya fueron enviados o no existen.", (string)Enviar(factura)["message"]);
            // History filtered by estado 2 holds the sent row, with reviewer 1 shown by user name.
            var enviado = Lista("Produccion/EnviarDocumento/ListarHistoricoDocumento/" + oc, ("estado", 2)).Single();
            Assert.Equal("admin", (string)enviado["UsuarioRecibe"]);

            // The token is read from the reject page and reused for the approve post below.
            var token = Sitio.Token(_sitio.Pagina("Produccion/RevisarDocumento/RechazarDocumento"));
            Assert.Contains(Lista("Produccion/RevisarDocumento/ListarDocumento/0"), d => (string)d["DocumentoId"] == factura);
            Assert.Contains(Post("Produccion/RevisarDocumento/ConsultarTodosDocumentos", null)["data"], d => (string)d["FacturaId"] == factura && (string)d["OrdenCompraId"] == oc);
            // Approval posts the order Id together with the invoice Id.
            r = Post("Produccion/RevisarDocumento/AprobarDocumento", token, ("ListaDocumento[0].FacturaId", factura), ("ListaDocumento[0].OrdenCompraId", oc));
            Assert.Equal("Se aprobaron 1 documentos.", (string)r["message"]);
            // After approval the invoice leaves the review queue, and both histories, reviewer
            // side (estado 3) and sender side, show it as Aprobado.
            Assert.DoesNotContain(Lista("Produccion/RevisarDocumento/ListarDocumento/0"), d => (string)d["DocumentoId"] == factura);
            Assert.Contains(Lista("Produccion/RevisarDocumento/ListarHistoricoDocumento/" + oc, ("estado", 3)), d => (string)d["DocumentoId"] == factura && (string)d["Estado"] == "Aprobado");
            Assert.Equal("Aprobado", (string)Lista("Produccion/EnviarDocumento/ListarHistoricoDocumento/" + oc).Single()["Estado"]);
        }

        [Fact]
        public void RechazoPideObservacionYElDocumentoPuedeEnviarseOtraVez()
        {
            var f = Factura();
            Assert.True((bool)Enviar(f[1])["state"]);
            var token = Sitio.Token(_sitio.Pagina("Produccion/RevisarDocumento/RechazarDocumento"));
            // An empty rejection note is refused before anything changes.
            Assert.Equal("Debe escribir la observación del rechazo.",
                (string)Post("Produccion/RevisarDocumento/RechazarDocumento", token, ("ListaDocumento[0].FacturaId", f[1]), ("ListaDocumento[0].Observacion", ""))["message"]);
            var r = Post("Produccion/RevisarDocumento/RechazarDocumento", token, ("ListaDocumento[0].FacturaId", f[1]), ("ListaDocumento[0].Observacion", "Falta el RUT"));
            Assert.Equal("Se rechazaron 1 documentos.", (string)r["message"]);
            // The rejected row (estado 4) keeps the reviewer's note.
            var rechazado = Lista("Produccion/EnviarDocumento/ListarHistoricoDocumento/" + f[0], ("estado", 4)).Single();
            Assert.Equal("Falta el RUT", (string)rechazado["Observacion"]);
            // A rejected document is no longer pending, so approving it finds nothing to approve.
            Assert.Equal("No hay documentos pendientes de revisión entre los elegidos.",
                (string)Post("Produccion/RevisarDocumento/AprobarDocumento", token, ("ListaDocumento[0].FacturaId", f[1]))["message"]);
            // Rejection puts the invoice back in the order's pending-to-send list, so it can go
            // through review again.
            Assert.Equal(f[1], (string)Lista("Produccion/EnviarDocumento/ListarDocumento/" + f[0]).Single()["DocumentoId"]);
        }
    }
}
