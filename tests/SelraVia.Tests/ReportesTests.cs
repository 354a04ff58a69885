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
}
