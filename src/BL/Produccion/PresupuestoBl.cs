/*
 * Creates, edits, locks and cancels budgets and computes their totals, working on each budget's
 * latest version as chosen by Vigente (DISTINCT ON PresupuestoId, highest version Id first).
 * Crear, Editar and cancelarPPTO each append a Historico snapshot in the same transaction, after
 * their changes, so the history row carries the new values. The summaries reuse Totales: it is
 * formatted with an empty filter, and @versionId is replaced by vv.Id so that it runs once per
 * version inside a LATERAL join. Totales sums the PresupuestoItemValor rows. It derives the
 * commission as the comisionable external subtotal times the newest active negotiated percentage
 * over 100, e.g. 1,000,000 × 5 / 100 = 50,000, or 0 when no negotiation matches.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;
using System.Data;
using System.Linq;

namespace BL.Produccion
{
    /// <summary>
    /// Presupuestos: encabezado (en su versión vigente), estado, bloqueo, factoring y sus valores.
    /// </summary>
    public class PresupuestoBl : BaseBl
    {
        /// <summary>La versión vigente (la última) de cada presupuesto.</summary>
        internal const string Vigente = "(SELECT DISTINCT ON (PresupuestoId) * FROM PresupuestoVersion ORDER BY PresupuestoId, Id DESC)";

        private const string Encabezado = @"SELECT p.Id AS PresupuestoId, p.Id, v.Id AS PresupuestoVersionId, v.VersionInterna, v.VersionExterna,
                e.NombreComercial AS Empresa, p.EmpresaId, tp.Nombre AS Tipo, p.TipoPresupuestoId, cp.Nombre AS Clasificacion, p.ClasificacionPresupuestoId,
                cc.Nombre AS CentroCosto, p.CentroCostoId, c.NombreComercial AS Cliente, p.ClienteId, ot.Codigo AS OrdenTrabajo, p.OrdenTrabajoId,
                tc.Nombre AS TipoComision, p.TipoComisionId, pr.Nombre AS Producto, v.Referencia,
                to_char(v.VigenciaInicial, 'DD/MM/YYYY') AS VigenciaInicial, to_char(v.VigenciaFinal, 'DD/MM/YYYY') AS VigenciaFinal,
                to_char(v.VigenciaInicial, 'DD/MM/YYYY') AS VigenciaInicialEditar, to_char(v.VigenciaFinal, 'DD/MM/YYYY') AS VigenciaFinalEditar,
                v.NotaLegal, v.NotaAdicional, v.NumeroAprobacion, v.LugarEjecucion, v.DirigidoA, v.DirigidoA AS Dirigido,
                v.IdentificadorCliente, v.CentroCostoCliente, v.Observaciones, ep.Nombre AS Estado, p.EstadoPresupuestoId AS EstadoId, p.Bloqueo,
                to_char(COALESCE((SELECT MAX(FechaHora) FROM PresupuestoHistorico h WHERE h.PresupuestoId = p.Id), v.FechaHoraCreacion), 'DD/MM/YYYY HH24:MI') AS FechaHoraUltimaModificacion
            FROM Presupuesto p
            JOIN " + Vigente + @" v ON v.PresupuestoId = p.Id
            JOIN EstadoPresupuesto ep ON ep.Id = p.EstadoPresupuestoId
            LEFT JOIN TipoComision tc ON tc.Id = p.TipoComisionId
            LEFT JOIN Empresa e ON e.Id = p.EmpresaId
            LEFT JOIN TipoPresupuesto tp ON tp.Id = p.TipoPresupuestoId
            LEFT JOIN ClasificacionPresupuesto cp ON cp.Id = p.ClasificacionPresupuestoId
            LEFT JOIN EmpresaCentroCosto cc ON cc.Id = p.CentroCostoId
            LEFT JOIN Cliente c ON c.Id = p.ClienteId
            LEFT JOIN OrdenTrabajo ot ON ot.Id = p.OrdenTrabajoId LEFT JOIN ClienteProducto pr ON pr.Id = ot.ProductoId";

        /// <summary>Copia el encabezado vigente y el estado al histórico.</summary>
        internal const string Historico = @"INSERT INTO PresupuestoHistorico (PresupuestoId, VersionInterna, VersionExterna, Referencia, VigenciaInicial, VigenciaFinal,
                NotaAdicional, NumeroAprobacion, LugarEjecucion, DirigidoA, Observaciones, EstadoPresupuestoId, UsuarioId)
            SELECT p.Id, v.VersionInterna, v.VersionExterna, v.Referencia, v.VigenciaInicial, v.VigenciaFinal, v.NotaAdicional, v.NumeroAprobacion,
                v.LugarEjecucion, v.DirigidoA, v.Observaciones, p.EstadoPresupuestoId, @UsuarioId
            FROM Presupuesto p JOIN " + Vigente + " v ON v.PresupuestoId = p.Id WHERE p.Id = @PresupuestoId";

        /// <summary>Totales de los ítems de una versión (valores de la vista PresupuestoItemValor) y la comisión negociada.</summary>
        internal const string Totales = @"SELECT COALESCE(SUM(i.SubTotalInterno), 0) AS SubTotalInterno, COALESCE(SUM(i.CostoInterno), 0) AS TotalCostoInterno,
                COALESCE(SUM(i.SubTotalAsociados), 0) AS SubTotalAsociados, COALESCE(SUM(i.TotalCostoAsociados), 0) AS TotalCostoAsociados,
                COALESCE(SUM(i.SubTotalExterno), 0) AS SubTotalExterno, COALESCE(SUM(i.CostoExterno), 0) AS TotalCostoExterno,
                COALESCE(SUM(i.SubTotalExterno) FILTER (WHERE i.Comisionable), 0) AS Comisionable,
                COALESCE(SUM(i.SubTotalExterno) FILTER (WHERE NOT i.Comisionable), 0) AS NoComisionable,
                COALESCE(SUM(i.Volumen), 0) AS Volumen,
                COALESCE(SUM(i.SubTotalExterno) FILTER (WHERE i.Comisionable), 0) * COALESCE((SELECT n.ValorComision FROM EmpresaClienteNegociacion n
                    WHERE n.EmpresaId = p.EmpresaId AND n.ClienteId = p.ClienteId AND n.TipoComisionId = p.TipoComisionId AND n.Estado ORDER BY n.Id DESC LIMIT 1), 0) / 100 AS ValorComision,
                p.Factoring
            FROM PresupuestoVersion v JOIN Presupuesto p ON p.Id = v.PresupuestoId
            LEFT JOIN PresupuestoItemValor i ON i.PresupuestoVersionId = v.Id {0}
            WHERE v.Id = @versionId GROUP BY p.Id";

        /// <summary>
        /// Crear, Editar and cancelarPPTO read _sesion.Id for their user columns.
        /// </summary>
        public PresupuestoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Result holds the new budget Id together with the company's active taxes, in an anonymous
        /// object.
        /// </summary>
        public Transaction Crear<T>(CrearPresupuestoViewModel model)
        {
            return Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // A TipoComisionId of 0 is stored as NULL. The initial state is 17 when
                    // TipoPresupuestoId is 1 and 1 for any other type, and RETURNING Id feeds the
                    // version insert.
                    var id = c.ExecuteScalar<long>(@"INSERT INTO Presupuesto (EmpresaId, TipoPresupuestoId, ClasificacionPresupuestoId, CentroCostoId, ClienteId,
                            OrdenTrabajoId, TipoComisionId, EstadoPresupuestoId, UsuarioId)
                        VALUES (@EmpresaId, @TipoPresupuestoId, @ClasificacionPresupuestoId, @CentroCostoId, @ClienteId, @OrdenTrabajoId, NULLIF(@TipoComisionId, 0),
                            CASE WHEN @TipoPresupuestoId = 1 THEN 17 ELSE 1 END, @UsuarioId) RETURNING Id",
                        new { model.EmpresaId, model.TipoPresupuestoId, model.ClasificacionPresupuestoId, model.CentroCostoId, model.ClienteId,
                            model.OrdenTrabajoId, model.TipoComisionId, UsuarioId = _sesion.Id }, t);
                    // The first version is numbered 1 both internally and externally; the vigencia
                    // strings must be in DD/MM/YYYY for to_date.
                    c.Execute(@"INSERT INTO PresupuestoVersion (PresupuestoId, VersionInterna, VersionExterna, Referencia, VigenciaInicial, VigenciaFinal,
                            NotaLegal, NotaAdicional, NumeroAprobacion, LugarEjecucion, DirigidoA, UsuarioId)
                        VALUES (@id, 1, 1, @Referencia, to_date(@VigenciaInicial, 'DD/MM/YYYY'), to_date(@VigenciaFinal, 'DD/MM/YYYY'),
                            @NotaLegal, @NotaAdicional, @NumeroAprobacion, @LugarEjecucion, @Dirigido, @UsuarioId)",
                        new { id, model.Referencia, model.VigenciaInicial, model.VigenciaFinal, model.NotaLegal, model.NotaAdicional,
                            model.NumeroAprobacion, model.LugarEjecucion, model.Dirigido, UsuarioId = _sesion.Id }, t);
                    // This must follow the version insert: Historico joins the budget to its
                    // latest version, so without that row it would copy nothing.
                    c.Execute(Historico, new { PresupuestoId = id, UsuarioId = _sesion.Id }, t);
                    // Los impuestos de la empresa, para los ítems que se agreguen.
                    var impuestos = c.Query<T>(@"SELECT i.Nombre, i.Porcentaje AS Valor, i.TipoImpuestoId AS TipoCalculo FROM EmpresaImpuesto ei
                        JOIN Impuesto i ON i.Id = ei.ImpuestoId WHERE ei.EmpresaId = @EmpresaId AND ei.Estado", new { model.EmpresaId }, t).ToList();
                    // The tax query ran on the same transaction, before the commit.
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Presupuesto creado correctamente.", Result = new { Id = id, Impuestos = impuestos } };
                }
            });
        }

        /// <summary>
        /// Reads one header by budget Id from the latest version.
        /// </summary>
        public Transaction Consultar<T>(long id, bool editar) =>
            ConsultarUno<T>(Encabezado + " WHERE p.Id = @id", new { id });

        public Transaction Editar(EditarPresupuestoViewModel model)
        {
            return Ejecutar(c =>
            {
                // The lock check and both updates share one transaction; an early return leaves it
                // uncommitted, so nothing is written.
                using (var t = c.BeginTransaction())
                {
                    // A budget with Bloqueo 1 is left unchanged. For a missing Id the scalar is
                    // null, which is not 1, so control falls through to the update, and that
                    // update reports the missing record.
                    if (c.ExecuteScalar<int?>("SELECT Bloqueo FROM Presupuesto WHERE Id = @Id", model, t) == 1)
                        return new Transaction { Message = "No se puede editar el presupuesto ya que esta bloqueado" };
                    // Dapper takes the parameters from the model's properties by name; as in
                    // Crear, a TipoComisionId of 0 becomes NULL.
                    var filas = c.Execute(@"UPDATE Presupuesto SET EmpresaId = @EmpresaId, TipoPresupuestoId = @TipoPresupuestoId,
                            ClasificacionPresupuestoId = @ClasificacionPresupuestoId, CentroCostoId = @CentroCostoId, ClienteId = @ClienteId,
                            OrdenTrabajoId = @OrdenTrabajoId, TipoComisionId = NULLIF(@TipoComisionId, 0) WHERE Id = @Id", model, t);
                    if (filas == 0)
                        return new Transaction { Message = "El registro no existe." };
                    // MAX(Id) picks the same row that Vigente treats as current, so edits always
                    // land on the latest version and earlier versions stay as they were.
                    c.Execute(@"UPDATE PresupuestoVersion SET Referencia = @Referencia, VigenciaInicial = to_date(@VigenciaInicialEditar, 'DD/MM/YYYY'),
                            VigenciaFinal = to_date(@VigenciaFinalEditar, 'DD/MM/YYYY'), NotaLegal = @NotaLegal, NotaAdicional = @NotaAdicional,
                            NumeroAprobacion = @NumeroAprobacion, LugarEjecucion = @LugarEjecucion, DirigidoA = @Dirigido,
                            IdentificadorCliente = @IdentificadorCliente, CentroCostoCliente = @CentroCostoCliente, Observaciones = @Observaciones
                        WHERE Id = (SELECT MAX(Id) FROM PresupuestoVersion WHERE PresupuestoId = @Id)", model, t);
                    // Taken after both updates so the snapshot records the edited values.
                    c.Execute(Historico, new { PresupuestoId = model.Id, UsuarioId = _sesion.Id }, t);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Presupuesto editado correctamente." };
                }
            });
        }

        /// <summary>El bloqueo del presupuesto: 1 si está bloqueado.</summary>
        public static long ConsultarEstadoPresupuestoId(long presupuestoId)
        {
            // Opens its own connection instead of going through Ejecutar, so it needs no instance;
            // it returns the Bloqueo column.
            using (var c = Conexion())
                return c.ExecuteScalar<long>("SELECT Bloqueo FROM Presupuesto WHERE Id = @presupuestoId", new { presupuestoId });
        }

        /// <summary>Proveedores de los ítems y asociados de la versión vigente.</summary>
        public Transaction ListarOpcionesProveedoresPorPresupuesto<T>(long id) =>
            ConsultarLista<T>(@"SELECT CAST(pr.Id AS text) AS Value, pr.NombreComercial AS Text FROM Proveedor pr WHERE pr.Id IN (
                    SELECT i.ProveedorId FROM PresupuestoItem i JOIN " + Vigente + @" v ON v.Id = i.PresupuestoVersionId WHERE v.PresupuestoId = @id
                    UNION SELECT a.ProveedorId FROM PresupuestoItemAsociado a JOIN PresupuestoItem i ON i.Id = a.PresupuestoItemId
                    JOIN " + Vigente + " v ON v.Id = i.PresupuestoVersionId WHERE v.PresupuestoId = @id) ORDER BY pr.NombreComercial", new { id });

        /// <summary>
        /// Result is the budget's company Id, read as a long.
        /// </summary>
        public Transaction ConsultarEmpresaIdPorPresupuesto(long id) =>
            ConsultarUno<long>("SELECT EmpresaId FROM Presupuesto WHERE Id = @id", new { id });

        /// <summary>
        /// The option text joins the budget Id with the latest version's reference; for example,
        /// budget 12 with reference Feria shows as "12 - Feria".
        /// </summary>
        public Transaction ListarOpcionesPorOrdenTrabajo<T>(long id) =>
            ConsultarLista<T>(@"SELECT CAST(p.Id AS text) AS Value, p.Id || ' - ' || v.Referencia AS Text FROM Presupuesto p
                JOIN " + Vigente + " v ON v.PresupuestoId = p.Id WHERE p.OrdenTrabajoId = @id ORDER BY p.Id", new { id });

        /// <summary>
        /// Uses the same option format as ListarOpcionesPorOrdenTrabajo, filtered by client.
        /// </summary>
        public Transaction ListarOpcionesPorCliente<T>(long id) =>
            ConsultarLista<T>(@"SELECT CAST(p.Id AS text) AS Value, p.Id || ' - ' || v.Referencia AS Text FROM Presupuesto p
                JOIN " + Vigente + " v ON v.PresupuestoId = p.Id WHERE p.ClienteId = @id ORDER BY p.Id", new { id });

        /// <summary>Valor externo (con impuestos) de la versión vigente menos lo ya facturado (facturas registradas).</summary>
        public Transaction ConsultarValorPendienteFacturar(long id) =>
            Ejecutar(c => new Transaction { State = TransactionState.Ok, Result = c.ExecuteScalar<decimal>(FacturaClienteBl.Pendiente, new { PresupuestoId = id }) });

        /// <summary>Impuestos de los valores externos de la versión vigente.</summary>
        public Transaction ConsultarValorImpuestos(long id) =>
            ConsultarValor(id, "SELECT COALESCE(SUM(i.CostoExterno - i.SubTotalExterno), 0)");

        /// <summary>
        /// The caller supplies only the SELECT list, and the FROM clause inner joins the latest
        /// version to its item values. A latest version without items therefore gives the COALESCE
        /// fallback of 0. For taxes, an item with CostoExterno 119 and SubTotalExterno 100 adds 19.
        /// </summary>
        private Transaction ConsultarValor(long id, string select) =>
            Ejecutar(c => new Transaction
            {
                State = TransactionState.Ok,
                Result = c.ExecuteScalar<decimal>(select + " FROM " + Vigente + " v JOIN PresupuestoItemValor i ON i.PresupuestoVersionId = v.Id WHERE v.PresupuestoId = @id", new { id })
            });

        /// <summary>Totales externos de la versión vigente.</summary>
        public Transaction ConsultarPresupuestoExterno(long id) =>
            ConsultarUno<CrearVersionViewModel>(@"SELECT vv.VersionInterna, vv.VersionExterna, p.Id || '-' || vv.VersionInterna AS ConsecutivoInterno,
                    p.Id || '-' || vv.VersionExterna AS ConsecutivoExterno,
                    t.SubTotalInterno AS TotalSubtotalInterno, t.TotalCostoInterno, t.SubTotalExterno AS TotalSubtotalExterno, t.TotalCostoExterno,
                    CASE WHEN t.SubTotalExterno = 0 THEN 0 ELSE (t.SubTotalExterno - t.SubTotalInterno - t.SubTotalAsociados) * 100 / t.SubTotalExterno END AS PorcentajeRentabilidadBruta,
                    t.Comisionable AS ValorComisionable, t.NoComisionable AS ValorNoComisionable
                FROM Presupuesto p JOIN " + Vigente + " vv ON vv.PresupuestoId = p.Id, LATERAL (" + string.Format(Totales, "").Replace("@versionId", "vv.Id") + @") t
                WHERE p.Id = @id", new { id });

        /// <summary>Resumen de la actividad (valores y rentabilidad) de la versión vigente, una fila.</summary>
        public Transaction ListarResumenActividad<T>(long presupuestoId, RequestDT request) =>
            Paginar<T>(request, @"SELECT t.Comisionable AS TotalValoresComisionables, t.NoComisionable AS TotalValoresNoComisionables,
                    t.SubTotalAsociados AS TotalExcedenteAsociados, e.CostoInterno AS TotalCostosEjecucion, t.ValorComision AS TotalComisionPresupuesto,
                    t.Comisionable + t.NoComisionable + t.ValorComision AS TotalActividad,
                    t.SubTotalExterno - t.SubTotalInterno - t.SubTotalAsociados AS RentabilidadBrutaPresupuesto,
                    t.SubTotalExterno - t.SubTotalInterno - t.SubTotalAsociados + t.ValorComision AS UtilidadComercial, t.Volumen
                FROM " + Vigente + " vv, LATERAL (" + string.Format(Totales, "").Replace("@versionId", "vv.Id") + @") t,
                    LATERAL (SELECT COALESCE(SUM(i.CostoInterno), 0) AS CostoInterno FROM PresupuestoItemValor i
                        WHERE i.PresupuestoVersionId = vv.Id AND (i.OrdenCompraId IS NOT NULL OR i.OrdenProduccionId IS NOT NULL)) e
                WHERE vv.PresupuestoId = @presupuestoId", new { presupuestoId });

        /// <summary>Resumen de impuestos y costos financieros de la versión vigente, una fila.</summary>
        public Transaction ListarResumenImpuestos<T>(long presupuestoId, RequestDT request) =>
            Paginar<T>(request, @"SELECT t.SubTotalExterno AS TotalValorSinImpuestos, t.TotalCostoExterno - t.SubTotalExterno AS TotalImpuestos, t.Factoring,
                    t.TotalCostoExterno - t.SubTotalExterno + t.Factoring AS TotalCostosFinancierosMasImpuestos,
                    t.SubTotalExterno - t.SubTotalInterno - t.SubTotalAsociados + t.ValorComision - t.Factoring AS UtilidadFinal
                FROM " + Vigente + " vv, LATERAL (" + string.Format(Totales, "").Replace("@versionId", "vv.Id") + @") t
                WHERE vv.PresupuestoId = @presupuestoId", new { presupuestoId });

        /// <summary>
        /// The value stored here is what Totales returns as Factoring and what the tax summary
        /// subtracts. Example: external 1,000,000, internal 600,000, associates 100,000, commission
        /// 50,000 and factoring 20,000 give UtilidadFinal 1,000,000 − 600,000 − 100,000 + 50,000 −
        /// 20,000 = 330,000.
        /// </summary>
        public Transaction EditarFactoring(long id, decimal valor) =>
            Guardar("UPDATE Presupuesto SET Factoring = @valor WHERE Id = @id", new { id, valor }, "Factoring editado correctamente.");

        /// <summary>
        /// Company, client and work order must all match; the lock flag p.Bloqueo is returned with
        /// each row.
        /// </summary>
        public Transaction ListarPorEmpresaClienteOrdenTrabajo<T>(long empresaId, long clienteId, long ordenTrabajoId, RequestDT request) =>
            Paginar<T>(request, @"SELECT p.Id, v.Id AS VersionId, p.Id || '-' || v.VersionInterna AS VersionInterna, p.Id || '-' || v.VersionExterna AS VersionExterna,
                    v.Referencia, c.NombreComercial AS Cliente, pr.Nombre AS Producto, p.Bloqueo
                FROM Presupuesto p JOIN " + Vigente + @" v ON v.PresupuestoId = p.Id
                LEFT JOIN Cliente c ON c.Id = p.ClienteId LEFT JOIN OrdenTrabajo ot ON ot.Id = p.OrdenTrabajoId
                LEFT JOIN ClienteProducto pr ON pr.Id = ot.ProductoId WHERE p.EmpresaId = @empresaId AND p.ClienteId = @clienteId AND p.OrdenTrabajoId = @ordenTrabajoId", new { empresaId, clienteId, ordenTrabajoId });

        /// <summary>Bloquea (1) o desbloquea (0) el presupuesto; sin estado, cambia el que tiene.</summary>
        public Transaction Bloquear(long presupuestoId, long? estado) =>
            Guardar("UPDATE Presupuesto SET Bloqueo = COALESCE(@estado, 1 - Bloqueo) WHERE Id = @presupuestoId", new { presupuestoId, estado },
                "Bloqueo del presupuesto actualizado.");

        /// <summary>Cancela el presupuesto (o lo deja en el estado dado) y lo anota en el histórico.</summary>
        public Transaction cancelarPPTO(long presupuestoId, long presupuestoVersionId, long? estado)
        {
            // presupuestoVersionId only checks ownership; the state itself is set on the budget
            // row.
            return Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // The EXISTS check applies the update only when the given version belongs to
                    // that budget, and a null estado means state 15. Zero rows returns the message
                    // without a commit.
                    if (c.Execute("UPDATE Presupuesto SET EstadoPresupuestoId = COALESCE(@estado, 15) WHERE Id = @presupuestoId AND EXISTS " +
                            "(SELECT 1 FROM PresupuestoVersion WHERE Id = @presupuestoVersionId AND PresupuestoId = @presupuestoId)",
                            new { presupuestoId, presupuestoVersionId, estado }, t) == 0)
                        return new Transaction { Message = "El registro no existe." };
                    // Runs after the state change so the history row records the new state.
                    c.Execute(Historico, new { PresupuestoId = presupuestoId, UsuarioId = _sesion.Id }, t);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Presupuesto cancelado correctamente." };
                }
            });
        }

        /// <summary>Presupuestos de la orden de trabajo pendientes de aprobación del cliente (estado 3).</summary>
        public Transaction ListaOpcionesPendientesAprobacionClientePorOrdenTrabajo<T>(long id) =>
            ConsultarLista<T>(@"SELECT CAST(p.Id AS text) AS Value, p.Id || ' - ' || v.Referencia AS Text FROM Presupuesto p
                JOIN " + Vigente + " v ON v.PresupuestoId = p.Id WHERE p.OrdenTrabajoId = @id AND p.EstadoPresupuestoId = 3 ORDER BY p.Id", new { id });

        /// <summary>Datos del correo de aprobación del cliente: el presupuesto y quien lo creó.</summary>
        public Transaction ConsultarDatosAprobacionCliente<T>(long id) =>
            ConsultarUno<T>(@"SELECT CAST(p.Id AS text) AS PresupuestoId, CAST(v.VersionInterna AS text) AS VersionInterna, CAST(v.VersionExterna AS text) AS VersionExterna,
                tp.Nombre AS PresupuestoTipo, e.NombreComercial AS Empresa, c.NombreComercial AS Cliente, pr.Nombre AS Producto, ot.Codigo AS OrdenTrabajo,
                concat_ws(' ', pe.PrimerNombre, pe.PrimerApellido) AS AprobadoPor, pe.Correo AS CorreoPersonal, to_char(now(), 'DD/MM/YYYY HH24:MI') AS FechaHora
                FROM Presupuesto p JOIN " + Vigente + @" v ON v.PresupuestoId = p.Id LEFT JOIN TipoPresupuesto tp ON tp.Id = p.TipoPresupuestoId
                LEFT JOIN Empresa e ON e.Id = p.EmpresaId LEFT JOIN Cliente c ON c.Id = p.ClienteId LEFT JOIN OrdenTrabajo ot ON ot.Id = p.OrdenTrabajoId
                LEFT JOIN ClienteProducto pr ON pr.Id = ot.ProductoId JOIN Usuario u ON u.Id = p.UsuarioId JOIN Persona pe ON pe.Id = u.PersonaId WHERE p.Id = @id", new { id });
    }
}
