/*
 * Exercises the man-hours activity module over HTTP and checks the results against the database
 * with direct SQL. The constructor inserts a traffic department, an activity type in category 1
 * and the row that links them, and keeps the type id in _tipo so every form built by Campos uses a
 * type tied to a department. Dia hands each test its own past date and clears user 1's activities
 * on it, so reruns don't trip the overlap check. Id reads back what Crear stored. The tests cover
 * the activity life cycle, its rejections and date closing, and then the reports that total the
 * registered hours.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Horas hombre: actividades del administrador (tipo de actividad, cliente y orden de trabajo de otras áreas) y sus reportes.</summary>
    public class HorasHombreTests : IClassFixture<ContextoPresupuesto>
    {
        private readonly Sitio _sitio = new Sitio();
        private readonly ContextoPresupuesto _c;
        private readonly string _tipo;

        public HorasHombreTests(ContextoPresupuesto c)
        {
            _c = c;
            // The CTE chains three inserts in one statement: d and t each return one new Id, so
            // the cross join in th yields exactly one link row, and the final SELECT returns its
            // activity type id.
            _tipo = Sitio.Sql("WITH d AS (INSERT INTO DepartamentoTrafico (Nombre) VALUES ('" + Sitio.Unico("Depto") + "') RETURNING Id), " +
                "t AS (INSERT INTO TipoActividad (Nombre, CategoriaId) VALUES ('" + Sitio.Unico("Reunión") + "', 1) RETURNING Id), " +
                "th AS (INSERT INTO TipoActividadHoraHombre (DepartamentoTraficoId, TipoActividadId) SELECT d.Id, t.Id FROM d, t RETURNING TipoActividadId) " +
                "SELECT TipoActividadId FROM th");
        }

        /// <summary>Un día laboral pasado distinto para cada prueba, para que sus horas no se crucen.</summary>
        private static string Dia(int atras)
        {
            var dia = DateTime.Today.AddDays(-atras);
            // Only positive offsets clear rows, so Dia(-3) returns a future date and deletes
            // nothing. The delete matches on ISO yyyy-MM-dd, while the returned dd/MM/yyyy string
            // is the format the forms send.
            if (atras > 0) Sitio.Sql("DELETE FROM Actividad WHERE UsuarioId = 1 AND Fecha = '" + dia.ToString("yyyy-MM-dd") + "'");
            return dia.ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// Builds a valid activity form for one date and time range, with the fixture's company,
        /// client and work order.
        /// </summary>
        private Dictionary<string, string> Campos(string fecha, string inicio, string fin, params string[] mas)
        {
            var campos = new Dictionary<string, string>
            {
                ["EmpresaId"] = _c.Empresa, ["TipoRegistroId"] = "2", ["TipoActividadId"] = _tipo, ["Fecha"] = fecha, ["HoraInicio"] = inicio, ["HoraFin"] = fin,
                ["Observaciones"] = "Revision", ["ClienteId"] = _c.Cliente, ["OtId"] = _c.Ot
            };
            // The extra arguments are read as name/value pairs, so their count must be even; a
            // pair overrides a default or adds a field, e.g. ("Id", id) for editing.
            for (var i = 0; i < mas.Length; i += 2) campos[mas[i]] = mas[i + 1];
            return campos;
        }

        private JObject Crear(Dictionary<string, string> campos) => _sitio.Enviar("HorasHombre/Actividad/Crear", campos);

        /// <summary>
        /// Values go through Convert.ToString, so ("length", 0) is sent as "0"; null sits where
        /// Eliminar passes a page token.
        /// </summary>
        private JObject Post(string ruta, params (string, object)[] campos) =>
            (JObject)_sitio.Json(_sitio.Post(ruta, null, campos.ToDictionary(c => c.Item1, c => Convert.ToString(c.Item2))));

        /// <summary>Elimina la actividad (POST con el token de la sesión, como el formulario de su consulta).</summary>
        private JToken Eliminar(string id) =>
            _sitio.Json(_sitio.Post("HorasHombre/Actividad/Eliminar/" + id, Sitio.Token(_sitio.Pagina("HorasHombre/Actividad/Listar")), new Dictionary<string, string>()));

        /// <summary>
        /// MAX(Id) picks the newest row for that date and user 1; after a deletion the test expects
        /// an empty result here.
        /// </summary>
        private string Id(string fecha) =>
            Sitio.Sql("SELECT MAX(Id) FROM Actividad WHERE UsuarioId = 1 AND Fecha = to_date('" + fecha + "', 'DD/MM/YYYY')");

        [Fact]
        public void ActividadSeRegistraConsultaEditaYElimina()
        {
            Assert.Contains("Mis actividades", _sitio.Pagina("HorasHombre/Actividad/Listar"));
            var dia = Dia(40);
            var r = Crear(Campos(dia, "08:00 AM", "10:00 AM"));
            Assert.True((bool)r["state"], (string)r["message"]);
            var id = Id(dia);
            // The query range starts one day before the activity and ends on December 31 of that
            // start year.
            var desde = DateTime.Today.AddDays(-41).ToString("yyyy-MM-dd");
            var eventos = (JArray)_sitio.Json(_sitio.Post("HorasHombre/Actividad/Listar", null, new Dictionary<string, string> { ["start"] = desde, ["end"] = desde.Substring(0, 4) + "-12-31" }));
            // The event start uses 24-hour time, so 08:00 AM must appear as T08:00.
            Assert.Contains(eventos, e => (string)e["id"] == id && ((string)e["start"]).EndsWith("T08:00"));
            Assert.Contains("Revision", _sitio.Pagina("HorasHombre/Actividad/Consultar/" + id));

            var editar = _sitio.Pagina("HorasHombre/Actividad/Editar/" + id);
            // The edit page preselects the stored end time; noon half-hours are shown with the
            // label MD while the option value keeps PM.
            Assert.Contains("selected=\"selected\" value=\"10:00 AM\"", editar);
            Assert.Contains("<option value=\"12:30 PM\">12:30 MD</option>", editar);
            r = (JObject)_sitio.Json(_sitio.Post("HorasHombre/Actividad/Editar", Sitio.Token(editar), Campos(dia, "08:00 AM", "11:30 AM", "Id", id)));
            Assert.True((bool)r["state"], (string)r["message"]);
            // The new 11:30 AM end is stored and read back as 11:30 in 24-hour form.
            Assert.Equal("11:30", Sitio.Sql("SELECT to_char(HoraFin, 'HH24:MI') FROM Actividad WHERE Id = " + id));
            Assert.True((bool)Eliminar(id)["state"]);
            Assert.Equal("", Id(dia));
        }

        [Fact]
        public void ActividadRechazaCrucesHorasInvertidasFechasFuturasYCerradas()
        {
            var dia = Dia(50);
            Assert.True((bool)Crear(Campos(dia, "2:00 PM", "4:00 PM"))["state"]);
            // 3–5 PM overlaps the 2–4 PM activity just created, so it is refused.
            Assert.Equal("Ya tiene una actividad registrada en ese horario.", (string)Crear(Campos(dia, "3:00 PM", "5:00 PM"))["message"]);
            Assert.Equal("La hora final debe ser mayor que la hora inicial.", (string)Crear(Campos(dia, "5:00 PM", "4:00 PM"))["message"]);
            Assert.Equal("La fecha no está habilitada para registrar actividades.", (string)Crear(Campos(Dia(-3), "8:00 AM", "9:00 AM"))["message"]);
            // Times without AM/PM fail form validation rather than the time-order check.
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)Crear(Campos(dia, "08:00", "09:00"))["message"]);

            Assert.True((bool)Post("HorasHombre/Actividad/ValidarFecha", ("Fecha", dia))["data"]);
            // Closing the date for the company (id is the company id) makes ValidarFecha return
            // false and blocks create, edit and delete on that date.
            var cierre = Post("HorasHombre/Actividad/CerrarRegistro", ("fecha", dia), ("id", _c.Empresa));
            Assert.True((bool)cierre["state"], (string)cierre["message"]);
            Assert.False((bool)Post("HorasHombre/Actividad/ValidarFecha", ("Fecha", dia))["data"]);
            Assert.Equal("La fecha no está habilitada para registrar actividades.", (string)Crear(Campos(dia, "6:00 PM", "7:00 PM"))["message"]);
            // Moving the closed day's activity to another open date is still refused, because its
            // current date is closed.
            Assert.False((bool)_sitio.Json(_sitio.Post("HorasHombre/Actividad/Editar", Sitio.Token(_sitio.Pagina("HorasHombre/Actividad/Listar")),
                Campos(Dia(45), "8:00 AM", "9:00 AM", "Id", Id(dia))))["state"]);
            Assert.Equal("La fecha no está habilitada para registrar actividades.", (string)Eliminar(Id(dia))["message"]);
            // Removes the company's closings so the dates other tests use stay open.
            Sitio.Sql("DELETE FROM ActividadCierre WHERE EmpresaId = " + _c.Empresa);
        }

        [Fact]
        public void ReportesSumanLasHorasRegistradas()
        {
            // Only loads each report page; their contents are not asserted.
            foreach (var ruta in new[] { "HorasHombre/Menu", "HorasHombre/Reporte/Menu", "HorasHombre/ComparativoUsuario/Listar", "HorasHombre/IndicadorCorporativo/Listar",
                "HorasHombre/EmpleadoCliente/Listar", "HorasHombre/EmpleadoCliente/Modal/" + _c.Empresa })
                _sitio.Pagina(ruta);
            var fecha = DateTime.Today.AddDays(-60);
            var dia = Dia(60);
            // 9:00 AM to 12:00 PM is 3 hours, the figure every report below must show.
            Assert.True((bool)Crear(Campos(dia, "9:00 AM", "12:00 PM"))["state"]);

            // Groups activities per user for one day; length 0 is sent with the date.
            var comparativo = (JArray)Post("HorasHombre/ComparativoUsuario/Listar", ("fecha", dia), ("length", 0))["data"];
            Assert.Contains(comparativo.Single(u => (int)u["UsuarioId"] == 1)["actividades"], a => (string)a["horaInicial"] == "09:00 AM" && (string)a["Ot"] != null);

            // Start and end are the same day, so only the 3-hour activity counts: HorasTrabajadas
            // 3.00 and a bar of height 3.
            var rango = "empresaId=" + _c.Empresa + "&usuarioId=1&FechaInicio=" + fecha.ToString("yyyy-MM-dd") + "&FechaFin=" + fecha.ToString("yyyy-MM-dd");
            var horas = _sitio.Json(_sitio.Get("HorasHombre/IndicadorCorporativo/Horas_Usuario?" + rango))["data"];
            Assert.Equal("3.00", (string)horas["HorasTrabajadas"]);
            var barras = _sitio.Json(_sitio.Get("HorasHombre/IndicadorCorporativo/Horas_Usuario_tabla?" + rango));
            Assert.Equal(3, (int)barras["dataPoints"][0]["y"]);
            Assert.Contains((JArray)_sitio.Json(_sitio.Get("HorasHombre/IndicadorCorporativo/Usuario?length=0&empresaId=" + _c.Empresa))["data"], u => (int)u["UsuarioId"] == 1);

            var mes = fecha.ToString("MM/yyyy");
            // The pie chart takes a month in MM/yyyy format, and datos[0] selects user 1.
            var torta = _sitio.Json(_sitio.Post("HorasHombre/EmpleadoCliente/GraficaPie", null, new Dictionary<string, string> { ["fecha"] = mes, ["filtro"] = "0", ["datos[0]"] = "1" }));
            Assert.Contains(torta["dataPoints"], p => (string)p["indexLabel"] == Sitio.Sql("SELECT NombreComercial FROM Cliente WHERE Id = " + _c.Cliente));
            var tabla = _sitio.Json(_sitio.Post("HorasHombre/EmpleadoCliente/Clientes", null, new Dictionary<string, string>
                { ["fecha"] = mes, ["empresaId"] = _c.Empresa, ["datos[0]"] = _c.Cliente }))["data"];
            // With only the fixture client selected, its 3 hours make up the whole total, hence
            // 100 percent.
            Assert.Equal(3.0, (double)tabla["totales"].Single()["Horas"]);
            Assert.Equal(100.0, (double)tabla["totales"].Single()["Porcentaje"]);
        }
    }
}
