/*
 * Drives the Trafico campaign pages over HTTP and checks their JSON replies. The ContextoTrafico
 * fixture supplies the company, client, product, unit and director Ids that every test here
 * reuses, because xUnit shares one fixture instance across the class. Post sends form pairs to a
 * Trafico/Campana action with a token fetched once per test instance. Filas wraps Post with paging
 * and returns the data rows. Crear builds a campaign through its form and returns its listed row,
 * which the tests then edit, deactivate or link to work orders.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static SelraVia.Tests.ClientesTests;

namespace SelraVia.Tests
{
    /// <summary>Tráfico: campañas de un cliente y las órdenes de trabajo asociadas.</summary>
    public class CampanaTests : IClassFixture<ContextoTrafico>
    {
        private const string Ruta = "Trafico/Campana/";
        private readonly Sitio _sitio = new Sitio();
        private readonly ContextoTrafico _c;

        public CampanaTests(ContextoTrafico c) => _c = c;

        /// <summary>
        /// Filled on the first Post from the Listar page and reused by later posts of the same
        /// instance. xUnit builds a new instance for each test, so each test reads its own token.
        /// </summary>
        private string _token;

        private JToken Post(string accion, params string[] pares) =>
            _sitio.Json(_sitio.Post(Ruta + accion, _token ?? (_token = Sitio.Token(_sitio.Pagina(Ruta + "Listar"))), Campos(pares)));

        /// <summary>
        /// The paging pairs come first, so Filas("X", "empresaId", "1") posts start=0, length=100,
        /// empresaId=1. Rows beyond the first 100 are not returned.
        /// </summary>
        private JArray Filas(string accion, params string[] pares) => (JArray)Post(accion, new[] { "start", "0", "length", "100" }.Concat(pares).ToArray())["data"];

        /// <summary>Crea la campaña desde su formulario y la devuelve de la lista.</summary>
        private JToken Crear(string nombre)
        {
            // Before anything is posted, the creation form must offer the fixture's company, and
            // the client list for that company must contain the fixture's client.
            Assert.Contains("value=\"" + _c.Empresa + "\"", _sitio.Pagina(Ruta + "CrearCampana"));
            Assert.Contains(((JArray)Post("ListarClientes/" + _c.Empresa)), o => (string)o["Value"] == _c.Cliente);
            Exito((JObject)Post("CrearCampana", "CrearEmpresaId", _c.Empresa, "CrearClienteId", _c.Cliente, "Nombre", nombre));
            // The lookup posts clienteId "0". Single fails if the name matches no row or more than
            // one, which the unique name prevents.
            return Filas("ListarCampana", "empresaId", _c.Empresa, "clienteId", "0").Single(f => (string)f["Nombre"] == nombre);
        }

        [Fact]
        public void CampanaSeCreaEditaYCambiaDeEstado()
        {
            _sitio.Pagina(Ruta + "Listar");
            var nombre = Sitio.Unico("Navidad");
            var id = (string)Crear(nombre)["Id"];
            // The same name in capitals is refused, so the duplicate check does not depend on
            // letter case.
            Assert.Equal("Ya existe una campaña con ese nombre para el cliente.", (string)Post("CrearCampana", "CrearEmpresaId", _c.Empresa, "CrearClienteId", _c.Cliente, "Nombre", nombre.ToUpper())["message"]);
            Assert.False((bool)Post("CrearCampana", "CrearEmpresaId", _c.Empresa, "CrearClienteId", _c.Cliente, "Nombre", "")["state"]);

            _sitio.Pagina(Ruta + "EditarCampana/" + id);
            Exito((JObject)Post("EditarCampana", "Id", id, "Descripcion", nombre + " B"));
            Exito((JObject)Post("CambiarEstado", "Id", id, "Estado", "false"));
            var fila = Filas("ListarCampana", "empresaId", _c.Empresa, "clienteId", _c.Cliente).Single(f => (string)f["Id"] == id);
            Assert.Equal(nombre + " B", (string)fila["Nombre"]);
            Assert.False((bool)fila["Estado"]);
            // After deactivation the campaign leaves SelectCampana but is still offered by
            // SelectCampanaEstado with estadoId "0".
            Assert.DoesNotContain((JArray)Post("SelectCampana", "clienteId", _c.Cliente, "empresaId", _c.Empresa), o => (string)o["Value"] == id);
            Assert.Contains((JArray)Post("SelectCampanaEstado", "clienteId", _c.Cliente, "empresaId", _c.Empresa, "estadoId", "0"), o => (string)o["Value"] == id);
        }

        [Fact]
        public void OrdenesDeTrabajoSeAsocianYSeEliminan()
        {
            var id = (string)Crear(Sitio.Unico("Verano"))["Id"];
            var html = _sitio.Pagina("Trafico/OrdenTrabajo/Crear");
            // The work order is created on its own page with that page's token, and its Id is read
            // from data.Id of the reply.
            var ot = (string)_sitio.Json(_sitio.Post("Trafico/OrdenTrabajo/Crear", Sitio.Token(html), Campos("EmpresaId", _c.Empresa, "UnidadNegocioId", _c.Unidad,
                "ClienteId", _c.Cliente, "ProductoId", _c.Producto, "DirectorId", _c.Director, "EjecutivoId", _c.Director, "Referencia", "Pieza de campaña", "Descripcion", "x")))["data"]["Id"];

            Assert.Contains("ListaOt", _sitio.Pagina(Ruta + "AsociarCampaña"));
            Assert.Contains((JArray)Post("SelectCampana", "clienteId", _c.Cliente, "empresaId", _c.Empresa), o => (string)o["Value"] == id);
            Assert.Contains(Filas("ListarOt", "clienteId", _c.Cliente, "empresaId", _c.Empresa), o => (string)o["Id"] == ot);
            // Posting without ListaOt is refused with this message.
            Assert.Equal("Debe seleccionar la campaña y al menos una orden de trabajo.", (string)Post("AsociarCampana", "AsociarCampanaId", id)["message"]);
            Exito((JObject)Post("AsociarCampana", "AsociarEmpresaId", _c.Empresa, "AsociarClienteId", _c.Cliente, "AsociarCampanaId", id, "ListaOt", ot));
            // Posting the same association again is refused with a message instead of adding a
            // second link.
            Assert.Equal("Las órdenes de trabajo ya estaban asociadas a la campaña.", (string)Post("AsociarCampana", "AsociarCampanaId", id, "ListaOt", ot)["message"]);

            var asociacion = Filas("ListarAsociacion", "empresaId", _c.Empresa, "clienteId", _c.Cliente, "campanaId", id).Single();
            Assert.Equal("Pieza de campaña", (string)asociacion["Referencia"]);
            Exito((JObject)Post("EliminarAsociacion/" + asociacion["Id"]));
            Assert.Empty(Filas("ListarAsociacion", "empresaId", _c.Empresa, "clienteId", _c.Cliente, "campanaId", id));
        }
    }
}
