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
    }
}
