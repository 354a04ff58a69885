/*
 * Manages a client's legal documents, each pointing to one Archivo row, and uses
 * ClienteContratoBl's file helpers for storing, reading and checking files. Crear saves the file
 * and then the document row in one transaction. RemoverRegistro deletes both the row and its file
 * in a single statement.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models.ClienteDocumentoLegal;

namespace BL.Gestion
{
    /// <summary>
    /// Documentos legales de un cliente con su archivo (tabla Archivo).
    /// </summary>
    public class ClienteDocumentoLegalBl : BaseBl
    {
        public ClienteDocumentoLegalBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The inner join to Archivo supplies the stored file name as NombreDocumento, so a
        /// document whose file row is missing is not listed.
        /// </summary>
        public Transaction ListarPorCliente<T>(long id, RequestDT request) =>
            Paginar<T>(request, @"SELECT d.Id, d.DocumentoId, a.Nombre AS NombreDocumento, c.NombreComercial AS Cliente, c.Nit, t.Nombre AS TipoDocumento,
                CASE WHEN d.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
                FROM ClienteDocumentoLegal d JOIN Cliente c ON c.Id = d.ClienteId JOIN TipoDocumentoLegal t ON t.Id = d.TipoDocumentoLegalId
                JOIN Archivo a ON a.Id = d.DocumentoId WHERE d.ClienteId = @id", new { id });

        /// <summary>
        /// id is the Archivo Id; a file is returned only if some ClienteDocumentoLegal row points
        /// to it.
        /// </summary>
        public Transaction ConsultarDocumento<T>(long id) => ClienteContratoBl.Documento<T>("ClienteDocumentoLegal", id);

        public Transaction Crear(RegistroClienteDocumentoLegalViewModel model) =>
            model.DocumentoModel == null ? new Transaction { Message = ClienteContratoBl.SinArchivo } : Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // The file is inserted first on the same transaction so its Id can fill
                    // DocumentoId.
                    var documentoId = ClienteContratoBl.GuardarArchivo(c, t, model.DocumentoModel);
                    // The model's TipoDocumentoId is stored in the TipoDocumentoLegalId column.
                    c.Execute("INSERT INTO ClienteDocumentoLegal (ClienteId, TipoDocumentoLegalId, DocumentoId, Estado) VALUES (@ClienteId, @TipoDocumentoId, @documentoId, @Estado)",
                        new { model.ClienteId, model.TipoDocumentoId, documentoId, model.Estado }, t);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Documento cargado correctamente." };
                }
            });

        /// <summary>Elimina el documento y su archivo.</summary>
        public Transaction RemoverRegistro(long id) =>
            Guardar(@"WITH d AS (DELETE FROM ClienteDocumentoLegal WHERE Id = @id RETURNING DocumentoId)
                DELETE FROM Archivo WHERE Id IN (SELECT DocumentoId FROM d)", new { id }, "Documento eliminado correctamente.");
    }
}
