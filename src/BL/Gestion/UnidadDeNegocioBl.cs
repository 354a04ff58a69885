/*
 * Manages the business units of a company. The lists and the option list filter by company, single
 * reads and saves go through the BaseBl helpers, and ListarActivosPorEmpresas pages the active
 * units of a set of companies for pickers.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Collections.Generic;

namespace BL.Gestion
{
    public class UnidadDeNegocioBl : BaseBl
    {
        private const string Duplicado = "Ya existe una unidad de negocio con ese nombre en la empresa.";

        public UnidadDeNegocioBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, "SELECT Id, Nombre, EmpresaId, CASE WHEN Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado FROM UnidadNegocio WHERE EmpresaId = @empresaId", new { empresaId });

        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>("SELECT Id, Nombre, EmpresaId, Estado FROM UnidadNegocio WHERE Id = @id", new { id });

        public Transaction Crear(CrearUnidadDeNegocioViewModel model) =>
            Guardar("INSERT INTO UnidadNegocio (EmpresaId, Nombre, Estado) VALUES (@EmpresaId, @Nombre, @Estado)", model,
                "Unidad de negocio creada correctamente.", Duplicado);

        /// <summary>
        /// Estado guardado de la unidad: Value "1" activa, "0" inactiva.
        /// </summary>
        public Transaction ConsultarEstadoUnidadNegocio<T>(EditarUnidadDeNegocioViewModel model) =>
            ConsultarUno<T>("SELECT CASE WHEN Estado THEN '1' ELSE '0' END AS Value, Nombre AS Text FROM UnidadNegocio WHERE Id = @Id", model);

        /// <summary>
        /// Edita la unidad. estadoGrupo (la unidad se reactiva) toca los grupos del presupuesto general, que aún no están en la base.
        /// </summary>
        public Transaction Editar(EditarUnidadDeNegocioViewModel model, bool estadoGrupo) =>
            Guardar("UPDATE UnidadNegocio SET Nombre = @Nombre, Estado = @Estado WHERE Id = @Id", model,
                "Unidad de negocio editada correctamente.", Duplicado);

        /// <summary>
        /// Returns only the active units of the company, sorted by name, with the id cast to text
        /// for the option Value.
        /// </summary>
        public Transaction ListarOpcionesPorEmpresa<T>(long empresaId) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM UnidadNegocio WHERE Estado AND EmpresaId = @empresaId ORDER BY Nombre", new { empresaId });

        /// <summary>
        /// A null list is replaced by an empty one and passed as an array to PostgreSQL's ANY, so a
        /// null list gives an empty page. Both the unit and its company must be active to appear.
        /// </summary>
        public Transaction ListarActivosPorEmpresas<T>(RequestDT request, List<long> listaEmpresas) =>
            Paginar<T>(request, "SELECT u.Id, u.Nombre, e.NombreComercial AS Empresa FROM UnidadNegocio u JOIN Empresa e ON e.Id = u.EmpresaId " +
                "WHERE u.Estado AND e.Estado AND u.EmpresaId = ANY(@listaEmpresas)", new { listaEmpresas = (listaEmpresas ?? new List<long>()).ToArray() });
    }
}
