/*
 * Tests the prospect pages of a company through Sitio. Campos builds the full create form from the
 * ids of a company made by EmpleadosTests.Empresa. Fila reads that prospect's row back from the
 * Listar endpoint by its document. The tests compare that row, and the Ver and Editar pages, with
 * the values that were posted. Each test works on its own company, and Fila filters by that
 * company's id.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SelraVia.Tests
{
    /// <summary>Prospectos de una empresa: crear, listar, ver y editar; el documento repetido y el campo vacío se rechazan.</summary>
    public class ProspectosTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own Sitio.
        /// </summary>
        private readonly Sitio _sitio = new Sitio();

        /// <summary>
        /// Builds the create form with prefixed field names such as DatosBasicos.Documento. The
        /// company dictionary supplies the ids (Empresa, TipoDocumento, Unidad, Area, Cargo,
        /// TipoContrato), and the rest are fixed values, so only the document differs between
        /// calls.
        /// </summary>
        private static Dictionary<string, string> Campos(Dictionary<string, string> e, string documento) => new Dictionary<string, string>
        {
            ["empresaId"] = e["Empresa"], ["DatosBasicos.Documento"] = documento, ["DatosBasicos.TipoDocumentoId"] = e["TipoDocumento"],
            ["DatosBasicos.PrimerNombre"] = "Carlos", ["DatosBasicos.PrimerApellido"] = "Rojas", ["DatosBasicos.SexoId"] = "2",
            ["DatosBasicos.Correo"] = "carlos@e.co", ["DatosBasicos.Direccion"] = "Calle 9", ["DatosBasicos.Celular"] = "3005556666",
            ["DatosBasicos.EstadoCivilId"] = "1", ["InformacionLaboral.UnidadNegocioId"] = e["Unidad"], ["InformacionLaboral.AreaId"] = e["Area"],
            ["InformacionLaboral.CargoId"] = e["Cargo"], ["InformacionLaboral.TipoContratoId"] = e["TipoContrato"], ["InformacionLaboral.ModalidadPagoId"] = "1",
            ["InformacionSalarial.ValorSalario"] = "2500000", ["InformacionSalarial.ValorBeneficioPrestacional"] = "100000",
            ["InformacionSalarial.BonosAlimentacion"] = "50000", ["InformacionSalarial.Otros"] = "00000", ["InformacionSalarial.AuxilioTransporte"] = "140606",
            ["SeguridadSocial.ValorSalud"] = "212500", ["SeguridadSocial.PorcentajeSalud"] = "8", ["ProspectoDeduccion.ValorTotalCosto"] = "3600000"
        };

        /// <summary>La fila del prospecto en la lista de la empresa (la lista solo responde por POST: la página es la de Crear).</summary>
        private JToken Fila(string empresaId, string documento) => _sitio.Json(_sitio.Post("Gestion/Prospecto/Listar?empresaId=" + empresaId, null,
            new Dictionary<string, string> { ["start"] = "0", ["length"] = "50", ["search.value"] = documento }))["data"].Single();

        [Fact]
        public void ProspectoSeCreaVeYEdita()
        {
            var e = EmpleadosTests.Empresa();
            Assert.Contains("Cargo E", _sitio.Pagina("Gestion/Prospecto/Crear/" + e["Empresa"]));
            var r = _sitio.Enviar("Gestion/Prospecto/Crear/" + e["Empresa"], Campos(e, "7007001"));
            // The server's message is the assertion text, so a refused form shows why it was
            // refused.
            Assert.True((bool)r["state"], (string)r["message"]);
            var fila = Fila(e["Empresa"], "7007001");
            Assert.Equal("Carlos Rojas", (string)fila["Nombre"]);
            // ModalidadPagoId 1 was sent and is listed as "Mensual". The edit below sends 2 and
            // expects "Quincenal".
            Assert.Equal("Mensual", (string)fila["ModalidadPago"]);
            Assert.Equal("2500000", (string)fila["Salario"]);
            // The row Id drives the Ver and Editar routes.
            var id = (string)fila["Id"];
            var ver = _sitio.Pagina("Gestion/Prospecto/Ver/" + id);
            Assert.Contains("212500", ver);
            Assert.Contains("3600000", ver);

            // The edit form uses flat field names, without the DatosBasicos or InformacionSalarial
            // prefixes of the create form.
            var editar = new Dictionary<string, string>
            {
                ["Id"] = id, ["PrimerNombre"] = "Carlos Andrés", ["PrimerApellido"] = "Rojas", ["ModalidadPagoId"] = "2", ["ValorSalario"] = "2800000",
                ["Estado"] = "true"
            };
            var pagina = _sitio.Pagina("Gestion/Prospecto/Editar/" + id);
            // Reads the current values of four salary fields from the edit page with Sitio.Valor
            // and sends them back, so the post carries them as they are stored.
            foreach (var campo in new[] { "ValorBeneficioNoPrestacional", "BonosAlimentacion", "Otros", "AuxilioTransporte" }) editar[campo] = Sitio.Valor(pagina, campo);
            r = _sitio.Enviar("Gestion/Prospecto/Editar/" + id, editar);
            Assert.True((bool)r["state"], (string)r["message"]);
            fila = Fila(e["Empresa"], "7007001");
            // The list joins the first name and last name with a space.
            Assert.Equal("Carlos Andrés Rojas", (string)fila["Nombre"]);
            Assert.Equal("Quincenal", (string)fila["ModalidadPago"]);
            // The edit page must show the new salary as its input value.
            Assert.Contains("value=\"2800000\"", _sitio.Pagina("Gestion/Prospecto/Editar/" + id));
        }

        [Fact]
        public void ProspectoRechazaDocumentoRepetidoYCampoVacio()
        {
            var e = EmpleadosTests.Empresa();
            var campos = Campos(e, "7007002");
            Assert.True((bool)_sitio.Enviar("Gestion/Prospecto/Crear/" + e["Empresa"], campos)["state"]);
            // Posting the same fields again reuses document 7007002 in the same company and gets
            // this exact rejection.
            Assert.Equal("Ya existe un prospecto con ese documento en la empresa.", (string)_sitio.Enviar("Gestion/Prospecto/Crear/" + e["Empresa"], campos)["message"]);
            // Nombres cortos y valores salariales en cero son válidos.
            var corto = Campos(e, "7007004");
            (corto["DatosBasicos.PrimerNombre"], corto["DatosBasicos.PrimerApellido"], corto["InformacionSalarial.Otros"]) = ("Ana", "Paz", "0");
            // A three-letter name and a zero in Otros must still be accepted.
            Assert.True((bool)_sitio.Enviar("Gestion/Prospecto/Crear/" + e["Empresa"], corto)["state"]);
            // A fresh document keeps the duplicate check from answering first, so the failure
            // below comes from the empty salary.
            campos["DatosBasicos.Documento"] = "7007003";
            campos["InformacionSalarial.ValorSalario"] = "";
            var r = _sitio.Enviar("Gestion/Prospecto/Crear/" + e["Empresa"], campos);
            Assert.False((bool)r["state"]);
            Assert.StartsWith("Verificar el formulario.", (string)r["message"]);
        }
    }
}
