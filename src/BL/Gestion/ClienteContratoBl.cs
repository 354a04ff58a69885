/*
 * Stores a client's contracts together with an uploaded file. The file is inserted into Archivo
 * first, and its new Id becomes the contract's DocumentoId, both inside one transaction.
 * GuardarArchivo, Documento, Fecha and SinArchivo are internal static, and ClienteDocumentoLegalBl
 * calls them for its own files. Dates arrive as dd/MM/yyyy text parsed by Fecha and leave in the
 * same format through to_char.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models.ClienteContrato;
using SelraVia.Helpers;
using System;
using System.Data;
using System.Globalization;

namespace BL.Gestion
{
    /// <summary>
    /// Contratos de un cliente con su PDF (tabla Archivo).
    /// </summary>
    public class ClienteContratoBl : BaseBl
    {
        public ClienteContratoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Returned as the Message of a Transaction whose State is not set to Ok when no file is
        /// given, both here and in ClienteDocumentoLegalBl.
        /// </summary>
        internal const string SinArchivo = "Debe seleccionar un archivo.";

        /// <summary>
        /// Dapper binds ArchivoModel's FileName, FileContentType, FileContent and FileType to the
        /// Archivo columns, and RETURNING Id yields the new key. It takes the caller's transaction
        /// so the file and the row that points to it are committed together or not at all.
        /// </summary>
        internal static long GuardarArchivo(IDbConnection c, IDbTransaction t, ArchivoModel archivo) =>
            c.ExecuteScalar<long>("INSERT INTO Archivo (Nombre, TipoContenido, Contenido, Extension) VALUES (@FileName, @FileContentType, @FileContent, @FileType) RETURNING Id", archivo, t);

        /// <summary>El archivo {1} de la tabla {0} (columna DocumentoId), con los nombres de ArchivoModel.</summary>
        internal static Transaction Documento<T>(string tabla, long id) =>
            ConsultarUno<T>("SELECT a.Id AS FileId, a.Nombre AS FileName, a.TipoContenido AS FileContentType, a.Contenido AS FileContent, a.Extension AS FileType FROM " +
                tabla + " d JOIN Archivo a ON a.Id = d.DocumentoId WHERE a.Id = @id", new { id });

        /// <summary>
        /// The text must be exactly dd/MM/yyyy in the invariant culture: "01/02/2024" gives 1
        /// February 2024, while null or any other format throws.
        /// </summary>
        internal static DateTime Fecha(string texto) => DateTime.ParseExact(texto, "dd/MM/yyyy", CultureInfo.InvariantCulture);

        /// <summary>
        /// Estado is rendered as the text 'Activo' or 'Inactivo', and FechaFin is aliased
        /// FechaFinalizacion; the contract type must exist because of the inner join.
        /// </summary>
        public Transaction Listar<T>(long id, RequestDT request) =>
            Paginar<T>(request, @"SELECT cc.Id, cc.DocumentoId, c.Nit, c.NombreComercial AS Cliente, cc.Nombre, t.Nombre AS TipoContrato,
                to_char(cc.FechaFirma, 'DD/MM/YYYY') AS FechaFirma, to_char(cc.FechaInicio, 'DD/MM/YYYY') AS FechaInicio,
                to_char(cc.FechaFin, 'DD/MM/YYYY') AS FechaFinalizacion, cc.Valor AS ValorContrato, CASE WHEN cc.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
                FROM ClienteContrato cc JOIN Cliente c ON c.Id = cc.ClienteId JOIN TipoContrato t ON t.Id = cc.TipoContratoId WHERE cc.ClienteId = @id", new { id });

        /// <summary>
        /// A missing file returns before Ejecutar, so no connection or transaction is opened.
        /// </summary>
        public Transaction Crear(RegistroClienteContratoViewModel model) =>
            model.DocumentoModel == null ? new Transaction { Message = SinArchivo } : Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // The file goes in first because the contract row needs its Id as DocumentoId;
                    // if a date then fails to parse, Commit is skipped and the file is not kept.
                    var documentoId = GuardarArchivo(c, t, model.DocumentoModel);
                    c.Execute(@"INSERT INTO ClienteContrato (ClienteId, TipoContratoId, Nombre, FechaFirma, FechaInicio, FechaFin, Valor, Estado, DocumentoId)
                        VALUES (@ClienteId, @TipoContratoId, @Nombre, @FechaFirma, @FechaInicio, @FechaFin, @Valor, @Estado, @documentoId)",
                        new { model.ClienteId, model.TipoContratoId, model.Nombre, FechaFirma = Fecha(model.FechaFirma), FechaInicio = Fecha(model.FechaInicio),
                            FechaFin = Fecha(model.FechaFin), model.Valor, model.Estado, documentoId }, t);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Contrato creado correctamente." };
                }
            });

        /// <summary>
        /// id is the Archivo Id, that is the contract's DocumentoId, because Documento filters on
        /// a.Id and only returns files that some ClienteContrato row points to.
        /// </summary>
        public Transaction ConsultarDocumento<T>(long id) => Documento<T>("ClienteContrato", id);

        /// <summary>
        /// The dates come back as dd/MM/yyyy text, the same format Fecha parses when the form is
        /// sent back to Editar.
        /// </summary>
        public Transaction ConsultarPorId<T>(long id) =>
            ConsultarUno<T>(@"SELECT Id, ClienteId, TipoContratoId, Nombre, to_char(FechaFirma, 'DD/MM/YYYY') AS FechaFirma, to_char(FechaInicio, 'DD/MM/YYYY') AS FechaInicio,
                to_char(FechaFin, 'DD/MM/YYYY') AS FechaFin, Valor, Estado FROM ClienteContrato WHERE Id = @id", new { id });

        /// <summary>
        /// Edita el contrato; con "Reemplazar archivo" guarda el PDF nuevo en su lugar.
        /// </summary>
        public Transaction Editar(EdicionClienteContratoViewModel model) =>
            Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // A new file is stored only when ReemplazarArchivo is set and a file is
                    // present; otherwise documentoId is null and the COALESCE in the UPDATE keeps
                    // the current DocumentoId. For example, with the flag set but no file, the old
                    // document stays.
                    var documentoId = model.ReemplazarArchivo && model.DocumentoModel != null ? GuardarArchivo(c, t, model.DocumentoModel) : (long?)null;
                    var filas = c.Execute(@"UPDATE ClienteContrato SET TipoContratoId = @TipoContratoId, Nombre = @Nombre, FechaFirma = @FechaFirma, FechaInicio = @FechaInicio,
                        FechaFin = @FechaFin, Valor = @Valor, Estado = @Estado, DocumentoId = COALESCE(@documentoId, DocumentoId) WHERE Id = @Id",
                        new { model.Id, model.TipoContratoId, model.Nombre, FechaFirma = Fecha(model.FechaFirma), FechaInicio = Fecha(model.FechaInicio),
                            FechaFin = Fecha(model.FechaFin), model.Valor, model.Estado, documentoId }, t);
                    t.Commit();
                    // Zero affected rows means no contract has that Id.
                    return filas == 0 ? new Transaction { Message = "El registro no existe." }
                        : new Transaction { State = TransactionState.Ok, Message = "Contrato editado correctamente." };
                }
            });
    }
}
