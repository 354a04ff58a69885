using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Reportes: resumen general y horas hombre, sobre actividades registradas (de Horas hombre).</summary>
    public class ReportesTests : IClassFixture<ContextoPresupuesto>
    {
        private readonly Sitio _sitio = new Sitio();
        private readonly ContextoPresupuesto _c;

        public ReportesTests(ContextoPresupuesto c) => _c = c;

        [Fact]
        public void HorasHombreYResumenGeneralMuestranLasActividadesDelRango()
        {
            foreach (var ruta in new[] { "Reportes/Menu", "Reportes/HorasHombre/Menu", "Reportes/HorasHombre/ConsolidadoMensual", "Reportes/HorasHombre/ReporteHorasCostosxCliente" })
                _sitio.Pagina(ruta);
            Sitio.Sql("WITH t AS (INSERT INTO TipoActividad (Nombre, CategoriaId) VALUES ('" + Sitio.Unico("Informe") + "', 1) RETURNING Id) " +
                "INSERT INTO Actividad (UsuarioId, EmpresaId, TipoRegistroId, TipoActividadId, Fecha, HoraInicio, HoraFin, ClienteId, OrdenTrabajoId) " +
                "SELECT 1, " + _c.Empresa + ", 2, Id, '1999-03-15', '08:00', '09:30', " + _c.Cliente + ", " + _c.Ot + " FROM t");
            var filas = (JArray)_sitio.Json(_sitio.Get("Reportes/HorasHombre/ReporteHorasHombreFinal?FechaInicio=1999-03-01&FechaFin=1999-03-31"));
            var fila = filas.Single(f => (string)f["Cliente"] == Sitio.Sql("SELECT NombreComercial FROM Cliente WHERE Id = " + _c.Cliente));
            Assert.Equal(1.5m, (decimal)fila["Horas"]);
            Assert.Equal("1999-03", (string)fila["Mes"]);
            Assert.Empty((JArray)_sitio.Json(_sitio.Get("Reportes/HorasHombre/ReporteHorasHombreFinal?FechaInicio=1999-04-01&FechaFin=1999-04-30")));

            var general = (JArray)_sitio.Json(_sitio.Get("Reportes/Menu/General?Id=4&FechaInicio=1999-03-01&FechaFin=1999-03-31"));
            Assert.True((decimal)general.Single()["Valor"] >= 1.5m);
            Assert.Contains((JArray)_sitio.Json(_sitio.Get("Reportes/Menu/General?Id=1")), f => (string)f["Nombre"] == "Empresas" && (int)f["Valor"] > 0);
            Assert.Equal(500, (int)_sitio.Get("Reportes/Menu/General?Id=9").StatusCode);
        }
    
        [Fact]
        public void IndicadoresDeTraficoCuentanLasOrdenesPorEmpresaEstadoClienteYEjecutivo()
        {
            Assert.Contains("Indicadores de tráfico", System.Net.WebUtility.HtmlDecode(_sitio.Pagina("Reportes/IndicadoresTrafico")));
            JArray Indicador(string accion, params string[] campos)
            {
                var datos = new System.Collections.Generic.Dictionary<string, string> { ["empresaId"] = _c.Empresa };
                for (var i = 0; i < campos.Length; i += 2) datos[campos[i]] = campos[i + 1];
                return (JArray)_sitio.Json(_sitio.Post("Reportes/IndicadoresTrafico/" + accion, null, datos))["data"];
            }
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
            var u = Sitio.Unico("G").Substring(2);
            var pg = Sitio.Sql("WITH p AS (INSERT INTO Pais (Nombre, Moneda, SimboloMonetario) VALUES ('P " + u + "', 'Peso', 'COP') RETURNING Id), " +
                "a AS (INSERT INTO Area (UnidadNegocioId, Nombre) VALUES (" + _c.Unidad + ", 'Area') RETURNING Id), ca AS (INSERT INTO Cargo (Nombre, Descripcion, RolId) VALUES ('Cargo " + u + "', 'd', 1) RETURNING Id), " +
                "tc AS (INSERT INTO TipoContrato (Nombre, PaisId) SELECT 'Fijo', Id FROM p RETURNING Id), eps AS (INSERT INTO EntidadSalud (Nombre, ParPaisId) SELECT 'EPS " + u + "', Id FROM p RETURNING Id), " +
                "pe AS (INSERT INTO Persona (PrimerNombre, PrimerApellido) VALUES ('Ana', '" + u + "') RETURNING Id), " +
                "em AS (INSERT INTO Empleado (EmpresaId, PersonaId, EntidadSaludId, FechaIngreso, UnidadNegocioId, AreaId, CargoId, CorreoInstitucional, Extension, FechaPeriodoPrueba, TipoContratoId, ValorSalario, BonosAlimentacion) " +
                "  SELECT " + _c.Empresa + ", pe.Id, eps.Id, '2020-01-01', " + _c.Unidad + ", a.Id, ca.Id, 'a@x.co', '1', '2020-03-01', tc.Id, 1000, 200 FROM pe, eps, a, ca, tc RETURNING Id), " +
                "g AS (INSERT INTO PresupuestoGeneralGrupo (Nombre, Tipo) VALUES ('Nómina " + u + "', 'Gasto') RETURNING Id), i AS (INSERT INTO PresupuestoGeneralItem (GrupoId, Nombre) SELECT Id, 'Salarios' FROM g RETURNING Id), " +
                "pg AS (INSERT INTO PresupuestoGeneral (EmpresaId, Anio) VALUES (" + _c.Empresa + ", 2031) RETURNING Id), " +
                "d AS (INSERT INTO PresupuestoGeneralDetalle (PresupuestoGeneralId, ItemId, ValorMes) SELECT pg.Id, i.Id, 500 FROM pg, i RETURNING 1) SELECT pg.Id FROM pg, em, d");
            JArray Datos(string accion) => (JArray)_sitio.Json(_sitio.Get("Reportes/Gestion/" + accion));
            var empresa = Sitio.Sql("SELECT NombreComercial FROM Empresa WHERE Id = " + _c.Empresa);
            Assert.Contains(Datos("ReporteEmpresasClientesFinal"), f => (string)f["Empresa"] == empresa && (string)f["Cliente"] == Sitio.Sql("SELECT NombreComercial FROM Cliente WHERE Id = " + _c.Cliente));
            Assert.Equal("EPS " + u, (string)Datos("ReporteDetalleEmpleadoFinal").Single(f => (string)f["Empleado"] == "Ana " + u)["EPS"]);
            Assert.Equal(1200m, (decimal)Datos("ApiEmpleadosPreGen").Single(f => (string)f["Empresa"] == empresa)["CostoMensual"]);
            Assert.Equal(6000m, (decimal)Datos("ReportePGeneralG?idPresupuestoG=" + pg).Single()["ValorAnio"]);
            Assert.Equal(_c.Producto, (string)Datos("Productos?idCliente=" + _c.Cliente).Single()["Id"]);
        }
    }

    /// <summary>Reportes de producción: presupuestos facturados, órdenes de compra con sus facturas de proveedor y anticipos con su legalización.</summary>
    public class ReportesProduccionTests : IClassFixture<ContextoOrdenes>
    {
        private readonly Sitio _sitio = new Sitio();
        private readonly ContextoOrdenes _c;

        public ReportesProduccionTests(ContextoOrdenes c) => _c = c;

        private JArray Datos(string accion) => (JArray)_sitio.Json(_sitio.Get("Reportes/Produccion/" + accion));

        [Fact]
        public void PresupuestoFacturadoSaleEnEstadosRentabilidadItemsYFacturacion()
        {
            var p = _c.Presupuesto();
            Sitio.Sql("UPDATE PresupuestoItem SET ValorUnitarioExterno = 2000 WHERE Id = " + p[1]);
            foreach (var ruta in new[] { "Menu", "EstadosPresupuestos", "ReportePPTO?idPpto=" + p[0] + "&version=1" })
                _sitio.Pagina("Reportes/Produccion/" + ruta);
            var numero = Sitio.Unico("FR");
            var r = _sitio.Enviar("Produccion/FacturaCliente/Crear", new System.Collections.Generic.Dictionary<string, string>
            {
                ["EmpresaId"] = _c.Empresa, ["ClienteId"] = _c.Cliente, ["ProductoId"] = _c.Producto, ["OrdenTrabajoId"] = _c.Ot, ["PresupuestoId"] = p[0].ToString(),
                ["NumeroFactura"] = numero, ["FechaFactura"] = "15/03/2026", ["ValorFacturaSinIva"] = "5000", ["ValorIvaFactura"] = "950", ["Archivo"] = "temp/factura.pdf"
            });
            Assert.True((bool)r["state"], (string)r["message"]);

            var estado = Datos("ReporteEstadosPresupuestoFinal").Single(f => (long)f["Presupuesto"] == p[0]);
            Assert.Equal((12000m, 5950m, 6050m, "Parcialmente facturado"), ((decimal)estado["ValorPresupuesto"], (decimal)estado["Facturado"], (decimal)estado["PendienteFacturar"], (string)estado["Estado"]));
            Assert.Equal(4600m, (decimal)Datos("ReporteEstadoPresupuestoFinal").Single(f => (long)f["Presupuesto"] == p[0])["RentabilidadBruta"]);
            Assert.Contains(Datos("ReporteEstadosOtPPTOFinal?Ot=" + _c.Ot), f => (long)f["Presupuesto"] == p[0]);
            Assert.Equal(new[] { 12000m, 0, 0 }, Datos("ReportePPTOFinal?idPpto=" + p[0] + "&version=1").Select(f => (decimal)f["Total"]));
            Assert.Equal(7140m, (decimal)Datos("ReportePPTOInternoFinal?idPpto=" + p[0] + "&version=1")[0]["Total"]);
            Assert.Equal("Pendiente por ordenar", (string)Datos("ReporteEstadosPresupuestoProveedorFinal").First(f => (long)f["Presupuesto"] == p[0])["EstadoOrden"]);

            var rango = "?FechaInicio=2026-03-01&FechaFin=2026-03-31";
            Assert.Equal(5950m, (decimal)Datos("ReporteFacturacionListado" + rango + "&cliente=" + _c.Cliente).Single()["Saldo"]);
            Assert.Empty(Datos("ReporteFacturacionListado?FechaInicio=2026-04-01&cliente=" + _c.Cliente));
            Assert.Contains(Datos("ReporteCuentasporCobrar" + rango), f => (string)f["Factura"] == numero);
            var cliente = Sitio.Sql("SELECT NombreComercial FROM Cliente WHERE Id = " + _c.Cliente);
            Assert.Equal(5950m, (decimal)Datos("ReporteFacturacionCliente" + rango).Single(f => (string)f["Cliente"] == cliente)["Total"]);
            Assert.Equal(numero, (string)Datos("ReporteFacturaPptoObcFinal").Single(f => (long)f["Presupuesto"]["Presupuesto"] == p[0])["Facturas"].Single()["Factura"]);
        }

        [Fact]
        public void OrdenDeCompraYAnticipoSiguenSuFacturaPagoYLegalizacion()
        {
            var p = _c.Presupuesto();
            var oc = Sitio.Sql("INSERT INTO OrdenCompra (PresupuestoId, PresupuestoVersionId, ProveedorId, FormaPagoOrdenId, FechaEntrega, FechaRadicacion, FechaVigenciaInicial, " +
                "FechaVigenciaFinal, LugarEntrega, Observacion, UsuarioId) SELECT " + p[0] + ", Id, " + _c.ProveedorA + ", 1, now(), now(), now(), now(), 'Bodega', 'OC', 1 " +
                "FROM PresupuestoVersion WHERE PresupuestoId = " + p[0] + " RETURNING Id").Split('\n')[0];
            Sitio.Sql("UPDATE PresupuestoItem SET OrdenCompraId = " + oc + " WHERE Id = " + p[1]);
            _sitio.Pagina("Reportes/Produccion/ReporteFacturasProveedorPendientesxLlegar");
            Assert.Equal(7140m, (decimal)Datos("ReporteFacturasProveedorPendientesxLlegarFinal").Single(f => (string)f["OrdenCompra"] == oc)["Valor"]);
            var factura = Sitio.Sql("INSERT INTO FacturaProveedor (OrdenCompraId, TipoDocumentoId, NumeroDocumento, FechaDocumento, FechaVencimiento, ValorTotalDocumento, UsuarioId) " +
                "VALUES (" + oc + ", 1, 77, '2026-03-05', '2026-04-05', 7140, 1) RETURNING Id").Split('\n')[0];
            Sitio.Sql("UPDATE OrdenCompra SET EstadoOrdenCompraId = 3 WHERE Id = " + oc);
            bool En(string accion) => Datos(accion).Any(f => (string)f["Id"] == factura);
            Assert.True(En("ReporteFacturasProveedorPendientesxAprobarFinal") && En("ReporteFacturacionProveedor?FechaInicio=2026-03-01") && !En("ReporteFacturasProveedorPendientesxPagarFinal"));
            Assert.DoesNotContain(Datos("ReporteFacturasProveedorPendientesxLlegarFinal"), f => (string)f["OrdenCompra"] == oc);
            Sitio.Sql("UPDATE OrdenCompra SET EstadoOrdenCompraId = 4 WHERE Id = " + oc);
            Assert.True(En("ReporteFacturasProveedorPendientesxPagarFinal") && En("ReporteFacturasProveedorPendientesxPagarTemporal") && !En("ReporteFacturasProveedorPagadasFinal"));
            Sitio.Sql("INSERT INTO FacturaPagoProveedor (FacturaProveedorId, OrdenCompraId, EstadoOrdenAnteriorId, FechaPago, TotalPago, UsuarioId) VALUES (" + factura + ", " + oc + ", 4, '2026-03-20', 7140, 1)");
            Assert.True(En("ReporteFacturasProveedorPagadasFinal") && !En("ReporteFacturasProveedorPendientesxPagarTemporal"));

            Sitio.Sql("INSERT INTO TipoAnticipo (Nombre) VALUES ('Anticipo de compra') ON CONFLICT DO NOTHING; INSERT INTO TipoPago (Nombre) VALUES ('Transferencia') ON CONFLICT DO NOTHING");
            var anticipo = Sitio.Sql("WITH a AS (INSERT INTO Anticipo (PresupuestoId, PresupuestoVersionId, TipoAnticipoId, TipoPagoId, FechaAnticipo, FechaLegalizacionAnticipo, Razones, " +
                "EstadoAnticipoId, UsuarioId, TotalDesembolsado) SELECT " + p[0] + ", MAX(v.Id), MIN(ta.Id), MIN(tp.Id), '2026-03-02', '2026-03-30', 'Compras', 5, 1, 3000 " +
                "FROM PresupuestoVersion v, TipoAnticipo ta, TipoPago tp WHERE v.PresupuestoId = " + p[0] + " RETURNING Id), " +
                "d AS (INSERT INTO AnticipoDetalle (AnticipoId, PresupuestoItemId, ValorAnticipo, ValorImpuestos) SELECT Id, " + p[1] + ", 2800, 200 FROM a), " +
                "l AS (INSERT INTO Legalizacion (AnticipoId, UsuarioId) SELECT Id, 1 FROM a RETURNING Id) " +
                "INSERT INTO LegalizacionItem (LegalizacionId, Concepto, ValorItem, Total, FechaFactura, NumeroFactura, Nit, Beneficiario, Telefono, CiudadId, Direccion) " +
                "SELECT l.Id, 'Cables', 1000, 1000, '2026-03-07', 'F-1', '900', 'Ferretería', '555', MIN(ci.Id), 'Calle' FROM l, Ciudad ci GROUP BY l.Id RETURNING (SELECT Id FROM a)").Split('\n')[0];
            _sitio.Pagina("Reportes/Produccion/ReporteAnticipoLegalizacion");
            var fila = Datos("ReporteAnticipoLegalizacionReFinal").Single(f => (string)f["Anticipo"] == anticipo);
            Assert.Equal((3000m, 1000m, 2000m, "Registrada"), ((decimal)fila["ValorAnticipo"], (decimal)fila["Legalizado"], (decimal)fila["Saldo"], (string)fila["EstadoLegalizacion"]));
            Assert.Contains(Datos("ReporteAnticipoLegalizacionFinalObj?FechaInicio=2026-03-02&FechaFin=2026-03-02"), f => (string)f["Anticipo"] == anticipo);
            Assert.Contains(Datos("ReporteAnticipoLegalizacionFinal"), f => (string)f["Anticipo"] == anticipo);
        }
    }
}
