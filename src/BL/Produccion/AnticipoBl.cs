/*
 * Lists advance states and the advances of every budget, filtered by state, and disburses an
 * approved advance. Listar reuses the shared PresupuestoItemAnticipoBl.Anticipos query. Crear
 * moves an advance from state 3 to 5 in a single UPDATE that also computes and returns the
 * disbursed total. ConsultarCorreo and ConsultarValorAnticipo read back the requester's email and
 * that stored total.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;
using System.Linq;

namespace BL.Produccion
{
    /// <summary>
    /// Anticipos de todos los presupuestos por estado, y su desembolso.
    /// </summary>
    public class AnticipoBl : BaseBl
    {
        public AnticipoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Id is cast to text so each row fits a Value/Text option pair.
        /// </summary>
        public Transaction ListarEstadosAnticipos<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM EstadoAnticipo ORDER BY Id");

        /// <summary>
        /// A null estadoAnticipoId lists every advance; the CAST gives the parameter a type so the
        /// database can resolve the IS NULL test.
        /// </summary>
        public Transaction Listar<T>(long? estadoAnticipoId, RequestDT request) =>
            Paginar<T>(request, PresupuestoItemAnticipoBl.Anticipos + " WHERE CAST(@estadoAnticipoId AS bigint) IS NULL OR an.EstadoAnticipoId = @estadoAnticipoId",
                new { estadoAnticipoId });

        /// <summary>Desembolsa el anticipo aprobado (Id) por su total; devuelve el valor desembolsado.</summary>
        public Transaction Crear<T>(AnticipoViewModel model) =>
            Ejecutar(c =>
            {
                // WHERE EstadoAnticipoId = 3 lets only approved advances move to 5 inside this one
                // statement. The total is the sum of ValorAnticipo + ValorImpuestos over the
                // detail rows, or 0 with none; for example, details 100+19 and 50+0 give 169. The
                // model's FormaPagoId fills TipoPagoDesembolsoId.
                var desembolsado = c.ExecuteScalar<decimal?>(@"UPDATE Anticipo SET EstadoAnticipoId = 5, FechaDesembolso = to_date(@FechaDesembolso, 'DD/MM/YYYY'),
                        TipoPagoDesembolsoId = @FormaPagoId, ObservacionesDesembolso = @Observaciones,
                        TotalDesembolsado = (SELECT COALESCE(SUM(ValorAnticipo + ValorImpuestos), 0) FROM AnticipoDetalle WHERE AnticipoId = @Id)
                    WHERE Id = @Id AND EstadoAnticipoId = 3 RETURNING TotalDesembolsado", model);
                // A null result means no row matched, because the advance is missing or not
                // approved; the failure keeps State unset and Result 0.
                return desembolsado == null
                    ? new Transaction { Message = "Solo se puede desembolsar un anticipo aprobado.", Result = 0m }
                    : new Transaction { State = TransactionState.Ok, Message = "Anticipo desembolsado correctamente.", Result = desembolsado.Value };
            });

        /// <summary>El correo de quien pidió el anticipo.</summary>
        public Transaction ConsultarCorreo(long id) =>
            ConsultarLista<string>(@"SELECT p.Correo FROM Anticipo an JOIN Usuario u ON u.Id = an.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                WHERE an.Id = @id AND p.Correo IS NOT NULL", new { id });

        /// <summary>El valor desembolsado del anticipo.</summary>
        public static decimal ConsultarValorAnticipo(long anticipoId)
        {
            // Static, so it opens and disposes its own connection; a missing advance or a null
            // total reads as 0.
            using (var c = Conexion())
                return c.ExecuteScalar<decimal?>("SELECT TotalDesembolsado FROM Anticipo WHERE Id = @anticipoId", new { anticipoId }) ?? 0;
        }
    }
}
