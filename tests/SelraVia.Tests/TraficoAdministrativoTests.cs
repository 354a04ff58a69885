/*
 * Runs the administrative request flow against the site. The constructor seeds a department, a
 * request type, a director with an email and a company in one SQL statement, and each test then
 * creates a request through Crear. The first test follows status, state change and a single rated
 * closure; the second works the department's pending list with contacts, status and marks.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Tráfico administrativo: solicitudes a un departamento (archivo, correo a sus directores), status, cierre y las pendientes del departamento.</summary>
    public class TraficoAdministrativoTests
    {
        private const string Ruta = "Trafico/TraficoAdministrativo/", Pendiente = "Trafico/SolicitudPendiente/";
        private readonly Sitio _sitio;
        /// <summary>
        /// These hold the seeded department and type Ids as returned text, and the director email
        /// that the notification mail must contain.
        /// </summary>
        private readonly string _depto, _tipo, _correo;

        /// <summary>Un departamento con su tipo de solicitud y su director (con correo); el administrador es del departamento y tiene empresa.</summary>
        public TraficoAdministrativoTests()
        {
            // Ten hex characters of a new Guid make the seeded names unique to this instance, so
            // name searches match only these rows.
            var n = Guid.NewGuid().ToString("N").Substring(0, 10);
            _correo = "dir" + n + "@selravia.co";
            // The chained CTEs create the department, a type under it, and a director person and
            // user. They link that user and user 1 to the department, then give user 1 a company,
            // marked default only if user 1 has none. The final SELECT joins the single-row
            // results into "deptoId tipoId", which is split on the space; the email already holds
            // n, and each {0} is replaced by it.
            var ids = Sitio.Sql(("WITH d AS (INSERT INTO DepartamentoTrafico (Nombre) VALUES ('Depto {0}') RETURNING Id), " +
                "t AS (INSERT INTO TipoSolicitudAdministrativa (Nombre, DepartamentoTraficoId) SELECT 'Soporte {0}', Id FROM d RETURNING Id), " +
                "p AS (INSERT INTO Persona (PrimerNombre, PrimerApellido, Correo) VALUES ('Director', '{0}', '" + _correo + "') RETURNING Id), " +
                "u AS (INSERT INTO Usuario (UserName, PasswordHash, PersonaId, RolId, EsDirector) SELECT 'dir{0}', 'x', Id, 1, true FROM p RETURNING Id), " +
                "ud AS (INSERT INTO UsuarioDepartamento (UsuarioId, DepartamentoTraficoId) SELECT x.u, d.Id FROM d, (SELECT Id AS u FROM u UNION SELECT 1) x RETURNING Id), " +
                "e AS (INSERT INTO Empresa (NombreComercial) VALUES ('Empresa {0}') RETURNING Id), " +
                "ue AS (INSERT INTO UsuarioEmpresa (UsuarioId, EmpresaId, Defecto) SELECT 1, Id, NOT EXISTS (SELECT 1 FROM UsuarioEmpresa WHERE UsuarioId = 1 AND Defecto) FROM e RETURNING Id) " +
                "SELECT d.Id || ' ' || t.Id FROM d, t, (SELECT COUNT(*) FROM ud) c, ue").Replace("{0}", n)).Split(' ');
            (_depto, _tipo) = (ids[0], ids[1]);
            // The client is built only after the seed rows exist.
            _sitio = new Sitio();
        }

        /// <summary>
        /// Posts form fields with no antiforgery token and reads the reply as a JSON object.
        /// </summary>
        private JObject Post(string ruta, params string[] pares) => (JObject)_sitio.Json(_sitio.Post(ruta, null, Campos(pares)));

        /// <summary>
        /// Prepends start=0 and length=100 and returns the "data" array, so callers pass a unique
        /// search value to keep their row within the first hundred.
        /// </summary>
        private JArray Filas(string ruta, params string[] pares) =>
            (JArray)_sitio.Json(_sitio.Post(ruta, null, Campos(new[] { "start", "0", "length", "100" }.Concat(pares).ToArray())))["data"];

        /// <summary>Carpeta de correos del programa (src/App_Data/Mail del repositorio).</summary>
        private static string Correos()
        {
            // Walks up from the test binaries to the first folder holding src/App_Data; if no
            // ancestor has it, Parent becomes null and the loop check throws.
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "src", "App_Data"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "src", "App_Data", "Mail");
        }

        /// <summary>Crea la solicitud con un archivo subido; devuelve su Id.</summary>
        private string Crear(string titulo)
        {
            // Before creating, this checks that the menu, the department option, the type list
            // (only the seeded type) and the director list (one row) match the seed.
            Assert.Contains("Mis solicitudes administrativas", _sitio.Pagina(Ruta + "Menu"));
            var html = _sitio.Pagina(Ruta + "Crear");
            Assert.Contains("value=\"" + _depto + "\"", html);
            Assert.Equal(_tipo, (string)((JArray)_sitio.Json(_sitio.Post(Ruta + "ListarTiposSolicitudes/" + _depto, null, Campos()))).Single()["Value"]);
            Assert.Single((JArray)_sitio.Json(_sitio.Get(Ruta + "LitarDirectores/" + _depto))["data"]);
            // Three bytes are uploaded as cotizacion.pdf; the returned Name and Path are posted
            // back as ListaArchivos[0] to attach the file.
            var subido = (JObject)_sitio.Json(_sitio.PostArchivos(Ruta + "UploadFile", null, Campos(), ("file", "cotizacion.pdf", "application/pdf", new byte[] { 1, 2, 3 })))["data"];
            Exito((JObject)_sitio.Json(_sitio.Post(Ruta + "Crear", Sitio.Token(html), Campos("DeptoId", _depto, "TipoRequerimiento", _tipo, "FechaTrabajo", "20/12/2026",
                "Titulo", titulo, "Observacion", "Se requiere un equipo", "ListaArchivos[0].Name", (string)subido["Name"], "ListaArchivos[0].Path", (string)subido["Path"],
                "ListaArchivos[0].OriginalName", "cotizacion.pdf"))));
            // A new request is listed under estadoId 0.
            return (string)Filas(Ruta + "Listar", "estadoId", "0", "search.value", titulo).Single()["Id"];
        }

        [Fact]
        public void CrearConArchivoAvisaALosDirectoresYSeCierraCalificada()
        {
            _sitio.Pagina(Ruta + "Listar");
            var titulo = Sitio.Unico("Portatil");
            var id = Crear(titulo);
            // Creating the request left a .eml file addressed to the seeded director.
            Assert.Contains(Directory.GetFiles(Correos(), "*.eml"), f => File.ReadAllText(f).Contains(_correo));
            // An empty Titulo makes Crear refuse the form.
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_sitio.Json(_sitio.Post(Ruta + "Crear", Sitio.Token(_sitio.Pagina(Ruta + "Crear")),
                Campos("DeptoId", _depto, "TipoRequerimiento", _tipo, "FechaTrabajo", "20/12/2026", "Titulo", "", "Observacion", "x")))["message"]);

            _sitio.Pagina(Ruta + "CrearStatus/" + id);
            Exito(Post(Ruta + "CrearStatus", "IdSolicitud", id, "Status", "Lo necesito el lunes", "UsuarioId", "0"));
            _sitio.Pagina(Ruta + "ListarHistoricoStatus?solicitudId=" + id);
            Assert.Equal("Lo necesito el lunes", (string)Filas(Ruta + "ListarHistoricoStatus", "solicitudId", id).Single()["Status"]);
            // After a status is added the request is found under estadoId 1, not 0, showing that
            // status and the director (PrimerNombre "Director") as responsible.
            var fila = Filas(Ruta + "Listar", "estadoId", "1", "search.value", titulo).Single();
            Assert.Equal("Lo necesito el lunes", (string)fila["Status"]);
            Assert.StartsWith("Director ", (string)fila["Responsables"].Single()["Nombre"]);

            // State 2 opens the closing form. A blank Observacion is refused, the first full
            // closing succeeds, and a second closing on the same request is refused.
            Exito(Post(Ruta + "CambiarEstado", "Id", id, "Estado", "2"));
            Assert.Contains(">Excelente</option>", _sitio.Pagina(Ruta + "CierreSolicitud?solicitudId=" + id));
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)Post(Ruta + "CierreSolicitud", "SolicitudId", id, "CalificacionId", "1", "Observacion", "")["message"]);
            Exito(Post(Ruta + "CierreSolicitud", "SolicitudId", id, "CalificacionId", "1", "Observacion", "Muy bien", "UsuarioId", "0"));
            Assert.Equal("La solicitud no existe o ya está cerrada.", (string)Post(Ruta + "CierreSolicitud", "SolicitudId", id, "CalificacionId", "2", "Observacion", "Otra")["message"]);
            // The closed request is listed under estadoId 3 as Terminada.
            Assert.Equal("Terminada", (string)Filas(Ruta + "Listar", "estadoId", "3", "search.value", titulo).Single()["Estado"]);
        }

        [Fact]
        public void PendientesDelDepartamentoConContactosStatusYMarca()
        {
            var titulo = Sitio.Unico("Impresora");
            var id = Crear(titulo);
            Assert.Contains("Urgente", _sitio.Pagina(Pendiente + "Listar"));
            // A new request shows under estadoId 0 and marcaId 0 with its file name and no mark.
            var fila = Filas(Pendiente + "Listar", "estadoId", "0", "marcaId", "0", "search.value", titulo).Single();
            Assert.Equal("cotizacion.pdf", (string)fila["Archivo"]);
            Assert.Equal("Sin marca", (string)fila["Marca"]);

            _sitio.Pagina(Pendiente + "CrearContacto/" + id);
            Exito(Post(Pendiente + "CrearContacto", "IdSolicitud", id, "Nombre", "Pedro Pérez", "Cargo", "Jefe", "Correo", "p@x.co", "Celular", "300"));
            Assert.Contains("EditarContacto", _sitio.Pagina(Pendiente + "ListarContactos?solicitudId=" + id));
            // The contact is looked up by its ContactoId, edited, and its new Cargo read back.
            var contacto = (string)Filas(Pendiente + "ListarContactos", "solicitudId", id).Single()["ContactoId"];
            Assert.Contains("Pedro Pérez", _sitio.Pagina(Pendiente + "EditarContacto?contactoId=" + contacto));
            Exito(Post(Pendiente + "EditarContacto", "ContactoId", contacto, "Nombre", "Pedro Pérez", "Cargo", "Jefe de sistemas", "Cel", "301"));
            Assert.Equal("Jefe de sistemas", (string)Filas(Pendiente + "ListarContactos", "solicitudId", id).Single()["Cargo"]);

            _sitio.Pagina(Pendiente + "CrearStatus/" + id);
            Exito(Post(Pendiente + "CrearStatus", "IdSolicitud", id, "Status", "Equipo pedido", "UsuarioId", "0"));
            _sitio.Pagina(Pendiente + "HistoricoStatus?solicitudId=" + id);
            Assert.Single(Filas(Pendiente + "HistoricoStatus", "solicitudId", id));

            // The mark's Id is read from the database by name.
            var urgente = Sitio.Sql("SELECT Id FROM SolicitudMarca WHERE Nombre = 'Urgente'");
            // Marking with no listaSolicitudId is refused.
            Assert.Equal("Debe seleccionar al menos una solicitud.", (string)Post(Pendiente + "MarcarSolicitud", "marcaId", urgente)["message"]);
            Exito(Post(Pendiente + "MarcarSolicitud", "marcaId", urgente, "listaSolicitudId", id));
            // After the status and the mark, the row moves to estadoId 1 under Urgente, still
            // counting its one contact.
            fila = Filas(Pendiente + "Listar", "estadoId", "1", "marcaId", urgente, "search.value", titulo).Single();
            Assert.Equal(1, (int)fila["TotalContactos"]);
            Exito(Post(Pendiente + "EliminarContacto/" + contacto));
            Assert.Empty(Filas(Pendiente + "ListarContactos", "solicitudId", id));
        }
    }
}
