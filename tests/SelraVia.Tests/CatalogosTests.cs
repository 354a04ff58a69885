/*
 * Checks the Parametrizacion catalogs through their pages: each record is created, found in its
 * list, edited and read back. CrearYEditar carries that round trip for any controller. It relies
 * on the search text matching exactly one row, which is why names come from Sitio.Unico and the
 * year, period and resolution keys are computed from row counts. Pais creates a fresh country for
 * catalogs that belong to one. The remaining tests check rules of single catalogs: duplicate
 * names, numeric ranges, active-only option lists and ordering.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Catálogos de Parametrización: listar, crear y editar.</summary>
    public class CatalogosTests
    {
        private readonly Sitio _sitio = new Sitio();

        /// <summary>Crea el registro, lo busca en la lista, lo edita (inactivo) y lo vuelve a leer.</summary>
        private JToken CrearYEditar(string controlador, string buscar, Dictionary<string, string> crear, Dictionary<string, string> editar)
        {
            var ruta = "Parametrizacion/" + controlador + "/";
            Exito(_sitio.Enviar(ruta + "Crear", crear));
            // buscar must match exactly one listed row, otherwise Single throws.
            var id = (string)_sitio.Listar(ruta + "Listar", buscar).Single()["Id"];
            // The Id is written into the caller's editar dictionary, so that dictionary is changed
            // by this call.
            editar["Id"] = id;
            Exito(_sitio.Enviar(ruta + "Editar/" + id, editar));
            return _sitio.Listar(ruta + "Listar", buscar).Single(f => (string)f["Id"] == id);
        }

        /// <summary>
        /// Creates a country through its page with a unique name and returns its Id as found in the
        /// country list.
        /// </summary>
        private string Pais()
        {
            var nombre = Sitio.Unico("Pais");
            Exito(_sitio.Enviar("Parametrizacion/Pais/Crear", Campos("Nombre", nombre, "Moneda", "Peso", "SimboloMonetario", "COP")));
            return (string)_sitio.Listar("Parametrizacion/Pais/Listar", nombre).Single()["Id"];
        }

        [Theory]
        [InlineData("TipoAnticipo")]
        [InlineData("TipoCredito")]
        [InlineData("TipoDocumento")]
        [InlineData("TipoDocumentoLegalCliente")]
        [InlineData("TipoDocumentoLegalEmpleado")]
        [InlineData("TipoDocumentoLegalEmpresa")]
        [InlineData("TipoDocumentoLegalProveedor")]
        [InlineData("TipoNovedadEmpleado")]
        [InlineData("TipoPago")]
        [InlineData("TipoPreguntaBrief")]
        [InlineData("TipoProductoBanco")]
        [InlineData("TipoRangoCantidad")]
        [InlineData("TipoRegimen")]
        [InlineData("TipoReserva")]
        [InlineData("ProveedorServicio")]
        public void CatalogoDeNombre(string controlador)
        {
            var nombre = Sitio.Unico(controlador);
            // The edit renames with " E" and sends Estado "false". The list is expected to show
            // the text "Inactivo", not a boolean.
            var fila = CrearYEditar(controlador, nombre, Campos("Nombre", nombre), Campos("Nombre", nombre + " E", "Estado", "false"));
            Assert.Equal(nombre + " E", (string)fila["Nombre"]);
            Assert.Equal("Inactivo", (string)fila["Estado"]);
        }

        [Theory]
        [InlineData("TipoContrato", "PaisId")]
        [InlineData("TipoDocumentoLegal", "ParPaisId")]
        [InlineData("EntidadCesantia", "PaisId")]
        [InlineData("EntidadPension", "ParPaisId")]
        [InlineData("EntidadSalud", "ParPaisId")]
        [InlineData("ARL", "PaisId")]
        [InlineData("CajaCompensacion", "PaisId")]
        public void CatalogoPorPais(string controlador, string campoPais)
        {
            var pais = Pais();
            // The country created just above must already be an option on the creation form.
            Assert.Contains("value=\"" + pais + "\"", _sitio.Pagina("Parametrizacion/" + controlador + "/Crear"));
            var nombre = Sitio.Unico(controlador);
            // The country field name differs by catalog, PaisId or ParPaisId, as the InlineData
            // rows give it.
            var fila = CrearYEditar(controlador, nombre, Campos("Nombre", nombre, campoPais, pais), Campos("Nombre", nombre, campoPais, pais, "Estado", "true"));
            Assert.StartsWith("Pais ", (string)fila["Pais"]);
            // The edit form must preselect the country saved with the record.
            Assert.Contains("selected=\"selected\" value=\"" + pais + "\"", _sitio.Pagina("Parametrizacion/" + controlador + "/Editar/" + fila["Id"]));
        }

        [Fact]
        public void CatalogoRechazaNombreRepetidoYCorto()
        {
            var nombre = Sitio.Unico("TipoCredito");
            Exito(_sitio.Enviar("Parametrizacion/TipoCredito/Crear", Campos("Nombre", nombre)));
            // The capitalised name is refused as a duplicate, and "abc" below is refused as
            // invalid form input.
            Assert.Equal("Ya existe un tipo de crédito con ese nombre.", (string)_sitio.Enviar("Parametrizacion/TipoCredito/Crear", Campos("Nombre", nombre.ToUpper()))["message"]);
            Assert.Equal("Debes diligenciar el formulario correctamente.", (string)_sitio.Enviar("Parametrizacion/TipoCredito/Crear", Campos("Nombre", "abc"))["message"]);
        }

        [Fact]
        public void CatalogoPorPaisAdmiteElMismoNombreEnOtroPaisYOfreceSoloLosActivos()
        {
            // The tuple is evaluated left to right, so two separate countries are created before
            // the name.
            var (pais1, pais2, nombre) = (Pais(), Pais(), Sitio.Unico("Caja"));
            Exito(_sitio.Enviar("Parametrizacion/CajaCompensacion/Crear", Campos("Nombre", nombre, "PaisId", pais1)));
            Assert.Equal("Ya existe una caja de compensación en el país con ese nombre.",
                (string)_sitio.Enviar("Parametrizacion/CajaCompensacion/Crear", Campos("Nombre", nombre, "PaisId", pais1))["message"]);
            // The same name is accepted in the second country, so uniqueness is checked per
            // country.
            Exito(_sitio.Enviar("Parametrizacion/CajaCompensacion/Crear", Campos("Nombre", nombre, "PaisId", pais2)));
            var opciones = (JArray)_sitio.Json(_sitio.Post("Parametrizacion/CajaCompensacion/ListarOpcionesPorPais/" + pais1, null, Campos()));
            // Only the record of pais1 is offered. Single would fail if the pais2 record appeared
            // too.
            var id = (string)opciones.Single()["Value"];
            Exito(_sitio.Enviar("Parametrizacion/CajaCompensacion/Editar/" + id, Campos("Id", id, "Nombre", nombre, "PaisId", pais1, "Estado", "false")));
            // Once inactive, the record drops out of the options for its country.
            Assert.Empty((JArray)_sitio.Json(_sitio.Post("Parametrizacion/CajaCompensacion/ListarOpcionesPorPais/" + pais1, null, Campos())));
        }

        [Fact]
        public void TipoActividadPorCategoria()
        {
            var categorias = _sitio.Pagina("Parametrizacion/TipoActividad/Crear");
            Assert.Contains(">Creativa</option>", categorias);
            // The category Id is read straight from the database by name, after the form has been
            // seen listing it.
            var categoria = Sitio.Sql("SELECT Id FROM CategoriaActividad WHERE Nombre = 'Creativa'");
            var nombre = Sitio.Unico("Actividad");
            var fila = CrearYEditar("TipoActividad", nombre, Campos("Nombre", nombre, "CategoriaId", categoria), Campos("Nombre", nombre, "CategoriaId", categoria, "Estado", "true"));
            Assert.Equal("Creativa", (string)fila["Categoria"]);
            var opciones = (JArray)_sitio.Json(_sitio.Post("Parametrizacion/TipoActividad/ListaOpcionesPorCategoria/" + categoria, null, Campos()));
            Assert.Contains(opciones, o => (string)o["Text"] == nombre);
        }

        [Fact]
        public void TipoSalarioMinimoUnoPorAno()
        {
            // The year is 3000 plus twice the row count, so 5 rows give "3010". The test adds a
            // row, so a later run counts more rows and picks a later year, as long as rows are not
            // removed.
            var ano = (3000 + int.Parse(Sitio.Sql("SELECT COUNT(*) FROM TipoSalarioMinimo")) * 2).ToString();
            var fila = CrearYEditar("TipoSalarioMinimo", ano, Campos("Ano", ano, "Valor", "1300000.50"), Campos("Ano", ano, "Valor", "1400000", "Estado", "true"));
            Assert.Equal(1400000m, (decimal)fila["Valor"]);
            // A second record for the same year is refused even with a different value.
            Assert.Equal("Ya existe un salario mínimo para ese año.", (string)_sitio.Enviar("Parametrizacion/TipoSalarioMinimo/Crear", Campos("Ano", ano, "Valor", "1"))["message"]);
        }

        [Fact]
        public void TipoDocumentoFacturacionConSigla()
        {
            var nombre = Sitio.Unico("Factura");
            var fila = CrearYEditar("TipoDocumentoFacturacion", nombre, Campos("Nombre", nombre, "Sigla", "FVE"), Campos("Nombre", nombre, "Sigla", "FEL", "Estado", "true"));
            Assert.Equal("FEL", (string)fila["Sigla"]);
        }

        [Fact]
        public void SalarioIntegralPorPeriodo()
        {
            // Built the same way as the year above, so 5 rows give "01/01/3010". Substring(6)
            // below takes "3010", which must equal the listed Anio.
            var periodo = "01/01/" + (3000 + int.Parse(Sitio.Sql("SELECT COUNT(*) FROM SalarioIntegral")) * 2);
            var fila = CrearYEditar("SalarioIntegral", periodo, Campos("Periodo", periodo, "Valor", "17000000", "Estado", "true"),
                Campos("Periodo", periodo, "Valor", "18000000", "Estado", "false"));
            Assert.Equal(periodo.Substring(6), (string)fila["Anio"]);
            Assert.Equal(18000000d, (double)fila["Valor"]);
            // A period with month 13 is refused.
            Assert.Equal("Debe diligenciar el formulario correctamente.",
                (string)_sitio.Enviar("Parametrizacion/SalarioIntegral/Crear", Campos("Periodo", "2024-13-01", "Valor", "1", "Estado", "true"))["message"]);
        }

        [Fact]
        public void MonetizacionSalarial()
        {
            // With 3 rows the resolution is "900003". It is used both as a form field and as the
            // list search text.
            var resolucion = (900000 + int.Parse(Sitio.Sql("SELECT COUNT(*) FROM MonetizacionSalarial"))).ToString();
            var fila = CrearYEditar("MonetizacionSalarial", resolucion, Campos("FechaInicial", "01/01/2026", "FechaFinal", "31/12/2026", "Valor", "500", "Resolucion", resolucion, "Estado", "true"),
                Campos("FechaInicial", "01/02/2026", "FechaFinal", "31/12/2026", "Valor", "600", "Resolucion", resolucion, "Estado", "true"));
            // The list shows the edited start date in the same dd/MM/yyyy form that was posted.
            Assert.Equal("01/02/2026", (string)fila["FechaInicial"]);
            Assert.Equal(600d, (double)fila["Valor"]);
        }

        [Fact]
        public void ImpuestoConPorcentajeYOrdenPorPais()
        {
            var pais = Pais();
            // Sitio.Sql returns the two Ids joined by commas in ascending order. tipos[0] is the
            // lower Id, and the SiglaTipoImpuesto assertion below expects it to be the IVA type.
            var tipos = Sitio.Sql("SELECT string_agg(CAST(Id AS text), ',' ORDER BY Id) FROM TipoImpuesto WHERE Sigla IN ('IVA', 'RTE')").Split(',');
            var rete = Sitio.Unico("ReteFuente");
            // The withholding tax is created first, at 2.5 percent, in the same fresh country.
            Exito(_sitio.Enviar("Parametrizacion/Impuesto/Crear", Campos("Nombre", rete, "PaisId", pais, "TipoImpuestoId", tipos[1], "Porcentaje", "2.5")));
            var iva = Sitio.Unico("IVA");
            var fila = CrearYEditar("Impuesto", iva, Campos("Nombre", iva, "PaisId", pais, "TipoImpuestoId", tipos[0], "Porcentaje", "16"),
                Campos("Nombre", iva, "PaisId", pais, "TipoImpuestoId", tipos[0], "Porcentaje", "19", "Estado", "true"));
            Assert.Equal("IVA", (string)fila["SiglaTipoImpuesto"]);
            Assert.Equal(19d, (double)_sitio.Json(_sitio.Post("Parametrizacion/Impuesto/ConsultarPorcentajePorId/" + fila["Id"], null, Campos())));
            // The ordered options must list exactly IVA then the withholding tax, even though the
            // latter was created first, and each option carries its Porcentaje.
            var ordenables = _sitio.Json(_sitio.Post("Parametrizacion/Impuesto/ListarOpcionesOrdenablesPorPais/" + pais, null, Campos()));
            Assert.Equal(new[] { iva, rete }, ((JArray)ordenables["data"]).Select(o => (string)o["Text"]));
            Assert.Equal(2.5d, (double)ordenables["data"][1]["Porcentaje"]);
            // A percentage of 101 is refused.
            Assert.Equal("Debes diligenciar el formulario correctamente.",
                (string)_sitio.Enviar("Parametrizacion/Impuesto/Crear", Campos("Nombre", iva + "x", "PaisId", pais, "TipoImpuestoId", tipos[0], "Porcentaje", "101"))["message"]);
        }

        [Fact]
        public void HorarioLaboralYConfigSoftwareEditanSuRegistro()
        {
            Assert.Contains("name=\"ListaDias\"", _sitio.Pagina("Parametrizacion/HorarioLaboral/Editar"));
            // ListaDias is sent as two separate pairs, 1 and 6, through Campos.Par. Par is written
            // with its full name to tell the Campos type apart from the Campos method imported
            // from ClientesTests.
            Exito(_sitio.Enviar("Parametrizacion/HorarioLaboral/Editar", Campos("TotalDias", "6", "TotalHoras", "9", "BloqueoHorasHombre", "false"),
                SelraVia.Tests.Campos.Par("ListaDias", 1), SelraVia.Tests.Campos.Par("ListaDias", 6)));
            var pagina = _sitio.Pagina("Parametrizacion/HorarioLaboral/Editar");
            // Day 6 must come back checked, and day 2, which was not sent, unchecked.
            Assert.Contains("value=\"6\" checked", pagina);
            Assert.DoesNotContain("value=\"2\" checked", pagina);
            // TotalDias 8 is refused.
            Assert.Equal("Debes diligenciar el formulario correctamente.",
                (string)_sitio.Enviar("Parametrizacion/HorarioLaboral/Editar", Campos("TotalDias", "8", "TotalHoras", "9"))["message"]);

            Exito(_sitio.Enviar("Parametrizacion/ConfigSoftware/Editar", Campos("Empresas", "7", "Usuarios", "70")));
            Assert.Contains("value=\"70\"", _sitio.Pagina("Parametrizacion/ConfigSoftware/Editar"));
            // Empresas 0 is refused.
            Assert.Equal("Debes diligenciar el formulario correctamente.",
                (string)_sitio.Enviar("Parametrizacion/ConfigSoftware/Editar", Campos("Empresas", "0", "Usuarios", "70"))["message"]);
        }
    }
}
