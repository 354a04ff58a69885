/*
 * Tests the Gestión brief screens, where each business unit holds named questionnaires. One test
 * creates a brief with its questions and options in a single form, checks the name and question
 * rules, and then renames the brief. The other test starts from a brief inserted by SQL, then
 * adds, edits and deletes one question before deactivating the brief. Questions are read back
 * through the DataTables list that Preguntas posts for, and some results are checked directly in
 * the database.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Briefs de Gestión: cuestionarios de una unidad de negocio con sus preguntas.</summary>
    public class BriefTests
    {
        private readonly Sitio _sitio = new Sitio();

        /// <summary>
        /// Posts the paging fields as integers, start 0 and length 50, without a token, and returns
        /// the data rows.
        /// </summary>
        private JArray Preguntas(string brief) =>
            (JArray)_sitio.Json(_sitio.Post("Gestion/Brief/ListarPreguntas/" + brief, null, Campos("start", 0, "length", 50)))["data"];

        [Fact]
        public void BriefSeCreaConPreguntasYSeEdita()
        {
            // Derives a unit id from the brief count. For example, with 5 briefs stored the unit
            // is 900005.
            var unidad = (900000 + int.Parse(Sitio.Sql("SELECT COUNT(*) FROM GesBrief"))).ToString();
            var tipo = Sitio.Sql("INSERT INTO TipoPreguntaBrief (Nombre) VALUES ('" + Sitio.Unico("Tipo") + "') RETURNING Id").Split('\n')[0];
            var nombre = Sitio.Unico("Brief");
            Assert.Contains("value=\"" + tipo + "\"", _sitio.Pagina("Gestion/Brief/CrearPregunta"));
            // Question 0 is complete and question 1 has an empty name. The options for question 0
            // are sent as two repeated ListaOpciones pairs built with Campos.Par.
            var crear = Campos("UnidadNegocioId", unidad, "Nombre", nombre, "ListaPreguntas[0].Nombre", "Objetivo", "ListaPreguntas[0].TipoPregunta", tipo,
                "ListaPreguntas[0].Obligatorio", "true", "ListaPreguntas[1].Nombre", "", "ListaPreguntas[1].TipoPregunta", tipo);
            Exito(_sitio.Enviar("Gestion/Brief/Crear/" + unidad, crear, Campos.Par("ListaPreguntas[0].ListaOpciones", "TV"), Campos.Par("ListaPreguntas[0].ListaOpciones", "Radio")));
            Assert.Equal("Ya existe un brief con ese nombre en la unidad de negocio.", (string)_sitio.Enviar("Gestion/Brief/Crear/" + unidad, crear)["message"]);
            crear["Nombre"] = nombre + " 2";
            crear["ListaPreguntas[0].Nombre"] = "";
            // With the name changed and question 0 blanked, only the nameless question is left. It
            // does not count, so creation fails.
            Assert.Equal("El brief debe tener al menos una pregunta.", (string)_sitio.Enviar("Gestion/Brief/Crear/" + unidad, crear)["message"]);

            // The search on the original name finds only the first brief, because the second
            // attempt failed.
            var brief = (string)_sitio.Listar("Gestion/Brief/Listar/" + unidad, nombre).Single()["Id"];
            Exito(_sitio.Enviar("Gestion/Brief/Editar/" + brief, Campos("Id", brief, "UnidadNegocioId", unidad, "Nombre", nombre + " E")));
            // The edited name begins with the original one, so the same search still finds it.
            Assert.Equal(nombre + " E", (string)_sitio.Listar("Gestion/Brief/Listar/" + unidad, nombre).Single()["Nombre"]);
            // Only one question was saved, which shows the nameless one was dropped.
            Assert.Equal("Objetivo", (string)Preguntas(brief).Single()["Pregunta"]);
            // The edit page renders the stored options as an HTML-encoded JSON array.
            Assert.Contains("[&quot;TV&quot;,&quot;Radio&quot;]", _sitio.Pagina("Gestion/Brief/EditarPregunta/" + Preguntas(brief).Single()["Id"]));
        }

        [Fact]
        public void PreguntasDelBriefSeAgreganEditanYEliminan()
        {
            var tipo = Sitio.Sql("INSERT INTO TipoPreguntaBrief (Nombre) VALUES ('" + Sitio.Unico("Tipo") + "') RETURNING Id").Split('\n')[0];
            var brief = Sitio.Sql("INSERT INTO GesBrief (UnidadNegocioId, Nombre) VALUES (1, '" + Sitio.Unico("Brief") + "') RETURNING Id").Split('\n')[0];
            var pregunta = Campos("BriefId", brief, "Pregunta", "Presupuesto", "Descripcion", "Cuánto", "TipoPregunta", tipo, "Obligatorio", "true", "Opcion", "Alto");
            Exito(_sitio.Enviar("Gestion/Brief/CrearPreguntaEditar/" + brief, pregunta));
            pregunta["Pregunta"] = "";
            Assert.Equal("Debe diligenciar el formulario correctamente.", (string)_sitio.Enviar("Gestion/Brief/CrearPreguntaEditar/" + brief, pregunta)["message"]);
            var id = (string)Preguntas(brief).Single()["Id"];

            // The edit sends the stored options as a JSON array in Opciones plus one new Opcion.
            // The stored column then holds both values, in that order.
            Exito(_sitio.Enviar("Gestion/Brief/EditarPregunta/" + id, Campos("PreguntaId", id, "BriefId", brief, "Pregunta", "Presupuesto total",
                "Descripcion", "Cuánto", "TipoPregunta", tipo, "Obligatorio", "false", "Opciones", "[\"Alto\"]", "Opcion", "Bajo")));
            var fila = Preguntas(brief).Single();
            Assert.Equal("Presupuesto total", (string)fila["Pregunta"]);
            Assert.False((bool)fila["Obligatorio"]);
            Assert.Equal("[\"Alto\",\"Bajo\"]", Sitio.Sql("SELECT Opciones FROM GesBriefPregunta WHERE Id = " + id));

            var token = Sitio.Token(_sitio.Pagina("Gestion/Brief/Editar/" + brief));
            Exito((JObject)_sitio.Json(_sitio.Post("Gestion/Brief/EliminarPregunta/" + id, token, Campos())));
            Assert.Empty(Preguntas(brief));
            Exito((JObject)_sitio.Json(_sitio.Post("Gestion/Brief/CambiarEstado", token, Campos("Id", brief, "Estado", "false"))));
            // The SQL helper prints the boolean column as f for false.
            Assert.Equal("f", Sitio.Sql("SELECT Estado FROM GesBrief WHERE Id = " + brief));
        }
    }
}
