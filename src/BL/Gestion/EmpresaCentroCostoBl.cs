/*
 * Handles a company's cost centers in EmpresaCentroCosto: a paged listing that shows the state as
 * "Activo"/"Inactivo" text, a lookup, insert, update and dropdown option lists. Each method builds
 * SQL and parameters for the BaseBl helpers Paginar, ConsultarUno, ConsultarLista or Guardar.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    public class EmpresaCentroCostoBl : BaseBl
    {
        /// <summary>
        /// Crear and Editar both pass this text, so a name clash within the company reports the
        /// same message in both.
        /// </summary>
        private const string Duplicado = "Ya existe un centro de costo con ese nombre en la empresa.";

        public EmpresaCentroCostoBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, "SELECT Id, Nombre, CASE WHEN Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado FROM EmpresaCentroCosto WHERE EmpresaId = @empresaId", new { empresaId });

        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>("SELECT Id, EmpresaId, Nombre, Estado FROM EmpresaCentroCosto WHERE Id = @id", new { id });

        public Transaction Crear(CrearEmpresaCentroCostoViewModel model) =>
            Guardar("INSERT INTO EmpresaCentroCosto (EmpresaId, Nombre, Estado) VALUES (@EmpresaId, @Nombre, @Estado)", model, "Centro de costo creado correctamente.", Duplicado);

        /// <summary>
        /// Estado guardado del centro de costo: Value "1" activo, "0" inactivo.
        /// </summary>
        public Transaction ConsultarCentroCosto<T>(EditarEmpresaCentroCostoViewModel model) =>
            ConsultarUno<T>("SELECT CASE WHEN Estado THEN '1' ELSE '0' END AS Value, Nombre AS Text FROM EmpresaCentroCosto WHERE Id = @Id", model);

        /// <summary>
        /// Edita el centro de costo. incluirCentroCosto (se reactiva) toca los planes de negocio, que lo leen por su estado.
        /// </summary>
        public Transaction Editar(EditarEmpresaCentroCostoViewModel model, bool incluirCentroCosto) =>
            Guardar("UPDATE EmpresaCentroCosto SET Nombre = @Nombre, Estado = @Estado WHERE Id = @Id", model, "Centro de costo editado correctamente.", Duplicado);

        /// <summary>
        /// Lists only active centers, with Value cast to text for option lists.
        /// </summary>
        public Transaction ListarOpcionesPorEmpresa<T>(long empresaId) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM EmpresaCentroCosto WHERE Estado AND EmpresaId = @empresaId ORDER BY Nombre", new { empresaId });

        /// <summary>
        /// The label joins company and center, for example "Empresa A - Ventas", and the list is
        /// sorted by that label, which groups centers by company. The inner join drops centers
        /// whose company row is missing.
        /// </summary>
        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(c.Id AS text) AS Value, e.NombreComercial || ' - ' || c.Nombre AS Text FROM EmpresaCentroCosto c " +
                "JOIN Empresa e ON e.Id = c.EmpresaId WHERE c.Estado ORDER BY 2");
    }
}
