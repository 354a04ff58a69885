/*
 * Stores, lists and removes the documents attached to one employee. Each EmpleadoDocumento row
 * holds both the document's metadata and the file's bytes. Listing and detail read only metadata,
 * while Consultar reads only the file columns for download. Crear and Editar write through Guardar
 * with the shared Duplicado message, and Eliminar passes none.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    public class EmpleadoDocumentoBl : BaseBl
    {
        /// <summary>
        /// Crear and Editar both pass this as their last Guardar argument; Eliminar passes no such
        /// message.
        /// </summary>
        private const string Duplicado = "Ya existe un documento con ese nombre para el empleado.";

        public EmpleadoDocumentoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Only the given employee's documents are listed. Id is selected twice so each row carries
        /// both Id and DocumentoId, and the boolean Estado becomes the text Activo or Inactivo.
        /// </summary>
        public Transaction Listar<T>(long empleadoId, RequestDT request) =>
            Paginar<T>(request, @"SELECT d.Id, d.Id AS DocumentoId, d.Nombre, t.Nombre AS TipoDocumento, CASE WHEN d.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
                FROM EmpleadoDocumento d JOIN TipoDocumentoLegalEmpleado t ON t.Id = d.TipoDocumentoLegalId WHERE d.EmpleadoId = @empleadoId", new { empleadoId });

        /// <summary>
        /// Only metadata is returned, so the file bytes are not read. Id is aliased as both
        /// DocumentoId and DocumentoLegalId.
        /// </summary>
        public Transaction ConsultarDetalle<T>(long id) =>
            ConsultarUno<T>(@"SELECT EmpleadoId, Id AS DocumentoId, Id AS DocumentoLegalId, Estado, Nombre, TipoDocumentoLegalId FROM EmpleadoDocumento WHERE Id = @id", new { id });

        /// <summary>
        /// El archivo guardado del documento, para descargarlo.
        /// </summary>
        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>("SELECT Id AS FileId, NombreArchivo AS FileName, TipoContenido AS FileContentType, Contenido AS FileContent FROM EmpleadoDocumento WHERE Id = @id", new { id });

        /// <summary>
        /// DocumentoModel is read without a null check, so a file must accompany every new
        /// document; its name, content type and bytes fill the three file columns.
        /// </summary>
        public Transaction Crear(CrearEmpleadoDocumentoViewModel model) =>
            Guardar(@"INSERT INTO EmpleadoDocumento (EmpleadoId, Nombre, TipoDocumentoLegalId, NombreArchivo, TipoContenido, Contenido)
                VALUES (@EmpleadoId, @Nombre, @TipoDocumentoLegalId, @FileName, @FileContentType, @FileContent)",
                new { model.EmpleadoId, model.Nombre, model.TipoDocumentoLegalId, model.DocumentoModel.FileName, model.DocumentoModel.FileContentType, model.DocumentoModel.FileContent },
                "Documento creado correctamente.", Duplicado);

        /// <summary>
        /// Edita nombre, tipo y estado; el archivo solo se reemplaza si llega uno nuevo.
        /// </summary>
        public Transaction Editar(EditarEmpleadoDocumentoViewModel model) =>
            Guardar(@"UPDATE EmpleadoDocumento SET Nombre = @Nombre, TipoDocumentoLegalId = @TipoDocumentoLegalId, Estado = @Estado,
                NombreArchivo = COALESCE(@FileName, NombreArchivo), TipoContenido = COALESCE(@FileContentType, TipoContenido),
                Contenido = COALESCE(@FileContent, Contenido) WHERE Id = @DocumentoId",
                new { model.DocumentoId, model.Nombre, model.TipoDocumentoLegalId, model.Estado, model.DocumentoModel?.FileName,
                    model.DocumentoModel?.FileContentType, model.DocumentoModel?.FileContent }, "Documento editado correctamente.", Duplicado);

        public Transaction Eliminar(long id) =>
            Guardar("DELETE FROM EmpleadoDocumento WHERE Id = @id", new { id }, "Documento eliminado correctamente.");
    }
}
