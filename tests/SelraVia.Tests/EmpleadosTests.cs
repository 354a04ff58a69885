/*
 * Tests the employee lifecycle pages: creation from a multi-section form, listing, viewing,
 * editing, withdrawal and reinstatement, the settlement and severance computed on withdrawal, and
 * the option lists the form uses. A company with its geography, organisation and social security
 * catalogs is inserted once per run through raw SQL and cached lazily. Empresa, Campos and Crear
 * are public static, and EmpleadoRegistrosTests builds its employees through them. The tests here
 * use fixed document numbers (1001, 2002, 3003) within that single company.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Empleados: crear, listar, ver, editar, retirar y reintegrar; su liquidación e indemnización.</summary>
    public class EmpleadosTests
    {
        private readonly Sitio _sitio = new Sitio();

        /// <summary>
        /// Empresa de prueba con su estructura y catálogos (las páginas de Empresa son de otro módulo): sus Id en un diccionario.
        /// Una por corrida, para no llenar la base de empresas.
        /// </summary>
        public static Dictionary<string, string> Empresa() => _empresa.Value;
        /// <summary>
        /// Lazy with its default thread-safe mode, so CrearEmpresa runs at most once per process
        /// even when test classes ask for the company in parallel; all callers get the same
        /// dictionary.
        /// </summary>
        private static readonly System.Lazy<Dictionary<string, string>> _empresa = new System.Lazy<Dictionary<string, string>>(CrearEmpresa);

        private static Dictionary<string, string> CrearEmpresa()
        {
            // Unique tag with spaces removed; every name inserted below embeds it.
            var u = Sitio.Unico("E").Replace(" ", "");
            // One statement of chained CTEs, each inserting one row and handing its Id on.
            // Country-scoped catalogs take the country Id, and the organisation chain goes
            // company, unit, area. The final select cross-joins the one-row CTEs into a single
            // line of 13 Ids separated by '|'.
            var ids = Sitio.Sql($@"WITH pa AS (INSERT INTO Pais (Nombre, Moneda, SimboloMonetario) VALUES ('{u}', 'Peso', 'COP') RETURNING Id),
                de AS (INSERT INTO Departamento (Nombre, PaisId) SELECT 'Depto {u}', Id FROM pa RETURNING Id),
                ci AS (INSERT INTO Ciudad (Nombre, DepartamentoId) SELECT 'Ciudad {u}', Id FROM de RETURNING Id),
                cc AS (INSERT INTO CajaCompensacion (Nombre, PaisId) SELECT 'Caja {u}', Id FROM pa RETURNING Id),
                em AS (INSERT INTO Empresa (NombreComercial, PaisId, DepartamentoId, CiudadId) SELECT 'Empresa {u}', pa.Id, de.Id, ci.Id FROM pa, de, ci RETURNING Id),
                un AS (INSERT INTO UnidadNegocio (EmpresaId, Nombre) SELECT Id, 'Unidad {u}' FROM em RETURNING Id),
                ar AS (INSERT INTO Area (UnidadNegocioId, Nombre) SELECT Id, 'Area {u}' FROM un RETURNING Id),
                ca AS (INSERT INTO Cargo (Nombre, Descripcion, RolId) VALUES ('Cargo {u}', 'Cargo', 1) RETURNING Id),
                tc AS (INSERT INTO TipoContrato (Nombre, PaisId) SELECT 'Indefinido {u}', Id FROM pa RETURNING Id),
                es AS (INSERT INTO EntidadSalud (Nombre, ParPaisId) SELECT 'EPS {u}', Id FROM pa RETURNING Id),
                ce AS (INSERT INTO EntidadCesantia (Nombre, PaisId) SELECT 'Cesantias {u}', Id FROM pa RETURNING Id),
                rl AS (INSERT INTO ARL (Nombre, PaisId) SELECT 'ARL {u}', Id FROM pa RETURNING Id),
                pe AS (INSERT INTO EntidadPension (Nombre, ParPaisId) SELECT 'Pension {u}', Id FROM pa RETURNING Id),
                td AS (INSERT INTO TipoDocumento (Nombre) VALUES ('CC {u}') RETURNING Id)
                SELECT concat_ws('|', em.Id, un.Id, ar.Id, ca.Id, tc.Id, es.Id, ce.Id, rl.Id, pe.Id, cc.Id, td.Id, ci.Id, pa.Id)
                FROM em, un, ar, ca, tc, es, ce, rl, pe, cc, td, ci, pa").Split('|');
            // Same order as the concat_ws list above; the two lists must change together, because
            // the dictionary is built by position.
            var nombres = new[] { "Empresa", "Unidad", "Area", "Cargo", "TipoContrato", "Eps", "Cesantia", "Arl", "Pension", "Caja", "TipoDocumento", "Ciudad", "Pais" };
            return nombres.Select((n, i) => new { n, v = ids[i] }).ToDictionary(x => x.n, x => x.v);
        }

        /// <summary>Los campos del formulario de un empleado (todas sus secciones) con un hijo y una distribución salarial.</summary>
        public static Dictionary<string, string> Campos(Dictionary<string, string> e, string documento, string salario = "3000000")
        {
            // Keys are the posted field names: section prefix and field, with indexed entries for
            // the child list and the salary distribution. It fills a spouse, one child and a 100 %
            // distribution to the company's unit; dates are day/month/year.
            return new Dictionary<string, string>
            {
                ["DatosBasicos.Documento"] = documento, ["DatosBasicos.TipoDocumentoId"] = e["TipoDocumento"], ["DatosBasicos.PrimerNombre"] = "Ana",
                ["DatosBasicos.PrimerApellido"] = "Pérez", ["DatosBasicos.SexoId"] = "1", ["DatosBasicos.FechaNacimiento"] = "15/03/1990",
                ["DatosBasicos.Correo"] = "ana@e.co", ["DatosBasicos.Direccion"] = "Calle 2", ["DatosBasicos.Celular"] = "3001234567",
                ["DatosBasicos.EstadoCivilId"] = "2", ["DatosBasicos.RHId"] = "1",
                ["ContactoEmergencia.DocumentoContactoEmergencia"] = "555", ["ContactoEmergencia.TipoDocumentoContactoEmergenciaId"] = e["TipoDocumento"],
                ["ContactoEmergencia.PrimerNombreContactoEmergencia"] = "Luis", ["ContactoEmergencia.PrimerApellidoContactoEmergencia"] = "Pérez",
                ["ContactoEmergencia.SexoContactoEmergenciaId"] = "2", ["ContactoEmergencia.TipoParentescoContactoEmergenciaId"] = "1",
                ["ContactoEmergencia.TelefonoContactoEmergencia"] = "111", ["ContactoEmergencia.CelularContactoEmergencia"] = "3009999999",
                ["Conyugue.RegistroConyugue"] = "true", ["Conyugue.DetalleConyugue.DocumentoConyugue"] = "777",
                ["Conyugue.DetalleConyugue.TipoDocumentoConyugueId"] = e["TipoDocumento"], ["Conyugue.DetalleConyugue.PrimerNombreConyugue"] = "Juan",
                ["Conyugue.DetalleConyugue.PrimerApellidoConyugue"] = "Gómez", ["Conyugue.DetalleConyugue.SexoConyugueId"] = "2",
                ["Conyugue.DetalleConyugue.CelularConyugue"] = "3001111111",
                ["Hijos.RegistroHijos"] = "true", ["Hijos.ListadoHijos[0].DocumentoHijo"] = "888", ["Hijos.ListadoHijos[0].TipoDocumentoHijoId"] = e["TipoDocumento"],
                ["Hijos.ListadoHijos[0].PrimerNombreHijo"] = "Sofía", ["Hijos.ListadoHijos[0].PrimerApellidoHijo"] = "Gómez",
                ["Hijos.ListadoHijos[0].SexoHijoId"] = "1", ["Hijos.ListadoHijos[0].FechaNacimientoHijo"] = "01/02/2015",
                ["SeguridadSocial.TipoEpsId"] = e["Eps"], ["SeguridadSocial.TipoCesantiaId"] = e["Cesantia"], ["SeguridadSocial.TipoArlId"] = e["Arl"],
                ["SeguridadSocial.TipoFondoPensionId"] = e["Pension"], ["SeguridadSocial.TipoCajaCompId"] = e["Caja"],
                ["InformacionLaboral.FechaIngreso"] = "01/01/2020", ["InformacionLaboral.UnidadNegocioId"] = e["Unidad"], ["InformacionLaboral.AreaId"] = e["Area"],
                ["InformacionLaboral.CargoId"] = e["Cargo"], ["InformacionLaboral.CorreoInstitucional"] = "ana@empresa.co", ["InformacionLaboral.Extension"] = "101",
                ["InformacionLaboral.FechaPeriodoPrueba"] = "01/03/2020", ["InformacionLaboral.TipoContratoId"] = e["TipoContrato"],
                ["InformacionSalarial.ValorSalario"] = salario, ["InformacionSalarial.ValorBeneficioPrestacional"] = "200000", ["InformacionSalarial.Otros"] = "50000",
                ["InformacionSalarial.RegistroDistribucion"] = "true", ["InformacionSalarial.DistribucionSalarial[0].EmpresaId"] = e["Empresa"],
                ["InformacionSalarial.DistribucionSalarial[0].UnidadNegocioId"] = e["Unidad"], ["InformacionSalarial.DistribucionSalarial[0].Porcentaje"] = "100"
            };
        }

        /// <summary>Crea el empleado desde su formulario y devuelve su fila de la lista.</summary>
        public static JToken Crear(Sitio sitio, Dictionary<string, string> e, string documento, string salario = "3000000")
        {
            var campos = Campos(e, documento, salario);
            // The company Id is sent as a form field as well as in the route.
            campos["empresaId"] = e["Empresa"];
            var r = sitio.Enviar("Gestion/Empleado/Crear/" + e["Empresa"], campos);
            // On failure the server's message becomes the assertion message.
            Assert.True((bool)r["state"], (string)r["message"]);
            // Single means the document must match exactly one employee of the company, so
            // repeating a document within a run breaks this lookup.
            return sitio.Listar("Gestion/Empleado/Listar/" + e["Empresa"], documento).Single();
        }

        [Fact]
        public void EmpleadoSeCreaVeYEdita()
        {
            var e = Empresa();
            var fila = Crear(_sitio, e, "1001");
            Assert.Equal("Ana Pérez", (string)fila["NombreCompleto"]);
            Assert.Equal("01/01/2020", (string)fila["FechaIngreso"]);
            var id = (string)fila["Id"];
            var ver = _sitio.Pagina("Gestion/Empleado/Ver/" + id);
            // Checks the emergency contact without its accented surname, since this page is not
            // HTML-decoded.
            Assert.Contains("Luis P", ver);
            Assert.Contains("3009999999", ver);
            var hijos = _sitio.Json(_sitio.Post("Gestion/Empleado/ListarHijosEmpleados/" + id, null, new Dictionary<string, string>()));
            Assert.Equal("Sofía", (string)hijos["data"].Single()["PrimerNombreHijo"]);
            var distribucion = _sitio.Json(_sitio.Post("Gestion/Empleado/ListarDistribucionSalarialEmpleados/" + id, null, new Dictionary<string, string>()));
            // The distribution percentage is stored and returned with two decimals.
            Assert.Equal("100.00", (string)distribucion["data"].Single()["Porcentaje"]);

            // La edición carga cada sección con lo guardado; sin registrar hijos de nuevo, los hijos se conservan.
            Assert.Contains("value=\"ana@empresa.co\"", _sitio.Pagina("Gestion/Empleado/CargarInformacionLaboral/" + id));
            Assert.Contains("value=\"777\"", _sitio.Pagina("Gestion/Empleado/CargarConyugue/" + id));
            // The same form is posted again with the salary raised to 3,500,000 and a new first
            // name.
            var campos = Campos(e, "1001", "3500000");
            campos["empleadoId"] = id;
            campos["DatosBasicos.PrimerNombre"] = "Ana María";
            campos["Hijos.RegistroHijos"] = "false";
            var r = _sitio.Enviar("Gestion/Empleado/Editar/" + id, campos);
            Assert.True((bool)r["state"], (string)r["message"]);
            Assert.Equal("Ana María Pérez", (string)_sitio.Listar("Gestion/Empleado/Listar/" + e["Empresa"], "1001").Single()["NombreCompleto"]);
            Assert.Contains("value=\"3500000\"", _sitio.Pagina("Gestion/Empleado/CargarInformacionSalarial/" + id));
            Assert.Single(_sitio.Json(_sitio.Post("Gestion/Empleado/ListarHijosEmpleados/" + id, null, new Dictionary<string, string>()))["data"]);
        }

        [Fact]
        public void EmpleadoRechazaCampoVacioYDocumentoRepetido()
        {
            var e = Empresa();
            Crear(_sitio, e, "2002");
            var campos = Campos(e, "2002");
            campos["empresaId"] = e["Empresa"];
            // The duplicate document is refused with its own message.
            Assert.Equal("Ya existe un empleado con ese documento en la empresa.", (string)_sitio.Enviar("Gestion/Empleado/Crear/" + e["Empresa"], campos)["message"]);
            // With a new document but an empty first name, the answer is a failure whose message
            // begins with the form check text.
            campos["DatosBasicos.Documento"] = "2003";
            campos["DatosBasicos.PrimerNombre"] = "";
            var r = _sitio.Enviar("Gestion/Empleado/Crear/" + e["Empresa"], campos);
            Assert.False((bool)r["state"]);
            Assert.StartsWith("Verificar el formulario.", (string)r["message"]);
        }

        [Fact]
        public void EmpleadoSeRetiraYReintegraConSuLiquidacionEIndemnizacion()
        {
            var e = Empresa();
            var id = (string)Crear(_sitio, e, "3003")["Id"];
            var retiro = new Dictionary<string, string> { ["Id"] = id, ["Observaciones"] = "Renuncia voluntaria", ["FechaRetiro"] = "30/06/2023" };
            Assert.True((bool)_sitio.Enviar("Gestion/Empleado/Retirar/" + id, retiro)["state"]);
            // A second withdrawal of the same employee is refused.
            Assert.Equal("El empleado ya está retirado.", (string)_sitio.Enviar("Gestion/Empleado/Retirar/" + id, retiro)["message"]);
            var fila = _sitio.Listar("Gestion/Empleado/Listar/" + e["Empresa"], "3003").Single();
            // Withdrawal marks the employee inactive and stores the withdrawal date.
            Assert.False((bool)fila["Estado"]);
            Assert.Equal("30/06/2023", (string)fila["FechaRetiro"]);

            // Al 30/06/2023 con 3.000.000: cesantías 1.500.000 + intereses 90.000 + prima 1.500.000 + vacaciones 750.000;
            // indemnización a término indefinido por 3,5 años: 30 + 20 × 2,5 = 80 días de salario.
            Assert.Equal("3840000.00", (string)_sitio.Listar("Gestion/Liquidacion/Listar/" + e["Empresa"], "3003").Single()["ValorLiquidacion"]);
            // 80 days at 3,000,000 / 30 = 100,000 per day give the listed 8,000,000.
            Assert.Equal("8000000.00", (string)_sitio.Listar("Gestion/Indemnizacion/Listar/" + e["Empresa"], "3003").Single()["ValorIndemnizacion"]);
            // For both modules the Generar page lists the company's units, and posting only the
            // company Id succeeds.
            foreach (var m in new[] { "Liquidacion", "Indemnizacion" })
            {
                Assert.Contains("Unidad ", _sitio.Pagina("Gestion/" + m + "/Generar/" + e["Empresa"]));
                Assert.True((bool)_sitio.Enviar("Gestion/" + m + "/Generar/" + e["Empresa"], new Dictionary<string, string> { ["EmpresaId"] = e["Empresa"] })["state"]);
            }

            var reintegro = new Dictionary<string, string> { ["Id"] = id, ["Observaciones"] = "Vuelve", ["FechaReintegro"] = "01/08/2023" };
            Assert.True((bool)_sitio.Enviar("Gestion/Empleado/Reintegrar/" + id, reintegro)["state"]);
            // Reinstating an active employee is refused.
            Assert.Equal("El empleado ya está activo.", (string)_sitio.Enviar("Gestion/Empleado/Reintegrar/" + id, reintegro)["message"]);
            fila = _sitio.Listar("Gestion/Empleado/Listar/" + e["Empresa"], "3003").Single();
            Assert.True((bool)fila["Estado"]);
            // After reinstatement the listed hire date becomes the reinstatement date.
            Assert.Equal("01/08/2023", (string)fila["FechaIngreso"]);
        }

        [Fact]
        public void EmpleadoOfreceSusOpciones()
        {
            var e = Empresa();
            var pagina = _sitio.Pagina("Gestion/Empleado/Crear/" + e["Empresa"]);
            // The create page offers this run's position and health entity, whose names embed the
            // tag made in CrearEmpresa.
            Assert.Contains("Cargo E", pagina);
            Assert.Contains("EPS E", pagina);
            Assert.DoesNotContain(">Conyugue</option>", pagina);
            // Posts an empty body to an option action of the employee controller and returns its
            // data list.
            JToken Opciones(string accion, string id) => _sitio.Json(_sitio.Post("Gestion/Empleado/" + accion + "/" + id, null, new Dictionary<string, string>()))["data"];
            // Each parent in CrearEmpresa got exactly one child, so every cascade (areas by unit,
            // companies by city, units by company, departments by country) returns one option.
            Assert.StartsWith("Area E", (string)Opciones("ListarOpcionesAreas", e["Unidad"]).Single()["Text"]);
            Assert.StartsWith("Empresa E", (string)Opciones("ListarOpcionesEmpresas", e["Ciudad"]).Single()["Text"]);
            Assert.StartsWith("Unidad E", (string)Opciones("ListarOpcionesUnidadesNegocio", e["Empresa"]).Single()["Text"]);
            Assert.StartsWith("Depto E", (string)Opciones("ListarOpcionesDepto", e["Pais"]).Single()["Text"]);
            // The partial pages for added rows render field names with the requested index.
            Assert.Contains("Hijos.ListadoHijos[2].DocumentoHijo", _sitio.Pagina("Gestion/Empleado/AgregarHijo?indice=2"));
            Assert.Contains("Conyugue.DetalleConyugue.DocumentoConyugue", _sitio.Pagina("Gestion/Empleado/CrearConyugue"));
            Assert.Contains("DistribucionSalarial[1].Porcentaje", _sitio.Pagina("Gestion/Empleado/CrearDistribucionSalarial?indice=1"));
        }
    }
}
