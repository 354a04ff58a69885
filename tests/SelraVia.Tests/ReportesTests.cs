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

    /// <summary>Reportes de tráfico (órdenes, tareas, artes finales, solicitudes, bloqueos, cierres y reaperturas) y financieros, sobre una orden propia.</summary>
    public class ReportesTraficoFinancierosTests : IClassFixture<ContextoPresupuesto>
    {
        private readonly Sitio _sitio = new Sitio();
        private readonly ContextoPresupuesto _c;

        public ReportesTraficoFinancierosTests(ContextoPresupuesto c) => _c = c;

        private JArray Datos(string accion) => (JArray)_sitio.Json(_sitio.Get("Reportes/Trafico/" + accion));

        [Fact]
        public void TraficoMuestraOrdenesTareasArtesSolicitudesYCambiosDeEstado()
        {
            foreach (var pagina in new[] { "Menu", "ConsolidadoMisOrdenesTrabajo", "ConsolidadoOrdenTrabajoPorPersona", "ListaTareas", "EstadosPresupuestos", "ReporteArteFinal", "ReporteTrafico" })
                _sitio.Pagina("Reportes/Trafico/" + pagina);
            var u = Sitio.Unico("T").Substring(2);
            var codigo = Sitio.Sql("SELECT Codigo FROM OrdenTrabajo WHERE Id = " + _c.Ot);
            Sitio.Sql("WITH dt AS (INSERT INTO DepartamentoTrafico (Nombre) VALUES ('Dpto " + u + "') RETURNING Id), tt AS (INSERT INTO TipoTareaTrafico (Nombre, DepartamentoTraficoId) SELECT 'Arte', Id FROM dt RETURNING Id), " +
                "t AS (INSERT INTO Tarea (OrdenTrabajoId, Numero, DepartamentoTraficoId, TipoId, Titulo, Descripcion, FechaEntrega, HoraEntrega, UsuarioCreacionId) SELECT " + _c.Ot + ", 'T" + u + "', dt.Id, tt.Id, 'Afiche', 'a', current_date, '10:00', 1 FROM dt, tt RETURNING Id), " +
                "tu AS (INSERT INTO TareaUsuario (TareaId, UsuarioId, TipoAsignacionId) SELECT Id, " + _c.Director + ", 2 FROM t), pa AS (INSERT INTO TareaPiezaArte (TareaId, PiezaArteId, Cantidad) SELECT Id, 1, 2 FROM t) " +
                "INSERT INTO Solicitud (Tipo, DepartamentoTraficoId, EstadoId, Titulo, UsuarioId) SELECT 'C', Id, 1, 'Solicitud " + u + "', 1 FROM dt");
            var ot = Datos("ReporteOt").Single(f => (string)f["OrdenTrabajo"] == codigo);
            Assert.Equal((1, 1, "Abierta"), ((int)ot["Tareas"], (int)ot["TareasPendientes"], (string)ot["Estado"]));
            Assert.DoesNotContain(Datos("ReporteOt?FechaInicio=1999-01-01&FechaFin=1999-12-31"), f => (string)f["OrdenTrabajo"] == codigo);
            Assert.StartsWith("Director", (string)Datos("ReporteTareaOt?Ot=" + codigo).Single()["Asignados"]);
            Assert.Equal(2, (int)Datos("ReporteApi").Single(f => (string)f["Tarea"] == "T" + u)["Cantidad"]);
            Assert.Equal("Pendiente", (string)Datos("ReporteTraficoFinal").Single(f => (string)f["Titulo"] == "Solicitud " + u)["Estado"]);

            Assert.DoesNotContain(Datos("ReporteOtBloqueo"), f => (string)f["OrdenTrabajo"] == codigo);
            _sitio.Get("Trafico/OrdenTrabajo/Bloqueo?ordentrabajoId=" + _c.Ot);
            Assert.Contains(Datos("ReporteOtBloqueo"), f => (string)f["OrdenTrabajo"] == codigo);
            _sitio.Get("Trafico/OrdenTrabajo/Bloqueo?ordentrabajoId=" + _c.Ot);
            var cerrar = Sitio.Sql("SELECT Id FROM OrdenTrabajoRazon WHERE Nombre = 'Trabajo terminado'");
            Assert.True((bool)_sitio.Json(_sitio.Post("Trafico/OrdenTrabajo/CambiarEstado", null, new System.Collections.Generic.Dictionary<string, string>
                { ["OrdenTrabajoId"] = _c.Ot, ["RazonId"] = cerrar, ["Justificacion"] = "Entregado " + u }))["state"]);
            Assert.Equal("Trabajo terminado", (string)Datos("ReporteOtBloqueoR").Single(f => (string)f["Justificacion"] == "Entregado " + u)["Razon"]);
            Assert.DoesNotContain(Datos("ReporteOtBloqueoRR"), f => (string)f["OrdenTrabajo"] == codigo);
        }

        [Fact]
        public void FinancierosOfrecenLosAniosFacturados()
        {
            foreach (var pagina in new[] { "Menu", "CuentasPorCobrar", "CuentasPorPagar", "InformeFacturacion" })
                _sitio.Pagina("Reportes/Financieros/" + pagina);
            Sitio.Sql("WITH p AS (INSERT INTO Presupuesto (EmpresaId, TipoPresupuestoId, ClasificacionPresupuestoId, CentroCostoId, ClienteId, OrdenTrabajoId, EstadoPresupuestoId, UsuarioId) " +
                "VALUES (" + _c.Empresa + ", 3, 1, 1, " + _c.Cliente + ", " + _c.Ot + ", 8, 1) RETURNING Id) " +
                "INSERT INTO FacturaCliente (PresupuestoId, NumeroFactura, FechaFactura, ValorFacturaSinIva, UsuarioId) SELECT Id, '" + Sitio.Unico("F") + "', '2033-05-10', 1000, 1 FROM p");
            var html = _sitio.Pagina("Reportes/Financieros/UnoAUno");
            Assert.Contains("<option value=\"2033\">2033</option>", html);
            Assert.Contains("Reportes/Produccion/ReporteFacturacionUnoAUnoFinal", html);
        }
    }
}
