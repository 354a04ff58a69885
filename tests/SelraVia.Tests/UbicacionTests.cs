/*
 * Tests country, department and city parametrization through the site. Each test creates a country
 * with a unique name, then creates, lists, edits and validates records, reading replies as JSON
 * with state and message fields. Departments belong to a country and cities to a department, so
 * the last test builds them in that order and feeds each new Id into the next form.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>País, departamento y ciudad.</summary>
    public class UbicacionTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test has its own client.
        /// </summary>
        private readonly Sitio _sitio = new Sitio();

        private long CrearPais(string nombre)
        {
            var r = _sitio.Enviar("Parametrizacion/Pais/Crear", new Dictionary<string, string> { ["Nombre"] = nombre, ["Moneda"] = "Peso", ["SimboloMonetario"] = "COP" });
            // If state is false, the reply's message becomes the failure text.
            Assert.True((bool)r["state"], (string)r["message"]);
            // The Id is read back from the listing filtered by the unique name, so Single finds
            // only this country.
            return (long)_sitio.Listar("Parametrizacion/Pais/Listar", nombre).Single()["Id"];
        }

        [Fact]
        public void PaisSeCreaListaYEdita()
        {
            var nombre = Sitio.Unico("Pais");
            var id = CrearPais(nombre);
            var editado = _sitio.Enviar("Parametrizacion/Pais/Editar/" + id, new Dictionary<string, string>
                { ["Id"] = id.ToString(), ["Nombre"] = nombre + " E", ["Moneda"] = "Dólar", ["SimboloMonetario"] = "USD", ["Estado"] = "false" });
            Assert.True((bool)editado["state"]);
            var fila = _sitio.Listar("Parametrizacion/Pais/Listar", nombre + " E").Single();
            Assert.Equal("USD", (string)fila["SimboloMonetario"]);
            Assert.False((bool)fila["Estado"]);
            // The old name is a prefix of the new one, so this shows the now inactive country is
            // not offered on the department form.
            Assert.DoesNotContain(nombre, _sitio.Pagina("Parametrizacion/Departamento/Crear"));
        }

        [Fact]
        public void PaisRechazaRepetidoYVacio()
        {
            var nombre = Sitio.Unico("Pais");
            CrearPais(nombre);
            // The same name in lower case is still refused as repeated, so the duplicate check
            // ignores case.
            var repetido = _sitio.Enviar("Parametrizacion/Pais/Crear", new Dictionary<string, string> { ["Nombre"] = nombre.ToLower(), ["Moneda"] = "Peso", ["SimboloMonetario"] = "COP" });
            Assert.Equal("Ya existe un país con ese nombre.", (string)repetido["message"]);
            // A new name with an empty Moneda is refused as an incomplete form.
            var vacio = _sitio.Enviar("Parametrizacion/Pais/Crear", new Dictionary<string, string> { ["Nombre"] = nombre + "x", ["Moneda"] = "", ["SimboloMonetario"] = "COP" });
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)vacio["message"]);
        }

        [Fact]
        public void DepartamentoYCiudadSeCreanConSusOpcionesYSeEditan()
        {
            var paisId = CrearPais(Sitio.Unico("Pais"));
            var depto = Sitio.Unico("Depto");
            // The new country appears as an option on the department form.
            Assert.Contains("value=\"" + paisId + "\"", _sitio.Pagina("Parametrizacion/Departamento/Crear"));
            Assert.True((bool)_sitio.Enviar("Parametrizacion/Departamento/Crear", new Dictionary<string, string> { ["Nombre"] = depto, ["PaisId"] = paisId.ToString() })["state"]);
            var repetido = _sitio.Enviar("Parametrizacion/Departamento/Crear", new Dictionary<string, string> { ["Nombre"] = depto, ["PaisId"] = paisId.ToString() });
            Assert.Equal("Ya existe un departamento con ese nombre en el país.", (string)repetido["message"]);
            // The country is new, so its options hold only the department just created.
            var opciones = (JArray)_sitio.Json(_sitio.Post("Parametrizacion/Departamento/ListaOpcionesPorPais/" + paisId, null, new Dictionary<string, string>()));
            var deptoId = (long)opciones.Single()["Value"];
            Assert.Equal(depto, (string)opciones.Single()["Text"]);

            var ciudad = Sitio.Unico("Ciudad");
            Assert.True((bool)_sitio.Enviar("Parametrizacion/Ciudad/Crear", new Dictionary<string, string>
                { ["Nombre"] = ciudad, ["PaisId"] = paisId.ToString(), ["DepartamentoId"] = deptoId.ToString() })["state"]);
            var fila = _sitio.Listar("Parametrizacion/Ciudad/Listar", ciudad).Single();
            Assert.Equal(depto, (string)fila["Departamento"]);
            Assert.Equal("Activo", (string)fila["Estado"]);
            var ciudadId = (long)fila["Id"];
            // The city edit page carries the department Id as an option value.
            Assert.Contains("value=\"" + deptoId + "\"", _sitio.Pagina("Parametrizacion/Ciudad/Editar/" + ciudadId));
            Assert.True((bool)_sitio.Enviar("Parametrizacion/Ciudad/Editar/" + ciudadId, new Dictionary<string, string>
                { ["Id"] = ciudadId.ToString(), ["Nombre"] = ciudad, ["PaisId"] = paisId.ToString(), ["DepartamentoId"] = deptoId.ToString(), ["Estado"] = "false" })["state"]);
            Assert.Equal("Inactivo", (string)_sitio.Listar("Parametrizacion/Ciudad/Listar", ciudad).Single()["Estado"]);
            // Once inactive, the city drops out of its department's options, leaving them empty as
            // it was the only city.
            Assert.Empty((JArray)_sitio.Json(_sitio.Post("Parametrizacion/Ciudad/ListaOpcionesCiudadesPorDepartamento/" + deptoId, null, new Dictionary<string, string>())));

            // The department is renamed and found again in the listing by its new name.
            Assert.True((bool)_sitio.Enviar("Parametrizacion/Departamento/Editar/" + deptoId, new Dictionary<string, string>
                { ["Id"] = deptoId.ToString(), ["Nombre"] = depto + " E", ["PaisId"] = paisId.ToString(), ["Estado"] = "true" })["state"]);
            Assert.Equal(depto + " E", (string)_sitio.Listar("Parametrizacion/Departamento/Listar", depto + " E").Single()["Nombre"]);
        }
    }
}
