/*
 * Drives the traffic request pages over HTTP, running each theory once for TraficoCliente and once
 * for TraficoPendiente under Trafico/. Every test starts from a request made by Crear, which seeds
 * a department through SQL, submits the create form and finds the new Id by searching the list for
 * a unique title. The tests then post forms and DataTables queries through the admin session in
 * _sitio and check the JSON messages and the list rows that reflect what was posted.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Tráfico: solicitudes del cliente y pendientes, con contactos, status, responsables y observaciones.</summary>
    public class SolicitudesTraficoTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test logs in again with Sitio's default
        /// admin credentials.
        /// </summary>
        private readonly Sitio _sitio = new Sitio();

        /// <summary>
        /// Posts the name/value pairs without an antiforgery token and casts the JSON reply to an
        /// object.
        /// </summary>
        private JObject Post(string ruta, params string[] pares) => (JObject)_sitio.Json(_sitio.Post(ruta, null, Campos(pares)));

        /// <summary>
        /// DataTables query for the first 100 rows (start 0, length 100) plus the given filter
        /// pairs; only the data array is returned.
        /// </summary>
        private JArray Filas(string ruta, params string[] pares) =>
            (JArray)_sitio.Json(_sitio.Post(ruta, null, Campos(new[] { "start", "0", "length", "100" }.Concat(pares).ToArray())))["data"];

        /// <summary>Crea la solicitud desde su formulario y devuelve su Id (la lista la muestra).</summary>
        private string Crear(string ruta, string titulo, string grupo = "2")
        {
            // A fresh department per call; psql prints the RETURNING value on its first output
            // line, so only that line is kept as the Id.
            var depto = Sitio.Sql("INSERT INTO DepartamentoTrafico (Nombre) VALUES ('" + Sitio.Unico("Depto") + "') RETURNING Id").Split('\n')[0];
            var html = _sitio.Pagina(ruta + "Crear");
            Assert.Contains(">Medios</option>", html);
            var campos = Campos("DeptoId", depto, "GruposId", grupo, "EstadoId", "1", "Titulo", titulo);
            // The delivery date is sent only when the rendered form contains a FechaEntrega field.
            if (html.Contains("FechaEntrega")) campos["FechaEntrega"] = "24/12/2026";
            Exito((JObject)_sitio.Json(_sitio.Post(ruta + "Crear", Sitio.Token(html), campos)));
            // With estadoId 0 and the unique title as search text, exactly one row must match, and
            // its Id is returned as text.
            return (string)Filas(ruta + "Listar", "estadoId", "0", "search.value", titulo).Single()["Id"];
        }

        [Theory]
        [InlineData("TraficoCliente")]
        [InlineData("TraficoPendiente")]
        public void SolicitudSeCreaListaYEdita(string controlador)
        {
            var ruta = "Trafico/" + controlador + "/";
            Assert.Contains("estadoId", _sitio.Pagina(ruta + "Listar"));
            var titulo = Sitio.Unico("Solicitud");
            var id = Crear(ruta, titulo);
            var editar = _sitio.Pagina(ruta + "Editar/" + id);
            Assert.Contains("value=\"" + titulo + "\"", editar);
            // The department is read back from the Solicitud row so the edit keeps the one Crear
            // seeded; group 1 and state 2 are then expected to list as Creativo and En proceso.
            var campos = Campos("IdSolicitud", id, "DeptoId", Sitio.Sql("SELECT DepartamentoTraficoId FROM Solicitud WHERE Id = " + id), "GruposId", "1", "EstadoId", "2", "Titulo", titulo + " E");
            if (editar.Contains("FechaEntrega")) campos["FechaEntrega"] = "31/12/2026";
            Exito((JObject)_sitio.Json(_sitio.Post(ruta + "Editar", Sitio.Token(editar), campos)));
            var fila = Filas(ruta + "Listar", "estadoId", "2", "grupoId", "1", "search.value", titulo).Single();
            Assert.Equal("Creativo", (string)fila["Grupo"]);
            Assert.Equal("En proceso", (string)fila["Estado"]);
            Assert.Empty(Filas(ruta + "Listar", "estadoId", "2", "grupoId", "3", "search.value", titulo));
            // Blanking the title while reusing the edit page's token is expected to fail
            // validation.
            campos["Titulo"] = "";
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_sitio.Json(_sitio.Post(ruta + "Editar", Sitio.Token(editar), campos))["message"]);
        }

        [Theory]
        [InlineData("TraficoCliente")]
        [InlineData("TraficoPendiente")]
        public void ContactosStatusResponsablesObservacionesYEstado(string controlador)
        {
            var ruta = "Trafico/" + controlador + "/";
            var titulo = Sitio.Unico("Solicitud");
            var id = Crear(ruta, titulo);

            var contacto = _sitio.Pagina(ruta + "CrearContacto/" + id);
            var apellido = Sitio.Unico("Gomez");
            var datos = Campos("IdSolicitud", id, "PrimerNombre", "Laura", "PrimerApellido", apellido, "Cargo", "Gerente", "CorreoElectronico", "laura@cliente.co", "Celular", "3001234567");
            Exito((JObject)_sitio.Json(_sitio.Post(ruta + "CrearContacto", Sitio.Token(contacto), datos)));
            datos["CorreoElectronico"] = "no-es-correo";
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_sitio.Json(_sitio.Post(ruta + "CrearContacto", Sitio.Token(contacto), datos))["message"]);
            _sitio.Pagina(ruta + "ListarContactos?solicitudId=" + id);
            // The single contact row's ContactoId must equal the Value that BuscarContacto returns
            // when searching by the unique surname.
            var contactoId = (string)Filas(ruta + "ListarContactos", "solicitudId", id).Single()["ContactoId"];
            Assert.Equal(contactoId, (string)((JArray)_sitio.Json(_sitio.Post(ruta + "BuscarContacto", null, Campos("term", apellido)))).Single()["Value"]);

            _sitio.Pagina(ruta + "CrearStatus/" + id);
            // UsuarioId 0 is sent, yet the history is expected to name the logged-in admin as the
            // employee.
            Exito(Post(ruta + "CrearStatus", "IdSolicitud", id, "Status", "Esperando aprobación", "UsuarioId", "0"));
            _sitio.Pagina(ruta + "ListarHistoricoStatus?solicitudId=" + id);
            Assert.Equal("Admin SelraVia", (string)Filas(ruta + "ListarHistoricoStatus", "solicitudId", id).Single()["Empleado"]);

            // A Persona inserted through SQL must appear as an option on the responsible form;
            // adding it a second time must be refused as a duplicate.
            var persona = Sitio.Sql("INSERT INTO Persona (PrimerNombre, PrimerApellido) VALUES ('Responsable', '" + apellido + "') RETURNING Id").Split('\n')[0];
            Assert.Contains("value=\"" + persona + "\"", _sitio.Pagina(ruta + "CrearResponsable/" + id));
            Exito(Post(ruta + "CrearResponsable", "IdSolicitud", id, "UsuarioId", persona));
            Assert.Equal("La persona ya es responsable de la solicitud.", (string)Post(ruta + "CrearResponsable", "IdSolicitud", id, "UsuarioId", persona)["message"]);

            _sitio.Pagina(ruta + "CrearObservacion/" + id);
            Exito(Post(ruta + "CrearObservacion", "IdSolicitud", id, "Observacion", "Falta el logo", "UsuarioId", "0"));
            Assert.Equal("Falta el logo", (string)Filas(ruta + "ListarHistoricoObservacion", "solicitudId", id).Single()["Observacion"]);

            // State 3 is accepted and 0 refused; the row listed under state 3 then carries the
            // latest status and observation, plus responsible and contact names built from first
            // name and surname.
            Exito(Post(ruta + "CambiarEstado", "Id", id, "Estado", "3"));
            Assert.Equal("Debe seleccionar un estado válido.", (string)Post(ruta + "CambiarEstado", "Id", id, "Estado", "0")["message"]);
            var fila = Filas(ruta + "Listar", "estadoId", "3", "search.value", titulo).Single();
            Assert.Equal("Esperando aprobación", (string)fila["Status"]);
            Assert.Equal("Falta el logo", (string)fila["Observacion"]);
            Assert.Equal("Responsable " + apellido, (string)fila["Responsables"].Single()["Nombre"]);
            Assert.Equal("Laura " + apellido, (string)fila["Contactos"].Single()["Nombre"]);

            // The delete posts only the id in the route; the request's contact list must end up
            // empty.
            Exito(Post(ruta + "EliminarContacto/" + contactoId));
            Assert.Empty(Filas(ruta + "ListarContactos", "solicitudId", id));
        }
    }
}
