using Dapper;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;
using System.Collections.Generic;
using System.Linq;

namespace BL.Produccion
{
    /// <summary>
    /// Envío a revisión de los documentos (facturas de proveedor registradas sobre una orden de compra) a los usuarios elegidos, y su histórico.
    /// </summary>
    public class EnviarDocumentoBl : BaseBl
    {
        /// <summary>Columnas del documento: tipo, número, fecha, hora y fecha de radicación (registro), orden de compra, OT, empresa y cliente.</summary>
        internal const string Columnas = @"f.Id AS DocumentoId, td.Nombre AS Tipo, CAST(f.NumeroDocumento AS text) AS Numero, to_char(f.FechaDocumento, 'DD/MM/YYYY') AS Fecha,
                to_char(f.FechaHoraRegistro, 'HH24:MI') AS Hora, to_char(f.FechaHoraRegistro, 'DD/MM/YYYY') AS Radicado, CAST(o.Id AS text) AS OrdenCompraId,
                ot.Codigo AS OrdenTrabajo, e.NombreComercial AS Empresa, c.NombreComercial AS Cliente";

        internal const string Origen = " " + FacturaProveedorBl.Origen;

        /// <summary>Facturas registradas que no están pendientes de revisión ni aprobadas (las rechazadas pueden enviarse otra vez).</summary>
        private const string PorEnviar = " WHERE f.Estado = 1 AND NOT EXISTS (SELECT 1 FROM DocumentoEnvio de WHERE de.FacturaProveedorId = f.Id AND de.EstadoId IN (2, 3))";

        public EnviarDocumentoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Documentos por enviar, de la orden de compra id (0: de todas), cuyo número contiene parametro.</summary>
        public Transaction ListarDocumento<T>(long id, string parametro, RequestDT request) =>
            Paginar<T>(request, "SELECT " + Columnas + Origen + PorEnviar + @" AND (@id = 0 OR o.Id = @id)
                AND (CAST(@parametro AS text) IS NULL OR CAST(f.NumeroDocumento AS text) LIKE '%' || @parametro || '%')",
                new { id, parametro = string.IsNullOrWhiteSpace(parametro) ? null : parametro.Trim() });

        /// <summary>
        /// Envía los documentos elegidos (o todos los por enviar) a cada usuario elegido; RecordsTotal: los documentos enviados, Result: los correos de los usuarios.
        /// </summary>
        public Transaction EnviarDocumento<T>(EnviarDocumentoViewModel model)
        {
            var t = Ejecutar(c =>
            {
                var usuarios = model.ListaUsuario.ToArray();
                var facturas = model.CheckTodo
                    ? c.Query<long>("SELECT f.Id FROM FacturaProveedor f" + PorEnviar).ToArray()
                    : model.ListaDocumento.Select(d => d.FacturaId).ToArray();
                if (facturas.Length == 0) return new Transaction { Message = "Debe seleccionar al menos un documento." };
                if (usuarios.Length == 0) return new Transaction { Message = "Debe seleccionar al menos un usuario que revise los documentos." };
                using (var tx = c.BeginTransaction())
                {
                    var enviados = c.Query<long>(@"INSERT INTO DocumentoEnvio (FacturaProveedorId, OrdenCompraId, UsuarioEnviaId, UsuarioRecibeId)
                        SELECT f.Id, f.OrdenCompraId, @UsuarioId, u.Id FROM FacturaProveedor f CROSS JOIN Usuario u" + PorEnviar + @"
                            AND f.Id = ANY(@facturas) AND u.Id = ANY(@usuarios) AND u.Estado
                        RETURNING FacturaProveedorId", new { UsuarioId = _sesion.Id, facturas, usuarios }, tx).Distinct().Count();
                    if (enviados == 0) return new Transaction { Message = "Los documentos elegidos ya fueron enviados o no existen." };
                    var correos = c.Query<string>("SELECT p.Correo FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId WHERE u.Id = ANY(@usuarios) AND p.Correo IS NOT NULL",
                        new { usuarios }, tx).ToList();
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = $"Se enviaron {enviados} documentos a revisión.", RecordsTotal = enviados, Result = correos };
                }
            });
            // El controlador manda el correo con Result aun si el envío falla: una lista vacía (sin destinatarios) en vez de null.
            if (t.Result == null) t.Result = new List<string>();
            return t;
        }

        /// <summary>Documentos enviados (de la orden de compra id, 0: todas) con el usuario que los recibe y su estado de revisión.</summary>
        public Transaction ListarHistoricoDocumento<T>(long id, long? estado, RequestDT request) =>
            Paginar<T>(request, "SELECT " + Columnas + @", ea.Nombre AS Estado, de.Observacion, ur.UserName AS UsuarioRecibe,
                    to_char(de.FechaHoraEnvio, 'DD/MM/YYYY') AS FechaEnviada, to_char(de.FechaHoraEnvio, 'HH24:MI') AS HoraEnviada" + Origen + @"
                JOIN DocumentoEnvio de ON de.FacturaProveedorId = f.Id JOIN EstadoAnticipo ea ON ea.Id = de.EstadoId JOIN Usuario ur ON ur.Id = de.UsuarioRecibeId
                WHERE (@id = 0 OR o.Id = @id) AND (CAST(@estado AS bigint) IS NULL OR de.EstadoId = @estado)", new { id, estado });
    }
}
