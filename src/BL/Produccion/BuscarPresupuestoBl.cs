/*
 * Lists budgets page by page, filtered by equality on one of four columns chosen by a number. Each
 * budget is joined to its current version for the consecutive numbers and total value, and to its
 * state, type, company, client, work order and product for display.
 */
using PPE.Utils;

namespace BL.Produccion
{
    /// <summary>
    /// Búsqueda de presupuestos por orden de trabajo, número, estado o tipo.
    /// </summary>
    public class BuscarPresupuestoBl : BaseBl
    {
        private static readonly string[] Filtros = { "p.OrdenTrabajoId", "p.Id", "p.EstadoPresupuestoId", "p.TipoPresupuestoId" };

        public BuscarPresupuestoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>opcion: 1 orden de trabajo, 2 número de presupuesto, 3 estado, 4 tipo; filtro: el Id buscado.</summary>
        public Transaction ListarOpcionesPorFiltro<T>(long opcion, long filtro, RequestDT request)
        {
            // Keeps opcion within 1..4 so it can index Filtros. For example, opcion 0 or 5 returns
            // a Transaction carrying only the message.
            if (opcion < 1 || opcion > Filtros.Length)
                return new Transaction { Message = "Filtro de búsqueda no válido." };
            // The consecutive numbers join the budget Id and a version number with a dash, so
            // budget 15 with version 2 gives '15-2'. ValorPresupuesto sums CostoExterno over the
            // current version's items, uses 0 when there are none, and casts the result to int.
            return Paginar<T>(request, @"SELECT p.Id, p.Id || '-' || v.VersionInterna AS ConsecutivoInterno, p.Id || '-' || v.VersionExterna AS ConsecutivoExterno,
                    tp.Nombre AS TipoPresupuesto, v.Referencia, e.NombreComercial AS Empresa, c.NombreComercial AS Cliente, pr.Nombre AS Producto,
                    ot.Codigo AS OrdenTrabajo, ep.Nombre AS EstadoPresupuesto,
                    CAST(COALESCE((SELECT SUM(CostoExterno) FROM PresupuestoItemValor i WHERE i.PresupuestoVersionId = v.Id), 0) AS int) AS ValorPresupuesto,
                    to_char(p.FechaHoraCreacion, 'DD/MM/YYYY HH24:MI') AS FechaHoraCreacion
                FROM Presupuesto p JOIN " + PresupuestoBl.Vigente + @" v ON v.PresupuestoId = p.Id
                JOIN EstadoPresupuesto ep ON ep.Id = p.EstadoPresupuestoId
                LEFT JOIN TipoPresupuesto tp ON tp.Id = p.TipoPresupuestoId LEFT JOIN Empresa e ON e.Id = p.EmpresaId
                LEFT JOIN Cliente c ON c.Id = p.ClienteId LEFT JOIN OrdenTrabajo ot ON ot.Id = p.OrdenTrabajoId
                LEFT JOIN ClienteProducto pr ON pr.Id = ot.ProductoId WHERE " + Filtros[opcion - 1] + " = @filtro", new { filtro });
        }
    }
}
