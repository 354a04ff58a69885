/*
 * Builds a personal dashboard of the work orders, tasks and budgets in which the given user has a
 * role. Every query starts from the Ordenes text, which matches the user in any of four order
 * roles and an optional client. The Tareas and Presupuestos variants splice extra joins in front
 * of its WHERE, and they apply the date range to the task or budget creation time instead of the
 * order's. Chart methods pass a label expression through Pie, while table methods wrap the same
 * FROM text in their own SELECT for Paginar.
 */
using PPE.Utils;

namespace BL.Trafico
{
    /// <summary>
    /// Consolidado del usuario: sus órdenes de trabajo (las que dirige, ejecuta, produce o creó) en el rango de fechas,
    /// por estado, cliente y producto; las tareas de esas órdenes y sus presupuestos (cantidad y valor externo de la versión vigente).
    /// </summary>
    public class ConsolidadoBl : BaseBl
    {
        /// <summary>
        /// The cast gives the client parameter a type when it is null. A null clienteId, which is
        /// the default in Parametros, disables the client filter.
        /// </summary>
        private static readonly string Ordenes = @" FROM OrdenTrabajo ot JOIN Cliente c ON c.Id = ot.ClienteId JOIN ClienteProducto cp ON cp.Id = ot.ProductoId
            WHERE @usuarioId IN (ot.DirectorId, ot.EjecutivoId, ot.ProductorEjecutivoId, ot.UsuarioCreacionId)
                AND (CAST(@clienteId AS bigint) IS NULL OR ot.ClienteId = @clienteId)";

        private static readonly string OrdenesEnRango = Ordenes + " AND " + ReporteTraficoBl.EnRango("ot.FechaHoraCreacion");

        /// <summary>
        /// string.Replace rewrites every WHERE in Ordenes, which has one, into extra joins followed
        /// by WHERE. The range then tests the task's creation time, so older orders with new tasks
        /// are counted.
        /// </summary>
        private static readonly string Tareas = Ordenes.Replace("WHERE", "JOIN Tarea t ON t.OrdenTrabajoId = ot.Id JOIN TipoTareaTrafico tt ON tt.Id = t.TipoId WHERE")
            + " AND " + ReporteTraficoBl.EnRango("t.FechaHoraCreacion");

        /// <summary>
        /// Each budget's value is the sum of CostoExterno over the items of its version taken from
        /// PresupuestoBl.Vigente. The LEFT JOIN keeps budgets without such values, and their Valor
        /// stays null.
        /// </summary>
        private static readonly string Presupuestos = Ordenes.Replace("WHERE", @"JOIN Presupuesto p ON p.OrdenTrabajoId = ot.Id JOIN EstadoPresupuesto ep ON ep.Id = p.EstadoPresupuestoId
                LEFT JOIN (SELECT v.PresupuestoId, SUM(i.CostoExterno) AS Valor FROM " + BL.Produccion.PresupuestoBl.Vigente + @" v
                    JOIN PresupuestoItemValor i ON i.PresupuestoVersionId = v.Id GROUP BY v.PresupuestoId) pv ON pv.PresupuestoId = p.Id WHERE")
            + " AND " + ReporteTraficoBl.EnRango("p.FechaHoraCreacion");

        /// <summary>
        /// Any EstadoId other than 1 or 2 is labelled Trasladada.
        /// </summary>
        private const string Estado = "CASE ot.EstadoId WHEN 1 THEN 'Abierta' WHEN 2 THEN 'Cerrada' ELSE 'Trasladada' END";

        public ConsolidadoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// clienteId defaults to null, so methods that do not pass it cover all of the user's
        /// clients.
        /// </summary>
        private static object Parametros(string fechaInicial, string fechaFinal, long usuarioId, long? clienteId = null) =>
            new { FechaInicial = fechaInicial, FechaFinal = fechaFinal, usuarioId, clienteId };

        /// <summary>
        /// GROUP BY 2 groups by the label. The ordering puts the largest slice first and breaks
        /// ties by label: for example, three open orders and one closed order give (3, Abierta) and
        /// then (1, Cerrada).
        /// </summary>
        private static Transaction Pie<T>(string nombre, string desde, object parametros) =>
            ConsultarLista<T>("SELECT CAST(COUNT(*) AS int) AS y, " + nombre + " AS indexLabel" + desde + " GROUP BY 2 ORDER BY 1 DESC, 2", parametros);

        /// <summary>Nombre y cargo del usuario.</summary>
        public Transaction DatosUsuario<T>(long usuarioId) =>
            ConsultarUno<T>(@"SELECT concat_ws(' ', p.PrimerNombre, p.PrimerApellido) AS Nombre,
                (SELECT ca.Nombre FROM Empleado em JOIN Cargo ca ON ca.Id = em.CargoId WHERE em.PersonaId = p.Id ORDER BY em.Id DESC LIMIT 1) AS Cargo
                FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId WHERE u.Id = @usuarioId", new { usuarioId });

        public Transaction ReporteOtCreada<T>(string fechaInicial, string fechaFinal, long usuarioId) =>
            Pie<T>(Estado, OrdenesEnRango, Parametros(fechaInicial, fechaFinal, usuarioId));

        /// <summary>
        /// One row per state label, with its order count.
        /// </summary>
        public Transaction TablaOtsCreadas<T>(string fechaInicial, string fechaFinal, long usuarioId, RequestDT request) =>
            Paginar<T>(request, "SELECT " + Estado + " AS Estado, CAST(COUNT(*) AS int) AS Cant" + OrdenesEnRango + " GROUP BY 1", Parametros(fechaInicial, fechaFinal, usuarioId));

        /// <summary>Órdenes por cliente: tipoOt 1 las abiertas, 0 las cerradas.</summary>
        public Transaction ReporteClientePie<T>(string fechaInicial, string fechaFinal, long usuarioId, long tipoOt) =>
            Pie<T>("c.NombreComercial", OrdenesEnRango + (tipoOt == 1 ? " AND ot.EstadoId = 1" : " AND ot.EstadoId = 2"), Parametros(fechaInicial, fechaFinal, usuarioId));

        /// <summary>
        /// FILTER counts open and closed orders per client in one pass; transferred orders count in
        /// neither column.
        /// </summary>
        public Transaction TablaClientes<T>(string fechaInicial, string fechaFinal, long usuarioId, RequestDT request) =>
            Paginar<T>(request, @"SELECT ot.ClienteId, c.NombreComercial AS Cliente, COUNT(*) FILTER (WHERE ot.EstadoId = 1) AS Activas,
                COUNT(*) FILTER (WHERE ot.EstadoId = 2) AS Cerradas" + OrdenesEnRango + " GROUP BY 1, 2", Parametros(fechaInicial, fechaFinal, usuarioId));

        /// <summary>
        /// Passing clienteId narrows the chart to that client's products.
        /// </summary>
        public Transaction ProductosCliente<T>(string fechaInicial, string fechaFinal, long usuarioId, long clienteId) =>
            Pie<T>("cp.Nombre", OrdenesEnRango, Parametros(fechaInicial, fechaFinal, usuarioId, clienteId));

        /// <summary>Por producto: órdenes y sus tareas.</summary>
        private static string PorProducto(string desde) =>
            @"SELECT cp.Nombre AS Producto, MIN(ot.ClienteId) AS ClienteId, COUNT(*) AS Cantidad,
                SUM((SELECT COUNT(*) FROM Tarea t WHERE t.OrdenTrabajoId = ot.Id)) AS Tarea" + desde + " GROUP BY 1";

        /// <summary>
        /// PorProducto counts orders per product in Cantidad. Through the correlated subquery, it
        /// also counts in Tarea all tasks of those orders, whatever their creation date.
        /// MIN(ClienteId) is the client when one is filtered; otherwise it is the lowest client id
        /// in the group.
        /// </summary>
        public Transaction TablaProductos<T>(string fechaInicial, string fechaFinal, long usuarioId, long clienteId, RequestDT request) =>
            Paginar<T>(request, PorProducto(OrdenesEnRango), Parametros(fechaInicial, fechaFinal, usuarioId, clienteId));

        /// <summary>
        /// Tasks of the client's orders per task type, with the range applied to the task creation
        /// time.
        /// </summary>
        public Transaction TareasCliente<T>(string fechaInicial, string fechaFinal, long usuarioId, long clienteId) =>
            Pie<T>("tt.Nombre", Tareas, Parametros(fechaInicial, fechaFinal, usuarioId, clienteId));

        /// <summary>Tareas del cliente por tipo de tarea.</summary>
        public Transaction TablaTareas<T>(string fechaInicial, string fechaFinal, long usuarioId, long clienteId, RequestDT request) =>
            Paginar<T>(request, "SELECT tt.Nombre AS Producto, MIN(ot.ClienteId) AS ClienteId, COUNT(*) AS Cantidad, COUNT(*) AS Tarea" + Tareas + " GROUP BY 1",
                Parametros(fechaInicial, fechaFinal, usuarioId, clienteId));

        /// <summary>Órdenes del cliente con cada una de sus tareas.</summary>
        public Transaction TablaOts<T>(string fechaInicial, string fechaFinal, long usuarioId, long clienteId, RequestDT request) =>
            Paginar<T>(request, "SELECT ot.Codigo, ot.Referencia, t.Numero, COALESCE(t.Id, 0) AS TareaId" +
                OrdenesEnRango.Replace("WHERE", "LEFT JOIN Tarea t ON t.OrdenTrabajoId = ot.Id WHERE"), Parametros(fechaInicial, fechaFinal, usuarioId, clienteId));

        /// <summary>
        /// Same chart as ProductosCliente, but without a client filter.
        /// </summary>
        public Transaction SumatoriaProductosPie<T>(string fechaInicial, string fechaFinal, long usuarioId) =>
            Pie<T>("cp.Nombre", OrdenesEnRango, Parametros(fechaInicial, fechaFinal, usuarioId));

        public Transaction TablaProductosSumatoria<T>(string fechaInicial, string fechaFinal, long usuarioId, RequestDT request) =>
            Paginar<T>(request, PorProducto(OrdenesEnRango), Parametros(fechaInicial, fechaFinal, usuarioId));

        /// <summary>Tareas por cliente.</summary>
        public Transaction SumatoriaTareasPie<T>(string fechaInicial, string fechaFinal, long usuarioId) =>
            Pie<T>("c.NombreComercial", Tareas, Parametros(fechaInicial, fechaFinal, usuarioId));

        /// <summary>
        /// Rows here are tasks, so Cantidad and Tarea both hold the task count per client.
        /// </summary>
        public Transaction TablaClienteSumatoria<T>(string fechaInicial, string fechaFinal, long usuarioId, RequestDT request) =>
            Paginar<T>(request, "SELECT c.NombreComercial AS Producto, ot.ClienteId, COUNT(*) AS Cantidad, COUNT(*) AS Tarea" + Tareas + " GROUP BY 1, 2",
                Parametros(fechaInicial, fechaFinal, usuarioId));

        /// <summary>Presupuestos de las órdenes del cliente por estado.</summary>
        public Transaction PresupuestoPie<T>(string fechaInicial, string fechaFinal, long clienteId, long usuarioId) =>
            Pie<T>("ep.Nombre", Presupuestos, Parametros(fechaInicial, fechaFinal, usuarioId, clienteId));

        /// <summary>
        /// Budgets with no current values add 0, and the sum is rounded to a whole number: for
        /// example, 10.4 and 5.3 give 16.
        /// </summary>
        private const string PorEstadoPresupuesto = "SELECT ep.Nombre AS Estado, COUNT(*) AS Cantidad, CAST(ROUND(COALESCE(SUM(pv.Valor), 0)) AS bigint) AS Valor";

        /// <summary>
        /// Per budget state within one client: the count and the rounded value.
        /// </summary>
        public Transaction TablaPresupuesto<T>(string fechaInicial, string fechaFinal, long usuarioId, long clienteId, RequestDT request) =>
            Paginar<T>(request, PorEstadoPresupuesto + Presupuestos + " GROUP BY 1", Parametros(fechaInicial, fechaFinal, usuarioId, clienteId));

        /// <summary>
        /// The same states across all of the user's clients.
        /// </summary>
        public Transaction SumatoriaPresupuesto<T>(string fechaInicial, string fechaFinal, long usuarioId) =>
            Pie<T>("ep.Nombre", Presupuestos, Parametros(fechaInicial, fechaFinal, usuarioId));

        public Transaction TablaPresupuestoTotal<T>(string fechaInicial, string fechaFinal, long usuarioId, RequestDT request) =>
            Paginar<T>(request, PorEstadoPresupuesto + Presupuestos + " GROUP BY 1", Parametros(fechaInicial, fechaFinal, usuarioId));
    }
}
