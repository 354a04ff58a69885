/*
 * Keeps a company's monthly business plan per client, cost center and year in
 * EmpresaClientePlanNegocio, with one column per month. The Meses array drives all of it: it names
 * the month columns in the SQL and the string properties of the view model. Parametros reads those
 * properties by reflection and parses them into decimals. If any month fails to parse, Crear and
 * Editar return MesesNoNumericos without calling the database.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Globalization;
using System.Linq;

namespace BL.Gestion
{
    /// <summary>
    /// Plan de negocio mensual de los clientes de una empresa, por centro de costo y año.
    /// </summary>
    public class EmpresaClientePlanNegocioBl : BaseBl
    {
        /// <summary>
        /// Order and spelling must match both the table columns and the view model's property
        /// names. GetProperty returns null for an unknown name, and the GetValue call after it then
        /// throws.
        /// </summary>
        private static readonly string[] Meses = { "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio", "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre" };

        public EmpresaClientePlanNegocioBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ConsultarClientePorEmpresa<T>(long empresaId) => new ClienteBl().ListarOpcionesClientesPorEmpresa<T>(empresaId);

        public Transaction ConsultarCentroCostoPorEmpresa<T>(long empresaId) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM EmpresaCentroCosto WHERE Estado AND EmpresaId = @empresaId ORDER BY Nombre", new { empresaId });

        /// <summary>Planes de la empresa; año, centro de costo y cliente filtran cuando vienen (distintos de 0).</summary>
        public Transaction Listar<T>(long id, int anio, long centroCostoId, long clienteId) =>
            ConsultarLista<T>(@"SELECT EmpresaId, ClienteId, CentroCostoId, Anio, " + string.Join(", ", Meses.Select(m => "to_char(" + m + ", 'FM9999999999999990.00') AS " + m)) + @"
                FROM EmpresaClientePlanNegocio WHERE EmpresaId = @id AND (@anio = 0 OR Anio = @anio) AND (@centroCostoId = 0 OR CentroCostoId = @centroCostoId)
                AND (@clienteId = 0 OR ClienteId = @clienteId) ORDER BY Anio, ClienteId, CentroCostoId", new { id, anio, centroCostoId, clienteId });

        /// <summary>Parámetros del plan con los valores de los meses como números; null si alguno no lo es.</summary>
        private static DynamicParameters Parametros(long empresaId, CrearEmpresaClientePlanNegocioViewModel model)
        {
            // These names become @EmpresaId, @ClienteId, @CentroCostoId and @Anio in the SQL, and
            // Anio is cast to int for its column.
            var p = new DynamicParameters(new { EmpresaId = empresaId, model.ClienteId, model.CentroCostoId, Anio = (int)model.Anio });
            foreach (var mes in Meses)
            {
                var texto = (string)typeof(CrearEmpresaClientePlanNegocioViewModel).GetProperty(mes).GetValue(model);
                // Parsing uses invariant culture with NumberStyles.Number. "1,500.25" parses to
                // 1500.25, while null, empty or "abc" fail and make the whole method return null.
                if (!decimal.TryParse(texto, NumberStyles.Number, CultureInfo.InvariantCulture, out var valor))
                    return null;
                p.Add(mes, valor);
            }
            return p;
        }

        private const string MesesNoNumericos = "El valor de cada mes debe ser un número.";

        public Transaction Crear(CrearEmpresaClientePlanNegocioViewModel model)
        {
            // Crear takes the company from the model itself.
            var p = Parametros(model.EmpresaId, model);
            return p == null ? new Transaction { Message = MesesNoNumericos }
                : Guardar("INSERT INTO EmpresaClientePlanNegocio (EmpresaId, ClienteId, CentroCostoId, Anio, " + string.Join(", ", Meses) + ") VALUES (@EmpresaId, @ClienteId, @CentroCostoId, @Anio, "
                    + string.Join(", ", Meses.Select(m => "@" + m)) + ")", p, "Plan de negocio creado correctamente.",
                    "Ya existe un plan de negocio para ese cliente, centro de costo y año.");
        }

        /// <summary>Edita los meses del plan de la empresa (id) para el cliente, centro de costo y año del modelo.</summary>
        public Transaction Editar(long id, CrearEmpresaClientePlanNegocioViewModel model)
        {
            // Here the company comes from the id argument. With the model's client, cost center
            // and year, it forms the WHERE, so those four select the row and only the twelve
            // months change.
            var p = Parametros(id, model);
            return p == null ? new Transaction { Message = MesesNoNumericos }
                : Guardar("UPDATE EmpresaClientePlanNegocio SET " + string.Join(", ", Meses.Select(m => m + " = @" + m)) +
                    " WHERE EmpresaId = @EmpresaId AND ClienteId = @ClienteId AND CentroCostoId = @CentroCostoId AND Anio = @Anio", p, "Plan de negocio editado correctamente.");
        }
    }
}
