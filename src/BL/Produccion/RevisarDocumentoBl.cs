using Dapper;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;
using System.Linq;

namespace BL.Produccion
{
    /// <summary>
    /// Revisión de los documentos enviados al usuario de la sesión (EnviarDocumentoBl): pendientes, aprobar, rechazar con observación, histórico.
    /// </summary>
    public class RevisarDocumentoBl : BaseBl
    {
        private const string Enviados = @" JOIN DocumentoEnvio de ON de.FacturaProveedorId = f.Id JOIN EstadoAnticipo ea ON ea.Id = de.EstadoId
            WHERE de.UsuarioRecibeId = @UsuarioId";

        /// <summary>Filtro por orden de compra (0: todas) y por el rango de fechas (dd/mm/aaaa, opcionales) sobre la fecha dada.</summary>
        private static string Filtro(string fecha) => @" AND (@id = 0 OR o.Id = @id)
            AND (CAST(@fechaDesde AS text) IS NULL OR " + fecha + @" >= to_date(@fechaDesde, 'DD/MM/YYYY'))
            AND (CAST(@fechaHasta AS text) IS NULL OR " + fecha + " < to_date(@fechaHasta, 'DD/MM/YYYY') + 1)";

        public RevisarDocumentoBl(SesionModel sesion = null) : base(sesion) { }

        private static string Vacio(string s) => string.IsNullOrWhiteSpace(s) ? null : s;

        /// <summary>Documentos pendientes de revisión del usuario, enviados entre las fechas.</summary>
        public Transaction ListarDocumento<T>(long id, string fechaDesde, string fechaHasta, RequestDT request) =>
            Paginar<T>(request, "SELECT " + EnviarDocumentoBl.Columnas + EnviarDocumentoBl.Origen + Enviados + " AND de.EstadoId = 2" + Filtro("de.FechaHoraEnvio"),
                new { UsuarioId = _sesion.Id, id, fechaDesde = Vacio(fechaDesde), fechaHasta = Vacio(fechaHasta) });

        /// <summary>Documentos revisados (aprobados o rechazados) por el usuario, revisados entre las fechas.</summary>
        public Transaction ListarHistoricoDocumento<T>(long id, long? estado, string fechaDesde, string fechaHasta, RequestDT request) =>
            Paginar<T>(request, "SELECT " + EnviarDocumentoBl.Columnas + @", ea.Nombre AS Estado, de.Observacion, to_char(de.FechaHoraRevision, 'DD/MM/YYYY') AS FechaRevision,
                    to_char(de.FechaHoraRevision, 'HH24:MI') AS HoraRevision" + EnviarDocumentoBl.Origen + Enviados + @" AND de.EstadoId IN (3, 4)
                    AND (CAST(@estado AS bigint) IS NULL OR de.EstadoId = @estado)" + Filtro("de.FechaHoraRevision"),
                new { UsuarioId = _sesion.Id, id, estado, fechaDesde = Vacio(fechaDesde), fechaHasta = Vacio(fechaHasta) });

        /// <summary>Todos los documentos pendientes de revisión del usuario (DocumentoId: el envío, FacturaId: la factura).</summary>
        public Transaction ListarTodosDocumentos<T>() =>
            ConsultarLista<T>("SELECT " + EnviarDocumentoBl.Columnas.Replace("f.Id AS DocumentoId", "de.Id AS DocumentoId, f.Id AS FacturaId") + EnviarDocumentoBl.Origen + Enviados
                + " AND de.EstadoId = 2 ORDER BY de.Id", new { UsuarioId = _sesion.Id });

        /// <summary>Aprueba los documentos elegidos (o todos los pendientes) del usuario.</summary>
        public Transaction AprobarDocumento<T>(AprobarDocumentoViewModel model) =>
            Revisar(model.CheckTodo, model.ListaDocumento.Select(d => (d.FacturaId, (string)null)).ToArray(), 3, "aprobaron");

        /// <summary>Rechaza los documentos elegidos (o todos los pendientes) del usuario, cada uno con su observación.</summary>
        public Transaction RechazarDocumento<T>(RechazarDocumentoViewModel model)
        {
            if (model.ListaDocumento.Any(d => string.IsNullOrWhiteSpace(d.Observacion)) || (model.CheckTodo && model.ListaDocumento.Count == 0))
                return new Transaction { Message = "Debe escribir la observación del rechazo." };
            return Revisar(model.CheckTodo, model.ListaDocumento.Select(d => (d.FacturaId, d.Observacion)).ToArray(), 4, "rechazaron");
        }

        /// <summary>Pasa los envíos pendientes del usuario al estado dado; con todos, cada pendiente toma la observación del primero.</summary>
        private Transaction Revisar(bool todos, (long FacturaId, string Observacion)[] documentos, long estado, string accion)
        {
            if (!todos && documentos.Length == 0) return new Transaction { Message = "Debe seleccionar al menos un documento." };
            return Ejecutar(c =>
            {
                var revisados = 0;
                using (var tx = c.BeginTransaction())
                {
                    const string sql = @"UPDATE DocumentoEnvio SET EstadoId = @estado, Observacion = @Observacion, FechaHoraRevision = now()
                        WHERE UsuarioRecibeId = @UsuarioId AND EstadoId = 2";
                    if (todos)
                        revisados = c.Execute(sql, new { estado, Observacion = documentos.Length > 0 ? documentos[0].Observacion : null, UsuarioId = _sesion.Id }, tx);
                    else
                        foreach (var d in documentos)
                            revisados += c.Execute(sql + " AND FacturaProveedorId = @FacturaId",
                                new { estado, Observacion = d.Observacion, d.FacturaId, UsuarioId = _sesion.Id }, tx);
                    if (revisados == 0) return new Transaction { Message = "No hay documentos pendientes de revisión entre los elegidos." };
                    tx.Commit();
                }
                return new Transaction { State = TransactionState.Ok, Message = $"Se {accion} {revisados} documentos.", Result = revisados };
            });
        }
    }
}
