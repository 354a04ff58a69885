/*
 * Manages work orders in a PostgreSQL database through Dapper: it lists, creates, edits, opens and
 * closes, transfers and locks them, and builds option lists for selects. Reads share the Detalle
 * query, which joins each order to the names of its company, client, products and people, and wrap
 * it as a subquery for filtering and paging. Writes receive a connection from Ejecutar, and those
 * that touch more than one row or derive a code open their own transaction so that their steps
 * commit together. Creation and transfer take the same table lock before counting a company's
 * orders for the year, so the consecutive number they derive is not handed out twice. The acting
 * user for filters and audit columns comes from UsuarioId.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Trafico;
using SelraVia.Areas.Trafico.Models;
using System.Linq;

namespace BL.Trafico
{
    /// <summary>
    /// Órdenes de trabajo: lista, crea, edita (con historial), abre/cierra, traslada y bloquea.
    /// </summary>
    public class OrdenTrabajoBl : BaseBl
    {
        /// <summary>
        /// State values compared in C# and passed as SQL parameters; the SQL text compares EstadoId
        /// with literals of its own.
        /// </summary>
        private const int Abierta = (int)TraficoCustom.EstadoOrdenTrabajo.Abierta, Cerrada = (int)TraficoCustom.EstadoOrdenTrabajo.Cerrada,
            Trasladada = (int)TraficoCustom.EstadoOrdenTrabajo.Trasladada;

        /// <summary>
        /// The session is optional; without one, UsuarioId falls back to Sesion.GetId().
        /// </summary>
        public OrdenTrabajoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Id of the acting user: the session given to the constructor, else Sesion.GetId(), else
        /// 0. It feeds the creator and modifier columns and the list filter.
        /// </summary>
        private long UsuarioId => _sesion?.Id ?? Sesion.GetId() ?? 0;

        /// <summary>
        /// SQL for a display name from the Persona alias given. concat_ws skips nulls, so first
        /// name 'Ana' with no surname gives 'Ana', and NULLIF turns a person with neither name into
        /// NULL instead of an empty string.
        /// </summary>
        private static string Nombre(string alias) => "NULLIF(concat_ws(' ', " + alias + ".PrimerNombre, " + alias + ".PrimerApellido), '')";

        /// <summary>Dos órdenes nuevas de la misma empresa no cuentan a la vez las existentes (su código es el conteo + 1).</summary>
        private const string BloquearConsecutivo = "LOCK TABLE OrdenTrabajo IN SHARE ROW EXCLUSIVE MODE";

        /// <summary>La orden con los nombres de lo que referencia; los alias son los de los modelos de la orden.</summary>
        private static readonly string Detalle = @"SELECT o.Id, o.Id AS OrdenTrabajoId, o.Codigo, o.EmpresaId, e.NombreComercial AS Empresa, o.UnidadNegocioId, un.Nombre AS UnidadNegocio,
                o.ClienteId, c.NombreComercial AS Cliente, o.ProductoId, pr.Nombre AS Producto, o.SubProductoId, sp.Nombre AS SubProducto,
                o.ProfesionalClienteId, " + Nombre("cc") + @" AS ProfesionalCliente,
                o.DirectorId, " + Nombre("pd") + " AS NombreDirector, o.EjecutivoId, " + Nombre("pe") + @" AS NombreEjecutivo,
                o.ProductorEjecutivoId, " + Nombre("pp") + " AS NombreProductorEjecutivo, " + Nombre("pc") + @" AS NombreCreador,
                o.Referencia, o.Descripcion, o.Observaciones, o.EstadoId,
                CASE o.EstadoId WHEN 1 THEN 'Abierta' WHEN 2 THEN 'Cerrada' ELSE 'Trasladada' END AS Estado,
                to_char(o.FechaHoraCreacion, 'DD/MM/YYYY HH24:MI') AS FechaHoraCreacion, o.Bloqueo, o.UsuarioCreacionId, EXTRACT(YEAR FROM o.FechaHoraCreacion) AS AnioCreacion
            FROM OrdenTrabajo o
            LEFT JOIN Empresa e ON e.Id = o.EmpresaId LEFT JOIN UnidadNegocio un ON un.Id = o.UnidadNegocioId
            LEFT JOIN Cliente c ON c.Id = o.ClienteId LEFT JOIN ClienteProducto pr ON pr.Id = o.ProductoId
            LEFT JOIN ClienteProducto sp ON sp.Id = o.SubProductoId LEFT JOIN ClienteContacto cc ON cc.Id = o.ProfesionalClienteId
            JOIN Usuario ud ON ud.Id = o.DirectorId JOIN Persona pd ON pd.Id = ud.PersonaId
            JOIN Usuario ue ON ue.Id = o.EjecutivoId JOIN Persona pe ON pe.Id = ue.PersonaId
            LEFT JOIN Usuario up ON up.Id = o.ProductorEjecutivoId LEFT JOIN Persona pp ON pp.Id = up.PersonaId
            JOIN Usuario uc ON uc.Id = o.UsuarioCreacionId JOIN Persona pc ON pc.Id = uc.PersonaId";

        /// <summary>
        /// Distinct creation years of all orders, as text in both Value and Text for a select,
        /// newest first.
        /// </summary>
        public Transaction ConsultarListaAnios<T>() =>
            ConsultarLista<T>(@"SELECT DISTINCT CAST(EXTRACT(YEAR FROM FechaHoraCreacion) AS text) AS Value, CAST(EXTRACT(YEAR FROM FechaHoraCreacion) AS text) AS Text
                FROM OrdenTrabajo ORDER BY 1 DESC");

        /// <summary>
        /// Órdenes creadas por el usuario (tipo 1) o por otros (tipo 2), del estado y año pedidos (si se piden).
        /// </summary>
        public Transaction Listar<T>(RequestDT request, long tipoCreacionId, long? estado, int? anio) =>
            Paginar<T>(request, @"SELECT d.Id, d.Codigo, d.Referencia, d.Empresa, d.UnidadNegocio, d.EmpresaId, d.Cliente, d.Producto, d.NombreDirector,
                    d.NombreEjecutivo, d.FechaHoraCreacion, d.Estado, d.EstadoId, d.Bloqueo
                FROM (" + Detalle + @") d
                WHERE (CASE WHEN @tipoCreacionId = 2 THEN d.UsuarioCreacionId <> @usuario ELSE d.UsuarioCreacionId = @usuario END)
                  AND (CAST(@estado AS bigint) IS NULL OR d.EstadoId = @estado)
                  AND (CAST(@anio AS int) IS NULL OR d.AnioCreacion = @anio)
                ORDER BY d.Id DESC", new { tipoCreacionId, estado, anio, usuario = UsuarioId });

        /// <summary>
        /// Crea la orden abierta con el código consecutivo de la empresa en el año (OT-empresa-año-número).
        /// </summary>
        public Transaction Crear(CrearOrdenTrabajoViewModel model) =>
            Ejecutar(c =>
            {
                // Lock, count and insert share one transaction, so the lock is held until Commit;
                // if the insert fails, the transaction is disposed without committing.
                using (var t = c.BeginTransaction())
                {
                    // SHARE ROW EXCLUSIVE conflicts with itself, so a second Crear or Trasladar
                    // waits here until this transaction ends, and then its count includes the row
                    // the first one inserted.
                    c.Execute(BloquearConsecutivo, null, t);
                    // INSERT ... SELECT derives the code from the count of the company's orders
                    // created this year: with 12 such orders, lpad('13', 4, '0') gives '0013', so
                    // company 7 gets 'OT-7-' plus the year plus '-0013'. COUNT returns one row
                    // even when no order matches, so the first order of the year gets 0001.
                    var orden = c.QuerySingle(@"INSERT INTO OrdenTrabajo (Codigo, EmpresaId, UnidadNegocioId, ClienteId, ProfesionalClienteId, ProductoId, SubProductoId,
                            DirectorId, EjecutivoId, ProductorEjecutivoId, Referencia, Descripcion, UsuarioCreacionId)
                        SELECT 'OT-' || @EmpresaId || '-' || EXTRACT(YEAR FROM now()) || '-' || lpad(CAST(COUNT(*) + 1 AS text), 4, '0'),
                            @EmpresaId, @UnidadNegocioId, @ClienteId, @ProfesionalClienteId, @ProductoId, @SubProductoId,
                            @DirectorId, @EjecutivoId, @ProductorEjecutivoId, @Referencia, @Descripcion, @Usuario
                        FROM OrdenTrabajo WHERE EmpresaId = @EmpresaId AND EXTRACT(YEAR FROM FechaHoraCreacion) = EXTRACT(YEAR FROM now())
                        RETURNING Id, Codigo",
                        new
                        {
                            model.EmpresaId, model.UnidadNegocioId, model.ClienteId, model.ProfesionalClienteId, model.ProductoId, model.SubProductoId,
                            model.DirectorId, model.EjecutivoId, model.ProductorEjecutivoId, model.Referencia, model.Descripcion, Usuario = UsuarioId
                        }, t);
                    t.Commit();
                    // Unquoted column names in RETURNING come back lowercase in PostgreSQL, which
                    // is why the dynamic row is read as id and codigo.
                    return new Transaction { State = TransactionState.Ok, Message = "Orden de trabajo " + orden.codigo + " creada correctamente.", Result = new { Id = orden.id, Codigo = orden.codigo } };
                }
            });

        /// <summary>
        /// Consulta la orden; para editarla debe estar abierta.
        /// </summary>
        public Transaction Consultar<T>(long id, bool editar)
        {
            // El modelo de edición lleva el profesional del cliente como texto (valor de su select).
            var texto = typeof(T).GetProperty("ProfesionalClienteId")?.PropertyType == typeof(string);
            // d.* already carries ProfesionalClienteId as a number; for models whose property is a
            // string, a text cast of it is appended under the same column name.
            var transaction = ConsultarUno<T>("SELECT d.*" + (texto ? ", CAST(d.ProfesionalClienteId AS text) AS ProfesionalClienteId" : "") +
                " FROM (" + Detalle + ") d WHERE d.Id = @id", new { id });
            // The state check applies only to edit requests whose detail query succeeded; a
            // read-only request returns the order whatever its state.
            if (editar && transaction.State == TransactionState.Ok)
            {
                // The state is read with its own query instead of from the generic result T; the
                // returned Transaction's Result holds the int.
                var estado = ConsultarUno<int>("SELECT EstadoId FROM OrdenTrabajo WHERE Id = @id", new { id });
                // A closed or transferred order discards the detail and returns only a message,
                // with State left at its default.
                if (estado.Result != Abierta)
                    return new Transaction { Message = "La orden de trabajo no está abierta: no se puede editar." };
            }
            return transaction;
        }

        /// <summary>Empresa de la orden (de ella salen los asistentes por defecto de sus reuniones).</summary>
        public Transaction ConsultarAsistenteEmpresaId(long id) =>
            ConsultarUno<long>("SELECT EmpresaId FROM OrdenTrabajo WHERE Id = @id", new { id });

        /// <summary>
        /// Only the code string built by Crear or Trasladar, looked up by id.
        /// </summary>
        public Transaction ConsultarCodigo(long id) =>
            ConsultarUno<string>("SELECT Codigo FROM OrdenTrabajo WHERE Id = @id", new { id });

        /// <summary>
        /// Edita la orden abierta y guarda en el historial los valores que quedaron.
        /// </summary>
        public Transaction Editar(EditarOrdenTrabajoViewModel model) =>
            Ejecutar(c =>
            {
                // The update and the history insert share a transaction, so a history row is
                // written only for an edit that was applied.
                using (var t = c.BeginTransaction())
                {
                    // The EstadoId = 1 condition makes the open-state check and the write a single
                    // statement, so an order closed after the form was loaded is not changed. An
                    // empty ProfesionalClienteId string becomes NULL; any other value is cast to
                    // bigint.
                    var filas = c.Execute(@"UPDATE OrdenTrabajo SET Referencia = @Referencia, Descripcion = @Descripcion, DirectorId = @DirectorId, EjecutivoId = @EjecutivoId,
                            ProductorEjecutivoId = @ProductorEjecutivoId, ProfesionalClienteId = CAST(NULLIF(@ProfesionalClienteId, '') AS bigint), Observaciones = @Observaciones
                        WHERE Id = @OrdenTrabajoId AND EstadoId = 1", model, t);
                    // Zero rows covers both a missing id and an order that is not open; returning
                    // here leaves the transaction uncommitted.
                    if (filas == 0)
                        return new Transaction { Message = "La orden de trabajo no existe o no está abierta." };
                    // The history stores the values just written, not the previous ones, so each
                    // row is a snapshot taken after an edit; the client professional is not part
                    // of it.
                    c.Execute(@"INSERT INTO OrdenTrabajoHistorialCambio (OrdenTrabajoId, Referencia, Descripcion, DirectorId, EjecutivoId, ProductorEjecutivoId, Observaciones, UsuarioModificacionId)
                        VALUES (@OrdenTrabajoId, @Referencia, @Descripcion, @DirectorId, @EjecutivoId, @ProductorEjecutivoId, @Observaciones, @Usuario)",
                        new { model.OrdenTrabajoId, model.Referencia, model.Descripcion, model.DirectorId, model.EjecutivoId, model.ProductorEjecutivoId, model.Observaciones, Usuario = UsuarioId }, t);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Orden de trabajo editada correctamente." };
                }
            });

        /// <summary>
        /// Snapshots written by Editar, newest first, with seconds in the timestamp. The modifier's
        /// name comes from UsuarioModificacionId, and only the executive producer is joined
        /// optionally.
        /// </summary>
        public Transaction ListarHistorialCambios<T>(long ordenTrabajoId, RequestDT request) =>
            Paginar<T>(request, @"SELECT h.Referencia, h.Descripcion, " + Nombre("pd") + " AS NombreDirector, " + Nombre("pe") + " AS NombreEjecutivo, " +
                Nombre("pp") + " AS NombreProductorEjecutivo, h.Observaciones, " + Nombre("pm") + @" AS NombreModificador,
                    to_char(h.FechaHoraModificacion, 'DD/MM/YYYY HH24:MI:SS') AS FechaHoraModificacion
                FROM OrdenTrabajoHistorialCambio h
                JOIN Usuario ud ON ud.Id = h.DirectorId JOIN Persona pd ON pd.Id = ud.PersonaId
                JOIN Usuario ue ON ue.Id = h.EjecutivoId JOIN Persona pe ON pe.Id = ue.PersonaId
                LEFT JOIN Usuario up ON up.Id = h.ProductorEjecutivoId LEFT JOIN Persona pp ON pp.Id = up.PersonaId
                JOIN Usuario um ON um.Id = h.UsuarioModificacionId JOIN Persona pm ON pm.Id = um.PersonaId
                WHERE h.OrdenTrabajoId = @ordenTrabajoId ORDER BY h.Id DESC", new { ordenTrabajoId });

        /// <summary>
        /// Cierra la orden abierta o abre la cerrada, con una razón del tipo que corresponde y su justificación.
        /// </summary>
        public Transaction CambiarEstado(OrdenTrabajoCambiarEstadoViewModel model) =>
            Ejecutar(c =>
            {
                // The state is read outside any transaction; null means no order has that id.
                var estado = c.QueryFirstOrDefault<int?>("SELECT EstadoId FROM OrdenTrabajo WHERE Id = @OrdenTrabajoId", model);
                if (estado == null)
                    return new Transaction { Message = "La orden de trabajo no existe." };
                // Transferred orders are final: only open and closed orders toggle.
                if (estado == Trasladada)
                    return new Transaction { Message = "La orden de trabajo fue trasladada: no puede cambiar de estado." };
                // The reason type follows the current state: an open order needs a closing reason,
                // a closed one an opening reason.
                var tipo = estado == Abierta ? TraficoCustom.OrdenTrabajoTipoRazon.Cerrar : TraficoCustom.OrdenTrabajoTipoRazon.Abrir;
                // The reason must exist, be of that type and have its Estado flag true; a zero
                // count rejects a missing, inactive or mismatched RazonId.
                if (c.ExecuteScalar<int>("SELECT COUNT(*) FROM OrdenTrabajoRazon WHERE Id = @RazonId AND Tipo = @tipo AND Estado", new { model.RazonId, tipo = (int)tipo }) == 0)
                    return new Transaction { Message = "Debe seleccionar una razón para " + (tipo == TraficoCustom.OrdenTrabajoTipoRazon.Cerrar ? "cerrar" : "abrir") + " la orden de trabajo." };
                // Toggle: open becomes closed, and a closed order, the only other state that
                // reaches here, becomes open.
                var nuevo = estado == Abierta ? Cerrada : Abierta;
                // The state change and its log row commit together, so neither is written without
                // the other.
                using (var t = c.BeginTransaction())
                {
                    c.Execute("UPDATE OrdenTrabajo SET EstadoId = @nuevo WHERE Id = @OrdenTrabajoId", new { nuevo, model.OrdenTrabajoId }, t);
                    // The log records the new state, the reason, the justification and the acting
                    // user.
                    c.Execute(@"INSERT INTO OrdenTrabajoCambioEstado (OrdenTrabajoId, EstadoId, RazonId, Justificacion, UsuarioId)
                        VALUES (@OrdenTrabajoId, @nuevo, @RazonId, @Justificacion, @Usuario)",
                        new { model.OrdenTrabajoId, nuevo, model.RazonId, model.Justificacion, Usuario = UsuarioId }, t);
                    t.Commit();
                }
                return new Transaction { State = TransactionState.Ok, Message = nuevo == Cerrada ? "Orden de trabajo cerrada correctamente." : "Orden de trabajo abierta correctamente." };
            });

        /// <summary>
        /// Traslada la orden abierta a otro cliente/producto: crea la nueva orden (código nuevo) y deja la anterior trasladada.
        /// </summary>
        public Transaction Trasladar(TrasladarOrdenTrabajoViewModel model) =>
            Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // Same lock as Crear, so a transfer and a creation for the same company cannot
                    // compute the same number.
                    c.Execute(BloquearConsecutivo, null, t);
                    // The new order is built from the original row. Company, unit, director,
                    // executive, executive producer, reference and description are copied; client,
                    // client professional, product and observations come from the model, and
                    // OrdenTrabajoOrigenId points back to the original. The number counts the
                    // original company's orders of the current year, as in Crear. The WHERE keeps
                    // only an open original, so nothing is inserted otherwise.
                    var codigo = c.QueryFirstOrDefault<string>(@"INSERT INTO OrdenTrabajo (Codigo, EmpresaId, UnidadNegocioId, ClienteId, ProfesionalClienteId, ProductoId,
                            DirectorId, EjecutivoId, ProductorEjecutivoId, Referencia, Descripcion, Observaciones, OrdenTrabajoOrigenId, UsuarioCreacionId)
                        SELECT 'OT-' || o.EmpresaId || '-' || EXTRACT(YEAR FROM now()) || '-' || lpad(CAST((SELECT COUNT(*) + 1 FROM OrdenTrabajo x
                                WHERE x.EmpresaId = o.EmpresaId AND EXTRACT(YEAR FROM x.FechaHoraCreacion) = EXTRACT(YEAR FROM now())) AS text), 4, '0'),
                            o.EmpresaId, o.UnidadNegocioId, @ClienteId, @ProfesionalClienteId, @ProductoId, o.DirectorId, o.EjecutivoId, o.ProductorEjecutivoId,
                            o.Referencia, o.Descripcion, @Observaciones, o.Id, @Usuario
                        FROM OrdenTrabajo o WHERE o.Id = @OrdenTrabajoId AND o.EstadoId = 1 RETURNING Codigo",
                        new { model.OrdenTrabajoId, model.ClienteId, model.ProfesionalClienteId, model.ProductoId, model.Observaciones, Usuario = UsuarioId }, t);
                    // With no returned row, QueryFirstOrDefault gives null: the original is
                    // missing or not open, and the transaction is left uncommitted.
                    if (codigo == null)
                        return new Transaction { Message = "La orden de trabajo no existe o no está abierta." };
                    // The original is marked transferred, and its observations are replaced with
                    // the same text given to the new order.
                    c.Execute("UPDATE OrdenTrabajo SET EstadoId = @Trasladada, Observaciones = @Observaciones WHERE Id = @OrdenTrabajoId",
                        new { Trasladada, model.Observaciones, model.OrdenTrabajoId }, t);
                    t.Commit();
                    // The message carries the code of the newly created order.
                    return new Transaction { State = TransactionState.Ok, Message = "Orden de trabajo trasladada correctamente a " + codigo + "." };
                }
            });

        /// <summary>
        /// Shared prefix for order selects: Value is the id as text and Text is 'Codigo -
        /// Referencia'. Each caller appends its own condition and ordering.
        /// </summary>
        private const string Opciones = "SELECT CAST(Id AS text) AS Value, Codigo || ' - ' || Referencia AS Text FROM OrdenTrabajo WHERE ";

        /// <summary>
        /// A product id matches orders that use it either as product or as sub-product; only open
        /// orders of the company are offered.
        /// </summary>
        public Transaction ListarOpcionesPorProducto<T>(long productoId, long empresaId) =>
            ConsultarLista<T>(Opciones + "(ProductoId = @productoId OR SubProductoId = @productoId) AND EmpresaId = @empresaId AND EstadoId = 1 ORDER BY Id DESC", new { productoId, empresaId });

        public Transaction ListaOpcionesPorClienteYEmpresa<T>(long clienteId, long empresaId) =>
            ConsultarLista<T>(Opciones + "ClienteId = @clienteId AND EmpresaId = @empresaId AND EstadoId = 1 ORDER BY Id DESC", new { clienteId, empresaId });

        /// <summary>
        /// Unlike the two lists above, the state is a parameter, so closed or transferred orders
        /// can also be listed.
        /// </summary>
        public Transaction ListarOpcionesPorEmpresaClienteEstado<T>(long empresaId, long clienteId, long estadoId) =>
            ConsultarLista<T>(Opciones + "ClienteId = @clienteId AND EmpresaId = @empresaId AND EstadoId = @estadoId ORDER BY Id DESC", new { clienteId, empresaId, estadoId });

        /// <summary>
        /// Bloquea (1) o desbloquea (0) la orden; sin estado alterna el actual. Devuelve el bloqueo que quedó.
        /// </summary>
        public Transaction Bloquear(long ordenTrabajoId, long? estado) =>
            Ejecutar(c =>
            {
                // One statement writes and reads back. A given state is written as is, while a
                // null state turns 0 into 1 and 1 into 0. RETURNING yields the new value, or no
                // row when the id does not exist.
                var bloqueo = c.QueryFirstOrDefault<int?>("UPDATE OrdenTrabajo SET Bloqueo = COALESCE(CAST(@estado AS int), 1 - Bloqueo) WHERE Id = @ordenTrabajoId RETURNING Bloqueo",
                    new { ordenTrabajoId, estado });
                if (bloqueo == null)
                    return new Transaction { Message = "La orden de trabajo no existe." };
                // Result carries the lock value left on the order, with RecordsTotal set to 1.
                return new Transaction { State = TransactionState.Ok, Result = bloqueo, RecordsTotal = 1, Message = bloqueo == 1 ? "Orden de trabajo bloqueada." : "Orden de trabajo desbloqueada." };
            });

        /// <summary>
        /// Usuarios activos con alguna unidad de negocio de la empresa asignada (UsuarioUnidad activa).
        /// </summary>
        public Transaction ListaOpcionesPorUnidadNegocioYEmpresa<T>(long empresaId) =>
            ConsultarLista<T>(@"SELECT CAST(u.Id AS text) AS Value, p.PrimerNombre || ' ' || p.PrimerApellido AS Text
                FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId WHERE EXISTS (SELECT 1 FROM UsuarioUnidad uu JOIN UnidadNegocio un ON un.Id = uu.UnidadNegocioId
                WHERE uu.UsuarioId = u.Id AND uu.Estado AND un.EmpresaId = @empresaId) AND u.Estado ORDER BY 2", new { empresaId });
    }
}
