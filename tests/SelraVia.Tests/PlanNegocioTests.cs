/*
 * Builds a business plan for a new unit through the PlanNegocio screens. It posts one yearly goal,
 * one resource and twelve monthly goals, and checks that a second plan for the same unit and year
 * is refused. It then reads back the computed monthly average, the year options and the listing.
 * Last, it edits the plan, first with a non-numeric month value that is rejected and then with
 * valid ones.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Plan de negocio de una unidad de negocio: metas mensuales, recursos y promedio calculado.</summary>
    public class PlanNegocioTests
    {
        private readonly Sitio _sitio = new Sitio();

        /// <summary>
        /// Posts with no token and casts the parsed reply to JObject; the loose fields are passed
        /// to Campos as name/value pairs.
        /// </summary>
        private JObject Responder(string ruta, params object[] campos) => (JObject)_sitio.Json(_sitio.Post(ruta, null, Campos(campos)));

        [Fact]
        public void PlanDeNegocioSeGeneraConsultaYEdita()
        {
            var empresa = Empresa();
            // The unit Id is taken from the first line of the SQL output.
            var unidad = Sitio.Sql("INSERT INTO UnidadNegocio (EmpresaId, Nombre) VALUES (" + empresa + ", 'Digital') RETURNING Id").Split('\n')[0];
            var ruta = "Gestion/PlanNegocio/";
            var pagina = _sitio.Pagina(ruta + "GenerarPlan?empresaId=" + empresa);
            Assert.Contains("value=\"" + unidad + "\"", pagina);
            var plan = Campos("DetallePlan.EmpresaId", empresa, "DetallePlan.UnidadNegocioId", unidad, "DetallePlan.Nombre", "Plan anual", "DetallePlan.Anio", "2025",
                "DetallePlan.MetaAnual", "1200000", "planRecursos[0].Value", "1020", "planRecursos[0].Text", "Ana", "planRecursos[0].Porcentaje", "50");
            // Twelve months at 90000 each add up to 1080000. The Editar page later shows that
            // figure as "Acumulado meses".
            for (var i = 0; i < 12; i++)
            {
                plan["planMensual[" + i + "].MesId"] = (i + 1).ToString();
                plan["planMensual[" + i + "].MetaEstimada"] = "90000";
            }
            Exito((JObject)_sitio.Json(_sitio.Post(ruta + "Crear", Sitio.Token(pagina), plan)));
            Assert.Equal("Ya existe un plan de negocio para la unidad de negocio en ese año.", (string)_sitio.Json(_sitio.Post(ruta + "Crear", Sitio.Token(pagina), plan))["message"]);

            var detalle = Responder(ruta + "ConsultarPlanNegocio", "empresaId", empresa, "unidadId", unidad, "anio", "2025");
            // 100000 is the yearly goal of 1200000 divided by 12. The monthly goals would give
            // only 90000, so the average comes from MetaAnual.
            Assert.Equal(100000, (int)detalle["data"]["PromedioMensual"]);
            Assert.Equal("2025", (string)Responder(ruta + "ListarOpcionesAnios", "empresaId", empresa, "unidadId", unidad)["data"].Single()["Value"]);
            Assert.True((bool)Responder(ruta + "ListarOpcionesEmpleados", "empresaId", empresa, "unidadId", unidad)["state"]);
            _sitio.Pagina(ruta + "Listar?empresaId=" + empresa);
            // The listing counts one row per month, giving 12.
            Assert.Equal(12, (int)Responder(ruta + "Listar?empresaId=" + empresa, "start", 0, "length", 50)["recordsTotal"]);

            var id = (string)detalle["data"]["Id"];
            Assert.Contains("Acumulado meses: 1080000", _sitio.Pagina(ruta + "Editar/" + id));
            plan["DetallePlan.Id"] = id;
            // Doubling the yearly goal to 2400000 makes the average 2400000 / 12 = 200000, which
            // is checked below.
            plan["DetallePlan.MetaAnual"] = "2400000";
            plan["planRecursos[0].Porcentaje"] = "60";
            // A non-numeric Utilidad in the first month blocks the whole edit. It is set to 5000
            // before the edit is sent again.
            plan["planMensual[0].Utilidad"] = "mucha";
            Assert.Equal("Las metas y utilidades de cada mes deben ser números.", (string)_sitio.Enviar(ruta + "Editar/" + id, plan)["message"]);
            plan["planMensual[0].Utilidad"] = "5000";
            Exito(_sitio.Enviar(ruta + "Editar/" + id, plan));
            Assert.Contains("Promedio mensual (*): 200000", _sitio.Pagina(ruta + "Editar/" + id));
            // The plan's single resource now has the edited percentage of 60.
            Assert.Equal(60, (int)Responder(ruta + "ListarRecursosPlanNegocio/" + id)["data"].Single()["Porcentaje"]);
        }
    }
}
