/*
 * Covers the report modules by writing rows straight into the database and reading the report
 * endpoints as JSON. Each class gets a shared fixture (ContextoPresupuesto or ContextoOrdenes)
 * through xUnit, so rows added by one test stay visible to the other tests of the same class.
 * Expected values are traced from the seeded rows: hours from start and end times, monthly cost
 * from salary plus bonus, a yearly figure from a monthly one, and balances from disbursed or
 * budgeted minus legalized or billed amounts. Unique names and distant dates such as 1999, 2031 or
 * 2033 pick the rows out. Several tests first load a module's pages without checking their
 * content.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Reportes: resumen general y horas hombre, sobre actividades registradas (de Horas hombre).</summary>
    public class ReportesTests : IClassFixture<ContextoPresupuesto>
    {
        private readonly Sitio _sitio = new Sitio();
        /// <summary>
        /// The fixture supplies the company, unit, client, director, product and order Ids used in
        /// the SQL and query strings.
        /// </summary>
        private readonly ContextoPresupuesto _c;

        public ReportesTests(ContextoPresupuesto c) => _c = c;

        [Fact]
        public void HorasHombreYResumenGeneralMuestranLasActividadesDelRango()
        {
            foreach (var ruta in new[] { "Reportes/Menu", "Reportes/HorasHombre/Menu", "Reportes/HorasHombre/ConsolidadoMensual", "Reportes/HorasHombre/ReporteHorasCostosxCliente" })
                _sitio.Pagina(ruta);
            // El director, empleado (retirado) con costo mensual de 1200, registró 1,5 horas.
            var u = Sitio.Unico("Horas");
            // The employee takes the person of the director's user. The final INSERT selects FROM
            // t, em, so the activity is added only when both CTEs return a row. The 1999 dates put
            // these rows in a range that the checks below expect to hold nothing else.
            Sitio.Sql("WITH t AS (INSERT INTO TipoActividad (Nombre, CategoriaId) VALUES ('" + Sitio.Unico("Informe") + "', 1) RETURNING Id), " +
                "a AS (INSERT INTO Area (UnidadNegocioId, Nombre) VALUES (" + _c.Unidad + ", '" + u + "') RETURNING Id), ca AS (INSERT INTO Cargo (Nombre, Descripcion, RolId) VALUES ('" + u + "', 'd', 1) RETURNING Id), " +
                "tc AS (INSERT INTO TipoContrato (Nombre, PaisId) SELECT '" + u + "', MIN(Id) FROM Pais RETURNING Id), " +
                "em AS (INSERT INTO Empleado (EmpresaId, PersonaId, FechaIngreso, FechaRetiro, UnidadNegocioId, AreaId, CargoId, CorreoInstitucional, Extension, FechaPeriodoPrueba, TipoContratoId, ValorSalario, BonosAlimentacion) " +
                "  SELECT " + _c.Empresa + ", u.PersonaId, '1999-01-01', '2000-01-01', " + _c.Unidad + ", a.Id, ca.Id, 'd@x.co', '1', '1999-03-01', tc.Id, 1000, 200 FROM Usuario u, a, ca, tc WHERE u.Id = " + _c.Director + " RETURNING Id) " +
                "INSERT INTO Actividad (UsuarioId, EmpresaId, TipoRegistroId, TipoActividadId, Fecha, HoraInicio, HoraFin, ClienteId, OrdenTrabajoId) " +
                "SELECT " + _c.Director + ", " + _c.Empresa + ", 2, t.Id, '1999-03-15', '08:00', '09:30', " + _c.Cliente + ", " + _c.Ot + " FROM t, em");
            // The March 1999 report row is matched by the client's commercial name, which is read
            // back from the database.
            var filas = (JArray)_sitio.Json(_sitio.Get("Reportes/HorasHombre/ReporteHorasHombreFinal?FechaInicio=1999-03-01&FechaFin=1999-03-31"));
            var fila = filas.Single(f => (string)f["Cliente"] == Sitio.Sql("SELECT NombreComercial FROM Cliente WHERE Id = " + _c.Cliente));
            Assert.Equal(1.5m, (decimal)fila["Horas"]);
            // Cost is the hours' share of the 1200 monthly cost: 1.5 × 1200 ÷ the month's budgeted
            // hours from the indicator, rounded to two decimals. With 160 budgeted hours it would
            // be 1800 ÷ 160 = 11.25.
            var horasMes = (decimal)_sitio.Json(_sitio.Get("HorasHombre/IndicadorCorporativo/Horas_Usuario?empresaId=" + _c.Empresa + "&usuarioId=1&FechaInicio=1999-03-01&FechaFin=1999-03-31"))["data"]["HorasPresupuestadas"];
            Assert.Equal(System.Math.Round(1.5m * 1200m / horasMes, 2), (decimal)fila["Costo"]);
            // Mes is the activity date's year and month; April 1999 must return no rows at all.
            Assert.Equal("1999-03", (string)fila["Mes"]);
            Assert.Empty((JArray)_sitio.Json(_sitio.Get("Reportes/HorasHombre/ReporteHorasHombreFinal?FechaInicio=1999-04-01&FechaFin=1999-04-30")));

            // General report 4 over March must reach at least 1.5, since other activities in that
            // month may add to it. Report 1 must count at least one company, and Id 9 must fail
            // with status 500.
            var general = (JArray)_sitio.Json(_sitio.Get("Reportes/Menu/General?Id=4&FechaInicio=1999-03-01&FechaFin=1999-03-31"));
            Assert.True((decimal)general.Single()["Valor"] >= 1.5m);
            Assert.Contains((JArray)_sitio.Json(_sitio.Get("Reportes/Menu/General?Id=1")), f => (string)f["Nombre"] == "Empresas" && (int)f["Valor"] > 0);
            Assert.Equal(500, (int)_sitio.Get("Reportes/Menu/General?Id=9").StatusCode);
        }
    
        [Fact]
        public void IndicadoresDeTraficoCuentanLasOrdenesPorEmpresaEstadoClienteYEjecutivo()
        {
            Assert.Contains("Indicadores de tráfico", System.Net.WebUtility.HtmlDecode(_sitio.Pagina("Reportes/IndicadoresTrafico")));
            // Local helper that always sends the fixture's company as empresaId; the remaining
            // arguments must come as name/value pairs.
            JArray Indicador(string accion, params string[] campos)
            {
                var datos = new System.Collections.Generic.Dictionary<string, string> { ["empresaId"] = _c.Empresa };
                for (var i = 0; i < campos.Length; i += 2) datos[campos[i]] = campos[i + 1];
                return (JArray)_sitio.Json(_sitio.Post("Reportes/IndicadoresTrafico/" + accion, null, datos))["data"];
            }
            // The company chart must count 1 order, and the state chart must show one Abierta
            // slice. The open-state client list, the advisers for the client and the orders for
            // that adviser must each give only the fixture's client, director and order. Filtering
            // by estadoOt 2 must return nothing.
            Assert.Equal(1, (int)Indicador("PintaEmpresa").Single()["y"]);
            Assert.Equal("Abierta", (string)Indicador("ListarEstadosOt").Single()["indexLabel"]);
            Assert.Equal(_c.Cliente, (string)Indicador("ListarClientesEstadosOt", "estadoOt", "1").Single()["val1"]);
            Assert.Equal(_c.Director, (string)Indicador("ListaAsesoresPorCliente", "IdCliente", _c.Cliente).Single()["val1"]);
            Assert.Equal(_c.Ot, (string)Indicador("ListarOtPorAsesores", "IdAsesor", _c.Director, "IdCliente", _c.Cliente).Single()["val1"]);
            Assert.Empty(Indicador("ListarOtPorAsesores", "estadoOt", "2"));
        }
        [Fact]
        public void GestionMuestraEmpresasClientesEmpleadosYPresupuestoGeneral()
        {
            foreach (var ruta in new[] { "Reportes/Gestion/Menu", "Reportes/Gestion/ReporteAfiliacionesAEPS", "Reportes/Gestion/ReportePresupuestoGeneral" })
                _sitio.Pagina(ruta);
            // Substring(2) drops the first two characters of the unique text, and the rest names
            // the country, post, health entity, person and budget group.
            var u = Sitio.Unico("G").Substring(2);
            // One statement creates a country, area, post, contract type and health entity, then
            // the employee Ana linked to that entity. It also adds a 2031 general budget with one
            // item worth 500 a month. The final SELECT returns the budget Id and also reads em and
            // d, so both inserts must return a row for an Id to come back.
            var pg = Sitio.Sql("WITH p AS (INSERT INTO Pais (Nombre, Moneda, SimboloMonetario) VALUES ('P " + u + "', 'Peso', 'COP') RETURNING Id), " +
                "a AS (INSERT INTO Area (UnidadNegocioId, Nombre) VALUES (" + _c.Unidad + ", 'Area') RETURNING Id), ca AS (INSERT INTO Cargo (Nombre, Descripcion, RolId) VALUES ('Cargo " + u + "', 'd', 1) RETURNING Id), " +
                "tc AS (INSERT INTO TipoContrato (Nombre, PaisId) SELECT 'Fijo', Id FROM p RETURNING Id), eps AS (INSERT INTO EntidadSalud (Nombre, ParPaisId) SELECT 'EPS " + u + "', Id FROM p RETURNING Id), " +
                "pe AS (INSERT INTO Persona (PrimerNombre, PrimerApellido) VALUES ('Ana', '" + u + "') RETURNING Id), " +
                "em AS (INSERT INTO Empleado (EmpresaId, PersonaId, EntidadSaludId, FechaIngreso, UnidadNegocioId, AreaId, CargoId, CorreoInstitucional, Extension, FechaPeriodoPrueba, TipoContratoId, ValorSalario, BonosAlimentacion) " +
                "  SELECT " + _c.Empresa + ", pe.Id, eps.Id, '2020-01-01', " + _c.Unidad + ", a.Id, ca.Id, 'a@x.co', '1', '2020-03-01', tc.Id, 1000, 200 FROM pe, eps, a, ca, tc RETURNING Id), " +
                "g AS (INSERT INTO PresupuestoGeneralGrupo (Nombre, Tipo) VALUES ('Nómina " + u + "', 'Gasto') RETURNING Id), i AS (INSERT INTO PresupuestoGeneralItem (GrupoId, Nombre) SELECT Id, 'Salarios' FROM g RETURNING Id), " +
                "pg AS (INSERT INTO PresupuestoGeneral (EmpresaId, Anio) VALUES (" + _c.Empresa + ", 2031) RETURNING Id), " +
                "d AS (INSERT INTO PresupuestoGeneralDetalle (PresupuestoGeneralId, ItemId, ValorMes) SELECT pg.Id, i.Id, 500 FROM pg, i RETURNING 1) SELECT pg.Id FROM pg, em, d");
            // Local helper that reads a Reportes/Gestion action with GET and expects a JSON array.
            JArray Datos(string accion) => (JArray)_sitio.Json(_sitio.Get("Reportes/Gestion/" + accion));
            var empresa = Sitio.Sql("SELECT NombreComercial FROM Empresa WHERE Id = " + _c.Empresa);
            // The company-client report must pair the fixture's company and client by their
            // commercial names.
            Assert.Contains(Datos("ReporteEmpresasClientesFinal"), f => (string)f["Empresa"] == empresa && (string)f["Cliente"] == Sitio.Sql("SELECT NombreComercial FROM Cliente WHERE Id = " + _c.Cliente));
            // The employee detail shows the health entity linked through EntidadSaludId.
            Assert.Equal("EPS " + u, (string)Datos("ReporteDetalleEmpleadoFinal").Single(f => (string)f["Empleado"] == "Ana " + u)["EPS"]);
            // Monthly cost 1200 is salary 1000 plus bonus 200.
            Assert.Equal(1200m, (decimal)Datos("ApiEmpleadosPreGen").Single(f => (string)f["Empresa"] == empresa)["CostoMensual"]);
            // Yearly value: 500 a month × 12 = 6000.
            Assert.Equal(6000m, (decimal)Datos("ReportePGeneralG?idPresupuestoG=" + pg).Single()["ValorAnio"]);
            // Filtered by the fixture's client, the product list must hold just its one product.
            Assert.Equal(_c.Producto, (string)Datos("Productos?idCliente=" + _c.Cliente).Single()["Id"]);
        }
    }

    /// <summary>Reportes de tráfico (órdenes, tareas, artes finales, solicitudes, bloqueos, cierres y reaperturas) y financieros, sobre una orden propia.</summary>
    public class ReportesTraficoFinancierosTests : IClassFixture<ContextoPresupuesto>
    {
        private readonly Sitio _sitio = new Sitio();
        private readonly ContextoPresupuesto _c;

        public ReportesTraficoFinancierosTests(ContextoPresupuesto c) => _c = c;

        /// <summary>
        /// Reads a Reportes/Trafico action with GET and expects a JSON array.
        /// </summary>
        private JArray Datos(string accion) => (JArray)_sitio.Json(_sitio.Get("Reportes/Trafico/" + accion));

        [Fact]
        public void TraficoMuestraOrdenesTareasArtesSolicitudesYCambiosDeEstado()
        {
            foreach (var pagina in new[] { "Menu", "ConsolidadoMisOrdenesTrabajo", "ConsolidadoOrdenTrabajoPorPersona", "ListaTareas", "EstadosPresupuestos", "ReporteArteFinal", "ReporteTrafico" })
                _sitio.Pagina("Reportes/Trafico/" + pagina);
            // The shortened unique text keeps this run's department, task number, justification
            // and request title apart from others.
            var u = Sitio.Unico("T").Substring(2);
            var codigo = Sitio.Sql("SELECT Codigo FROM OrdenTrabajo WHERE Id = " + _c.Ot);
            // Gives the fixture's order one task due today at 10:00, with a new department and
            // task type. The director is assigned with TipoAsignacionId 2, and 2 units of
            // PiezaArteId 1 are attached. A request with EstadoId 1 is added on the same
            // department.
            Sitio.Sql("WITH dt AS (INSERT INTO DepartamentoTrafico (Nombre) VALUES ('Dpto " + u + "') RETURNING Id), tt AS (INSERT INTO TipoTareaTrafico (Nombre, DepartamentoTraficoId) SELECT 'Arte', Id FROM dt RETURNING Id), " +
                "t AS (INSERT INTO Tarea (OrdenTrabajoId, Numero, DepartamentoTraficoId, TipoId, Titulo, Descripcion, FechaEntrega, HoraEntrega, UsuarioCreacionId) SELECT " + _c.Ot + ", 'T" + u + "', dt.Id, tt.Id, 'Afiche', 'a', current_date, '10:00', 1 FROM dt, tt RETURNING Id), " +
                "tu AS (INSERT INTO TareaUsuario (TareaId, UsuarioId, TipoAsignacionId) SELECT Id, " + _c.Director + ", 2 FROM t), pa AS (INSERT INTO TareaPiezaArte (TareaId, PiezaArteId, Cantidad) SELECT Id, 1, 2 FROM t) " +
                "INSERT INTO Solicitud (Tipo, DepartamentoTraficoId, EstadoId, Titulo, UsuarioId) SELECT 'C', Id, 1, 'Solicitud " + u + "', 1 FROM dt");
            // Found by its code, the order must show 1 task, 1 pending and state Abierta; a 1999
            // range must leave it out.
            var ot = Datos("ReporteOt").Single(f => (string)f["OrdenTrabajo"] == codigo);
            Assert.Equal((1, 1, "Abierta"), ((int)ot["Tareas"], (int)ot["TareasPendientes"], (string)ot["Estado"]));
            Assert.DoesNotContain(Datos("ReporteOt?FechaInicio=1999-01-01&FechaFin=1999-12-31"), f => (string)f["OrdenTrabajo"] == codigo);
            Assert.StartsWith("Director", (string)Datos("ReporteTareaOt?Ot=" + codigo).Single()["Asignados"]);
            // Cantidad 2 comes from the TareaPiezaArte row, and the request with EstadoId 1 must
            // show as Pendiente.
            Assert.Equal(2, (int)Datos("ReporteApi").Single(f => (string)f["Tarea"] == "T" + u)["Cantidad"]);
            Assert.Equal("Pendiente", (string)Datos("ReporteTraficoFinal").Single(f => (string)f["Titulo"] == "Solicitud " + u)["Estado"]);

            // The order is not locked at first. The token from its Consultar page serves both
            // Bloqueo posts: the first puts the order in ReporteOtBloqueo, and the second toggles
            // the lock again.
            Assert.DoesNotContain(Datos("ReporteOtBloqueo"), f => (string)f["OrdenTrabajo"] == codigo);
            var token = Sitio.Token(_sitio.Pagina("Trafico/OrdenTrabajo/Consultar/" + _c.Ot));
            _sitio.Post("Trafico/OrdenTrabajo/Bloqueo?ordentrabajoId=" + _c.Ot, token, new System.Collections.Generic.Dictionary<string, string>());
            Assert.Contains(Datos("ReporteOtBloqueo"), f => (string)f["OrdenTrabajo"] == codigo);
            _sitio.Post("Trafico/OrdenTrabajo/Bloqueo?ordentrabajoId=" + _c.Ot, token, new System.Collections.Generic.Dictionary<string, string>());
            // The order is closed with Trabajo terminado and a justification unique to this run,
            // so its ReporteOtBloqueoR row can be matched by that text. The fixture's order stays
            // closed afterwards for any later test of this class.
            var cerrar = Sitio.Sql("SELECT Id FROM OrdenTrabajoRazon WHERE Nombre = 'Trabajo terminado'");
            Assert.True((bool)_sitio.Json(_sitio.Post("Trafico/OrdenTrabajo/CambiarEstado", null, new System.Collections.Generic.Dictionary<string, string>
                { ["OrdenTrabajoId"] = _c.Ot, ["RazonId"] = cerrar, ["Justificacion"] = "Entregado " + u }))["state"]);
            Assert.Equal("Trabajo terminado", (string)Datos("ReporteOtBloqueoR").Single(f => (string)f["Justificacion"] == "Entregado " + u)["Razon"]);
            Assert.DoesNotContain(Datos("ReporteOtBloqueoRR"), f => (string)f["OrdenTrabajo"] == codigo);
        }

        [Fact]
        public void FinancierosOfrecenLosAniosFacturados()
        {
            foreach (var pagina in new[] { "Menu", "CuentasPorPagar", "InformeFacturacion" })
                _sitio.Pagina("Reportes/Financieros/" + pagina);
            var factura = Sitio.Unico("F");
            // A budget on the fixture's order with one client invoice of 1000 before VAT, dated
            // 2033-05-10.
            Sitio.Sql("WITH p AS (INSERT INTO Presupuesto (EmpresaId, TipoPresupuestoId, ClasificacionPresupuestoId, CentroCostoId, ClienteId, OrdenTrabajoId, EstadoPresupuestoId, UsuarioId) " +
                "VALUES (" + _c.Empresa + ", 3, 1, 1, " + _c.Cliente + ", " + _c.Ot + ", 8, 1) RETURNING Id) " +
                "INSERT INTO FacturaCliente (PresupuestoId, NumeroFactura, FechaFactura, ValorFacturaSinIva, UsuarioId) SELECT Id, '" + factura + "', '2033-05-10', 1000, 1 FROM p");
            // UnoAUno must offer 2033 among its years and point at the Produccion report. The
            // balance of this invoice in ReporteCuentasporCobrar over 2033 must equal the 1000
            // billed.
            var html = _sitio.Pagina("Reportes/Financieros/UnoAUno");
            Assert.Contains("<option value=\"2033\">2033</option>", html);
            Assert.Contains("Reportes/Produccion/ReporteFacturacionUnoAUnoFinal", html);
            Assert.Contains("Reportes/Produccion/ReporteCuentasporCobrar", _sitio.Pagina("Reportes/Financieros/CuentasPorCobrar"));
            Assert.Equal(1000m, (decimal)((JArray)_sitio.Json(_sitio.Get("Reportes/Produccion/ReporteCuentasporCobrar?FechaInicio=2033-01-01&FechaFin=2033-12-31"))).Single(f => (string)f["Factura"] == factura)["Saldo"]);
        }
    }

    /// <summary>Reportes de producción: presupuestos facturados, órdenes de compra con sus facturas de proveedor y anticipos con su legalización.</summary>
    public class ReportesProduccionTests : IClassFixture<ContextoOrdenes>
    {
        private readonly Sitio _sitio = new Sitio();
        /// <summary>
        /// The fixture's Presupuesto() gives each test its own budget; p[0] is the budget Id and
        /// p[1] an item Id.
        /// </summary>
        private readonly ContextoOrdenes _c;

        public ReportesProduccionTests(ContextoOrdenes c) => _c = c;

        private JArray Datos(string accion) => (JArray)_sitio.Json(_sitio.Get("Reportes/Produccion/" + accion));

        [Fact]
        public void PresupuestoFacturadoSaleEnEstadosRentabilidadItemsYFacturacion()
        {
            var p = _c.Presupuesto();
            // The budget item's external unit value is set to 2000 before the reports are read.
            Sitio.Sql("UPDATE PresupuestoItem SET ValorUnitarioExterno = 2000 WHERE Id = " + p[1]);
            foreach (var ruta in new[] { "Menu", "EstadosPresupuestos", "ReportePPTO?idPpto=" + p[0] + "&version=1" })
                _sitio.Pagina("Reportes/Produccion/" + ruta);
            var numero = Sitio.Unico("FR");
            // The client invoice goes through its form: 5000 before VAT plus 950 VAT = 5950
            // billed.
            var r = _sitio.Enviar("Produccion/FacturaCliente/Crear", new System.Collections.Generic.Dictionary<string, string>
            {
                ["EmpresaId"] = _c.Empresa, ["ClienteId"] = _c.Cliente, ["ProductoId"] = _c.Producto, ["OrdenTrabajoId"] = _c.Ot, ["PresupuestoId"] = p[0].ToString(),
                ["NumeroFactura"] = numero, ["FechaFactura"] = "15/03/2026", ["ValorFacturaSinIva"] = "5000", ["ValorIvaFactura"] = "950", ["Archivo"] = "temp/factura.pdf"
            });
            Assert.True((bool)r["state"], (string)r["message"]);

            // Against a budget of 12000, billing 5950 leaves 12000 − 5950 = 6050 pending, and the
            // state reads Parcialmente facturado.
            var estado = Datos("ReporteEstadosPresupuestoFinal").Single(f => (long)f["Presupuesto"] == p[0]);
            Assert.Equal((12000m, 5950m, 6050m, "Parcialmente facturado"), ((decimal)estado["ValorPresupuesto"], (decimal)estado["Facturado"], (decimal)estado["PendienteFacturar"], (string)estado["Estado"]));
            Assert.Equal(4600m, (decimal)Datos("ReporteEstadoPresupuestoFinal").Single(f => (long)f["Presupuesto"] == p[0])["RentabilidadBruta"]);
            Assert.Contains(Datos("ReporteEstadosOtPPTOFinal?Ot=" + _c.Ot), f => (long)f["Presupuesto"] == p[0]);
            // The external budget report must give three rows totalling 12000, 0 and 0, and the
            // internal report's first row 7140.
            Assert.Equal(new[] { 12000m, 0, 0 }, Datos("ReportePPTOFinal?idPpto=" + p[0] + "&version=1").Select(f => (decimal)f["Total"]));
            Assert.Equal(7140m, (decimal)Datos("ReportePPTOInternoFinal?idPpto=" + p[0] + "&version=1")[0]["Total"]);
            // No purchase order is created for this budget here, so the supplier state must read
            // Pendiente por ordenar.
            Assert.Equal("Pendiente por ordenar", (string)Datos("ReporteEstadosPresupuestoProveedorFinal").First(f => (long)f["Presupuesto"] == p[0])["EstadoOrden"]);

            // The March 2026 range covers the invoice date 15/03/2026, while a range that starts
            // in April must leave it out.
            var rango = "?FechaInicio=2026-03-01&FechaFin=2026-03-31";
            Assert.Equal(5950m, (decimal)Datos("ReporteFacturacionListado" + rango + "&cliente=" + _c.Cliente).Single()["Saldo"]);
            Assert.Empty(Datos("ReporteFacturacionListado?FechaInicio=2026-04-01&cliente=" + _c.Cliente));
            Assert.Contains(Datos("ReporteCuentasporCobrar" + rango), f => (string)f["Factura"] == numero);
            var cliente = Sitio.Sql("SELECT NombreComercial FROM Cliente WHERE Id = " + _c.Cliente);
            // The per-client total is the 5950 billed. ReporteFacturaPptoObcFinal nests the budget
            // under Presupuesto and lists this single invoice.
            Assert.Equal(5950m, (decimal)Datos("ReporteFacturacionCliente" + rango).Single(f => (string)f["Cliente"] == cliente)["Total"]);
            Assert.Equal(numero, (string)Datos("ReporteFacturaPptoObcFinal").Single(f => (long)f["Presupuesto"]["Presupuesto"] == p[0])["Facturas"].Single()["Factura"]);
        }

        [Fact]
        public void OrdenDeCompraYAnticipoSiguenSuFacturaPagoYLegalizacion()
        {
            var p = _c.Presupuesto();
            // A purchase order from ProveedorA on the budget's versions; Split('\n')[0] keeps the
            // first returned Id.
            var oc = Sitio.Sql("INSERT INTO OrdenCompra (PresupuestoId, PresupuestoVersionId, ProveedorId, FormaPagoOrdenId, FechaEntrega, FechaRadicacion, FechaVigenciaInicial, " +
                "FechaVigenciaFinal, LugarEntrega, Observacion, UsuarioId) SELECT " + p[0] + ", Id, " + _c.ProveedorA + ", 1, now(), now(), now(), now(), 'Bodega', 'OC', 1 " +
                "FROM PresupuestoVersion WHERE PresupuestoId = " + p[0] + " RETURNING Id").Split('\n')[0];
            // Linking item p[1] to the order puts 7140 in the report of invoices still awaited.
            Sitio.Sql("UPDATE PresupuestoItem SET OrdenCompraId = " + oc + " WHERE Id = " + p[1]);
            _sitio.Pagina("Reportes/Produccion/ReporteFacturasProveedorPendientesxLlegar");
            Assert.Equal(7140m, (decimal)Datos("ReporteFacturasProveedorPendientesxLlegarFinal").Single(f => (string)f["OrdenCompra"] == oc)["Valor"]);
            // A supplier invoice for the whole 7140; its Id is the key that En looks for.
            var factura = Sitio.Sql("INSERT INTO FacturaProveedor (OrdenCompraId, TipoDocumentoId, NumeroDocumento, FechaDocumento, FechaVencimiento, ValorTotalDocumento, UsuarioId) " +
                "VALUES (" + oc + ", 1, 77, '2026-03-05', '2026-04-05', 7140, 1) RETURNING Id").Split('\n')[0];
            // With order state 3, the invoice must be awaiting approval and in the supplier
            // billing from March, but not pending payment. The order must also leave the
            // awaited-invoices report.
            Sitio.Sql("UPDATE OrdenCompra SET EstadoOrdenCompraId = 3 WHERE Id = " + oc);
            // Local helper: true when the report lists the supplier invoice by its Id.
            bool En(string accion) => Datos(accion).Any(f => (string)f["Id"] == factura);
            Assert.True(En("ReporteFacturasProveedorPendientesxAprobarFinal") && En("ReporteFacturacionProveedor?FechaInicio=2026-03-01") && !En("ReporteFacturasProveedorPendientesxPagarFinal"));
            Assert.DoesNotContain(Datos("ReporteFacturasProveedorPendientesxLlegarFinal"), f => (string)f["OrdenCompra"] == oc);
            // With state 4, the invoice must be pending payment in both the final and temporary
            // lists, and not yet paid.
            Sitio.Sql("UPDATE OrdenCompra SET EstadoOrdenCompraId = 4 WHERE Id = " + oc);
            Assert.True(En("ReporteFacturasProveedorPendientesxPagarFinal") && En("ReporteFacturasProveedorPendientesxPagarTemporal") && !En("ReporteFacturasProveedorPagadasFinal"));
            // Recording a 7140 payment with prior state 4 moves the invoice into the paid report
            // and out of the temporary pending list.
            Sitio.Sql("INSERT INTO FacturaPagoProveedor (FacturaProveedorId, OrdenCompraId, EstadoOrdenAnteriorId, FechaPago, TotalPago, UsuarioId) VALUES (" + factura + ", " + oc + ", 4, '2026-03-20', 7140, 1)");
            Assert.True(En("ReporteFacturasProveedorPagadasFinal") && !En("ReporteFacturasProveedorPendientesxPagarTemporal"));

            Sitio.Sql("INSERT INTO TipoAnticipo (Nombre) VALUES ('Anticipo de compra') ON CONFLICT DO NOTHING; INSERT INTO TipoPago (Nombre) VALUES ('Transferencia') ON CONFLICT DO NOTHING");
            // Creates an advance of 3000 disbursed, a detail of 2800 plus 200 tax, and a
            // legalization with one 1000 invoice. GROUP BY l.Id with MIN(ci.Id) yields a single
            // item using the lowest city Id. RETURNING (SELECT Id FROM a) hands back the advance
            // Id rather than the item's.
            var anticipo = Sitio.Sql("WITH a AS (INSERT INTO Anticipo (PresupuestoId, PresupuestoVersionId, TipoAnticipoId, TipoPagoId, FechaAnticipo, FechaLegalizacionAnticipo, Razones, " +
                "EstadoAnticipoId, UsuarioId, TotalDesembolsado) SELECT " + p[0] + ", MAX(v.Id), MIN(ta.Id), MIN(tp.Id), '2026-03-02', '2026-03-30', 'Compras', 5, 1, 3000 " +
                "FROM PresupuestoVersion v, TipoAnticipo ta, TipoPago tp WHERE v.PresupuestoId = " + p[0] + " RETURNING Id), " +
                "d AS (INSERT INTO AnticipoDetalle (AnticipoId, PresupuestoItemId, ValorAnticipo, ValorImpuestos) SELECT Id, " + p[1] + ", 2800, 200 FROM a), " +
                "l AS (INSERT INTO Legalizacion (AnticipoId, UsuarioId) SELECT Id, 1 FROM a RETURNING Id) " +
                "INSERT INTO LegalizacionItem (LegalizacionId, Concepto, ValorItem, Total, FechaFactura, NumeroFactura, Nit, Beneficiario, Telefono, CiudadId, Direccion) " +
                "SELECT l.Id, 'Cables', 1000, 1000, '2026-03-07', 'F-1', '900', 'Ferretería', '555', MIN(ci.Id), 'Calle' FROM l, Ciudad ci GROUP BY l.Id RETURNING (SELECT Id FROM a)").Split('\n')[0];
            _sitio.Pagina("Reportes/Produccion/ReporteAnticipoLegalizacion");
            // Balance is disbursed minus legalized: 3000 − 1000 = 2000, with the legalization
            // still Registrada. A one-day range on the advance date 2026-03-02 must still include
            // it.
            var fila = Datos("ReporteAnticipoLegalizacionReFinal").Single(f => (string)f["Anticipo"] == anticipo);
            Assert.Equal((3000m, 1000m, 2000m, "Registrada"), ((decimal)fila["ValorAnticipo"], (decimal)fila["Legalizado"], (decimal)fila["Saldo"], (string)fila["EstadoLegalizacion"]));
            Assert.Contains(Datos("ReporteAnticipoLegalizacionFinalObj?FechaInicio=2026-03-02&FechaFin=2026-03-02"), f => (string)f["Anticipo"] == anticipo);
            Assert.Contains(Datos("ReporteAnticipoLegalizacionFinal"), f => (string)f["Anticipo"] == anticipo);
        }
    }
}
