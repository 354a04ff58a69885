using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Aprobaciones de presupuestos por su jerarquía: el administrador (grupo 1) y otro aprobador (grupo 2) responden en orden.</summary>
    public class AprobacionTests : IClassFixture<ContextoPresupuesto>
    {
        private readonly Sitio _sitio = new Sitio();
        private readonly ContextoPresupuesto _c;
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own approver and a
        /// document of at most 12 digits taken from the clock ticks.
        /// </summary>
        private readonly string _aprobador, _documento = (DateTime.Now.Ticks % 1000000000000).ToString();

        public AprobacionTests(ContextoPresupuesto c)
        {
            _c = c;
            // Eight hex characters of a GUID keep the UserName unique between tests.
            _aprobador = "aprob" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Persona and Usuario are inserted in one statement. The password is hashed with
            // pgcrypto's bcrypt, so the approver logs in with Clave123*. Its Persona.Correo ends
            // in @selravia.co.
            Sitio.Sql("WITH p AS (INSERT INTO Persona (PrimerNombre, PrimerApellido, Correo, Documento) VALUES ('Aprobador', 'Dos', '" + _aprobador + "@selravia.co', '" + _documento + "') RETURNING Id) " +
                "INSERT INTO Usuario (UserName, PasswordHash, PersonaId, RolId) SELECT '" + _aprobador + "', crypt('Clave123*', gen_salt('bf')), Id, 1 FROM p");
        }

        /// <summary>Jerarquía del tipo para la empresa: grupo 1 el administrador, grupo 2 el aprobador.</summary>
        private void Jerarquia(int tipo) =>
            Sitio.Sql("WITH j AS (INSERT INTO JerarquiaAprobacion (JerarquiaAprobacionTipoId, EmpresaId) VALUES (" + tipo + ", " + _c.Empresa + ") RETURNING Id), " +
                "g1 AS (INSERT INTO JerarquiaAprobacionGrupo (JerarquiaAprobacionId, Orden, Grupo) SELECT Id, 1, 'Dirección' FROM j RETURNING Id), " +
                "g2 AS (INSERT INTO JerarquiaAprobacionGrupo (JerarquiaAprobacionId, Orden, Grupo) SELECT Id, 2, 'Gerencia' FROM j RETURNING Id), " +
                "u1 AS (INSERT INTO JerarquiaAprobacionGrupoUsuario SELECT Id, 1 FROM g1 RETURNING 1) " +
                "INSERT INTO JerarquiaAprobacionGrupoUsuario SELECT g2.Id, u.Id FROM g2, Usuario u WHERE u.UserName = '" + _aprobador + "'");

        /// <summary>
        /// Creates a presupuesto in estado 1 with a single version and returns its Id as text. The
        /// tests pass tipo 3 for presupuestos and 1 for the cotización.
        /// </summary>
        private string Presupuesto(int tipo) => Sitio.Sql("WITH p AS (INSERT INTO Presupuesto (EmpresaId, TipoPresupuestoId, ClasificacionPresupuestoId, CentroCostoId, ClienteId, " +
            "OrdenTrabajoId, EstadoPresupuestoId, UsuarioId) VALUES (" + _c.Empresa + ", " + tipo + ", 1, 1, " + _c.Cliente + ", " + _c.Ot + ", 1, 1) RETURNING Id), " +
            "v AS (INSERT INTO PresupuestoVersion (PresupuestoId, VersionInterna, VersionExterna, Referencia, VigenciaInicial, VigenciaFinal, UsuarioId) " +
            "SELECT Id, 1, 1, 'Aprobar', current_date, current_date, 1 FROM p RETURNING PresupuestoId) SELECT PresupuestoId FROM v");

        /// <summary>Los correos enviados (.eml de la carpeta de recogida).</summary>
        private static string[] Correos() => Directory.GetFiles("../../../../../src/App_Data/Mail");

        private static string Estado(string presupuesto) => Sitio.Sql("SELECT EstadoPresupuestoId FROM Presupuesto WHERE Id = " + presupuesto);

        /// <summary>
        /// In these tests status 2 approves and 3 rejects.
        /// </summary>
        private static JObject Responder(Sitio sitio, string controlador, string presupuesto, int status)
        {
            // Only a pending row (EstadoId 1) of this presupuesto is answered; First takes the
            // earliest such row in list order.
            var fila = sitio.Listar("Produccion/" + controlador + "/Listar", "").First(f => (string)f["PresupuestoId"] == presupuesto && (int)f["EstadoId"] == 1);
            // The cierre controller names its key differently; every other controller here uses
            // AprobacionPresupuestoGrupoUsuarioId.
            var clave = controlador == "AprobacionCierrePresupuesto" ? "AprobacionCierrePresupuestoGrupoUsuarioId" : "AprobacionPresupuestoGrupoUsuarioId";
            return sitio.Enviar("Produccion/" + controlador + "/Responder/" + fila[clave], new Dictionary<string, string>
                { [clave] = (string)fila[clave], ["AprobacionStatusId"] = status.ToString(), ["Observaciones"] = "Revisado" });
        }

        private JObject Solicitar(string controlador, string presupuesto) =>
            _sitio.Enviar("Produccion/" + controlador + "/Crear/" + presupuesto, new Dictionary<string, string> { ["PresupuestoId"] = presupuesto, ["Observaciones"] = "Por favor" });

        [Fact]
        public void PresupuestoSeApruebaPorGruposEnOrdenYAvisaPorCorreo()
        {
            Jerarquia(2);
            var presupuesto = Presupuesto(3);
            // Mail is counted before and after because earlier tests leave .eml files in the same
            // folder.
            var correos = Correos().Length;
            var r = Solicitar("AprobacionPresupuesto", presupuesto);
            Assert.True((bool)r["state"], (string)r["message"]);
            // Requesting approval moves the presupuesto to estado 2, and a second pending request
            // is refused.
            Assert.Equal("2", Estado(presupuesto));
            Assert.Equal("El presupuesto ya tiene una solicitud de aprobación pendiente.", (string)Solicitar("AprobacionPresupuesto", presupuesto)["message"]);
            Assert.True(Correos().Length > correos);

            Assert.Equal("Producto", (string)_sitio.Listar("Produccion/AprobacionPresupuesto/Listar", "").First(f => (string)f["PresupuestoId"] == presupuesto)["Producto"]);

            // El aprobador del grupo 2 aún no tiene turno; su aviso va al correo de su registro de empleado.
            var e = EmpleadosTests.Empresa();
            var empleado = EmpleadosTests.Campos(e, _documento);
            // This domain differs from Persona.Correo (@selravia.co), so the To check below shows
            // which address the notice used.
            empleado["InformacionLaboral.CorreoInstitucional"] = _aprobador + "@empresa.co";
            empleado["empresaId"] = e["Empresa"];
            r = _sitio.Enviar("Gestion/Empleado/Crear/" + e["Empresa"], empleado);
            Assert.True((bool)r["state"], (string)r["message"]);
            var aprobador = new Sitio(_aprobador, "Clave123*");
            // Group 2 answering before group 1 is refused.
            Assert.Equal("No tiene una aprobación pendiente por responder en su turno.", (string)Responder(aprobador, "AprobacionPresupuesto", presupuesto, 2)["message"]);
            var enviados = Correos();
            // Group 1's approval notifies group 2 but leaves the presupuesto in estado 2; only the
            // last group's approval gives estado 3.
            Assert.True((bool)Responder(_sitio, "AprobacionPresupuesto", presupuesto, 2)["state"]);
            Assert.Contains(Correos().Except(enviados), f => File.ReadAllText(f).Contains("To: " + _aprobador + "@empresa.co"));
            Assert.Equal("2", Estado(presupuesto));
            Assert.True((bool)Responder(aprobador, "AprobacionPresupuesto", presupuesto, 2)["state"]);
            Assert.Equal("3", Estado(presupuesto));
            var jerarquia = (JArray)_sitio.Json(_sitio.Post("Produccion/AprobacionPresupuesto/ListarJerarquia", null,
                new Dictionary<string, string> { ["presupuestoId"] = presupuesto, ["length"] = "0" }))["data"];
            // Both groups end with status 2.
            Assert.Equal(new[] { 2, 2 }, jerarquia.Select(g => (int)g["GrupoUsuarioStatusId"]));
            Assert.Contains("Jerarquía de aprobación", _sitio.Pagina("Produccion/AprobacionPresupuesto/ListarJerarquia/" + presupuesto));
        }

        [Fact]
        public void CotizacionRechazadaYCierreSinJerarquia()
        {
            Jerarquia(1);
            var cotizacion = Presupuesto(1);
            Assert.True((bool)Solicitar("AprobacionCotizacion", cotizacion)["state"]);
            // A cotización goes to 18 on request. A rejection by group 1 gives 20 without group 2
            // ever answering.
            Assert.Equal("18", Estado(cotizacion));
            Assert.True((bool)Responder(_sitio, "AprobacionCotizacion", cotizacion, 3)["state"]);
            Assert.Equal("20", Estado(cotizacion));

            var presupuesto = Presupuesto(3);
            // Tipo 6 has no hierarchy for this empresa yet, so the cierre request fails until
            // Jerarquia(6) creates one; the presupuesto then moves to 11.
            Assert.Equal("No hay una jerarquía de aprobación para el presupuesto.", (string)Solicitar("AprobacionCierrePresupuesto", presupuesto)["message"]);
            Jerarquia(6);
            Assert.True((bool)Solicitar("AprobacionCierrePresupuesto", presupuesto)["state"]);
            Assert.Equal("11", Estado(presupuesto));
            foreach (var ruta in new[] { "Produccion/Aprobacion/Menu", "Produccion/AprobacionCancelacionPresupuesto/Listar" })
                _sitio.Pagina(ruta);
        }
    
        [Fact]
        public void AnticipoYLegalizacionSeAprueban()
        {
            Jerarquia(7);
            var presupuesto = Presupuesto(3);
            // Sitio.Unico names keep these inserts from clashing with TipoAnticipo and TipoPago
            // rows left by other tests. Only the first output line is kept as the Id.
            var anticipo = Sitio.Sql("WITH ta AS (INSERT INTO TipoAnticipo (Nombre) VALUES ('" + Sitio.Unico("Anticipo") + "') RETURNING Id), " +
                "tp AS (INSERT INTO TipoPago (Nombre) VALUES ('" + Sitio.Unico("Pago") + "') RETURNING Id) " +
                "INSERT INTO Anticipo (PresupuestoId, PresupuestoVersionId, TipoAnticipoId, TipoPagoId, FechaAnticipo, FechaLegalizacionAnticipo, Razones, UsuarioId) " +
                "SELECT " + presupuesto + ", (SELECT MAX(Id) FROM PresupuestoVersion WHERE PresupuestoId = " + presupuesto + "), ta.Id, tp.Id, current_date, current_date, 'Compra', 1 " +
                "FROM ta, tp RETURNING Id").Split('\n')[0];
            var r = _sitio.Enviar("Produccion/AprobacionAnticipo/Crear/" + presupuesto + "?anticipoId=" + anticipo, new Dictionary<string, string>
                { ["PresupuestoId"] = presupuesto, ["AnticipoId"] = anticipo, ["Observaciones"] = "Anticipo" });
            Assert.True((bool)r["state"], (string)r["message"]);
            // The anticipo goes to estado 2 on request and to 3 once both groups approve, while
            // the presupuesto stays in estado 1.
            Assert.Equal("2", Sitio.Sql("SELECT EstadoAnticipoId FROM Anticipo WHERE Id = " + anticipo));
            Assert.True((bool)Responder(_sitio, "AprobacionAnticipo", presupuesto, 2)["state"]);
            Assert.True((bool)Responder(new Sitio(_aprobador, "Clave123*"), "AprobacionAnticipo", presupuesto, 2)["state"]);
            Assert.Equal("3", Sitio.Sql("SELECT EstadoAnticipoId FROM Anticipo WHERE Id = " + anticipo));
            Assert.Equal("1", Estado(presupuesto));
            Assert.Equal("Compra", (string)_sitio.Listar("Produccion/AprobacionAnticipo/Listar", "").Single(f => (string)f["AnticipoId"] == anticipo)["RazonSolicitud"]);

            // Su legalización se aprueba igual; un rechazo la deja rechazada.
            Jerarquia(4);
            var legalizacion = Sitio.Sql("INSERT INTO Legalizacion (AnticipoId, Version, UsuarioId) VALUES (" + anticipo + ", 1, 1) RETURNING Id").Split('\n')[0];
            Assert.True((bool)_sitio.Enviar("Produccion/AprobacionLegalizacion/Crear/" + presupuesto + "?legalizacionId=" + legalizacion, new Dictionary<string, string>
                { ["PresupuestoId"] = presupuesto, ["LegalizacionId"] = legalizacion, ["Observaciones"] = "Legalizar" })["state"]);
            Assert.Equal("2", Sitio.Sql("SELECT EstadoLegalizacionId FROM Legalizacion WHERE Id = " + legalizacion));
            Assert.True((bool)Responder(_sitio, "AprobacionLegalizacion", presupuesto, 3)["state"]);
            // A rejection by group 1 gives estado 4, which the list shows as Rechazada.
            Assert.Equal("4", Sitio.Sql("SELECT EstadoLegalizacionId FROM Legalizacion WHERE Id = " + legalizacion));
            Assert.Equal("Rechazada", (string)_sitio.Listar("Produccion/AprobacionLegalizacion/Listar", "").Single(f => (string)f["LegalizacionId"] == legalizacion)["EstadoLegalizacion"]);
        }

        [Fact]
        public void FacturaProveedorAprobadaFacturaLaOrdenYRechazadaLaDevuelve()
        {
            Jerarquia(5);
            var presupuesto = Presupuesto(3);
            // Up to nine digits from the clock ticks, used as both the Nit and the factura number,
            // so Listar can search by it.
            var numero = DateTime.Now.Ticks % 1000000000;
            // LIMIT 1 takes any city, so at least one Ciudad must exist. One OrdenCompra is made
            // for each version of the presupuesto, and Presupuesto() makes only one.
            var oc = Sitio.Sql("WITH pr AS (INSERT INTO Proveedor (NombreComercial, NombreLegal, Nit, ParPaisId, ParDepartamentoId, ParCiudadId, Direccion, Telefono, Correo, " +
                "FechaConstitucion, CorreoGerente) SELECT 'Prov', 'Prov', '" + numero + "', d.PaisId, d.Id, ci.Id, 'Calle', '555', 'p@x.co', '2020', 'g@x.co' " +
                "FROM Ciudad ci JOIN Departamento d ON d.Id = ci.DepartamentoId LIMIT 1 RETURNING Id) INSERT INTO OrdenCompra (PresupuestoId, PresupuestoVersionId, ProveedorId, " +
                "FormaPagoOrdenId, FechaEntrega, FechaRadicacion, FechaVigenciaInicial, FechaVigenciaFinal, LugarEntrega, Observacion, UsuarioId) SELECT " + presupuesto +
                ", v.Id, pr.Id, 1, now(), now(), now(), now(), 'Bodega', 'OC', 1 FROM pr, PresupuestoVersion v WHERE v.PresupuestoId = " + presupuesto + " RETURNING Id").Split('\n')[0];
            string Factura(long n) => Sitio.Sql("INSERT INTO FacturaProveedor (OrdenCompraId, TipoDocumentoId, NumeroDocumento, FechaDocumento, FechaVencimiento, ValorTotalDocumento, UsuarioId) " +
                "VALUES (" + oc + ", 1, " + n + ", current_date, current_date, 7340, 1) RETURNING Id").Split('\n')[0];
            // Shadows the class's Solicitar and adds the factura Id to the route and the form.
            JObject Solicitar(string id, string observaciones) => _sitio.Enviar("Produccion/AprobacionFacturaProveedor/Crear/" + presupuesto + "?facturaProveedorId=" + id,
                new Dictionary<string, string> { ["PresupuestoId"] = presupuesto, ["FacturaProveedorId"] = id, ["Observaciones"] = observaciones });
            // Shadows the static Responder: it finds the pending row by factura number and always
            // uses AprobacionPresupuestoGrupoUsuarioId.
            JObject Responder(Sitio sitio, long n, int status)
            {
                var clave = (string)sitio.Listar("Produccion/AprobacionFacturaProveedor/Listar", n.ToString()).First(f => (int)f["EstadoId"] == 1)["AprobacionPresupuestoGrupoUsuarioId"];
                return sitio.Enviar("Produccion/AprobacionFacturaProveedor/Responder/" + clave, new Dictionary<string, string>
                    { ["AprobacionPresupuestoGrupoUsuarioId"] = clave, ["AprobacionStatusId"] = status.ToString(), ["Observaciones"] = "Revisada" });
            }
            string EstadoOrden() => Sitio.Sql("SELECT EstadoOrdenCompraId FROM OrdenCompra WHERE Id = " + oc);

            var factura = Factura(numero);
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)Solicitar(factura, "")["message"]);
            Assert.True((bool)Solicitar(factura, "Revisar")["state"]);
            // Requesting approval puts the orden in estado 3. Full approval gives 4 and sends
            // mail, and rejecting a later factura returns the orden to 1.
            Assert.Equal("3", EstadoOrden());
            Assert.Equal(oc, (string)_sitio.Listar("Produccion/AprobacionFacturaProveedor/Listar", numero.ToString()).First()["OrdenCompra"]);
            Assert.True((bool)Responder(_sitio, numero, 2)["state"]);
            // Counted just before the last approval, so the growth shows that this approval sends
            // mail.
            var correos = Correos().Length;
            Assert.True((bool)Responder(new Sitio(_aprobador, "Clave123*"), numero, 2)["state"]);
            Assert.Equal("4", EstadoOrden());
            Assert.True(Correos().Length > correos);
            var jerarquia = (JArray)_sitio.Json(_sitio.Post("Produccion/AprobacionFacturaProveedor/ListarJerarquia", null,
                new Dictionary<string, string> { ["facturaId"] = factura, ["length"] = "0" }))["data"];
            Assert.Equal(new[] { 2, 2 }, jerarquia.Select(g => (int)g["GrupoUsuarioStatusId"]));
            Assert.Contains("Jerarquía de aprobación de la factura", _sitio.Pagina("Produccion/AprobacionFacturaProveedor/ListarJerarquia/" + factura));

            // Otra factura de la orden, rechazada: la orden vuelve a Registrada.
            Assert.True((bool)Solicitar(Factura(numero + 1), "Revisar")["state"]);
            Assert.True((bool)Responder(_sitio, numero + 1, 3)["state"]);
            Assert.Equal("1", EstadoOrden());
        }
    }
}
