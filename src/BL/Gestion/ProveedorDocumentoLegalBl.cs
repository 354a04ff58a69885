/*
 * Keeps a supplier's legal documents. The file is written through ArchivoProveedor, and its path,
 * name, content type and extension are stored in ProveedorDocumentoLegal together with the chosen
 * legal document type. Removal deletes the row first and then the file at the returned path.
 * Documento reads a row's path and metadata and attaches the file content; it is internal static
 * so other classes can use it for tables with the same columns.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Documentos legales de un proveedor: el archivo (imagen o PDF) bajo UploadsPathBase y su tipo de documento legal.
    /// </summary>
    public class ProveedorDocumentoLegalBl : BaseBl
    {
        /// <summary>
        /// Listing SQL shared by both paginated reads; d.Id comes as both Id and DocumentoId.
        /// </summary>
        private const string Listado = @"SELECT d.Id, p.Nit, d.ProveedorId, d.Id AS DocumentoId, t.Nombre AS NombreDocumentoLegal, p.NombreComercial AS NombreProveedor
            FROM ProveedorDocumentoLegal d JOIN Proveedor p ON p.Id = d.ProveedorId JOIN TipoDocumentoLegal t ON t.Id = d.TipoDocumentoLegalId";

        public ProveedorDocumentoLegalBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ConsultarProveedorDocumentoLegal<T>(long proveedorId, RequestDT request) =>
            Paginar<T>(request, Listado + " WHERE d.ProveedorId = @proveedorId", new { proveedorId });

        /// <summary>
        /// Los documentos del proveedor de un anticipo (la página del anticipo pasa su proveedor).
        /// </summary>
        public Transaction ConsultarProveedorDocumentoLegalPorAnticipo<T>(long anticipoId, RequestDT request, long? proveedorId) =>
            Paginar<T>(request, Listado + " WHERE d.ProveedorId = @proveedorId", new { proveedorId });

        public Transaction CrearProveedorDocumentoLegal(long proveedorId, CrearProveedorDocumentoLegalViewModel model) =>
            Ejecutar(c =>
            {
                // The file is stored first because the path it returns goes into the row's Ruta.
                var ruta = ArchivoProveedor.Guardar("Proveedores", model.DocumentoModel);
                // NombreDocumentoLegal carries the TipoDocumentoLegal Id chosen in the form, and
                // the file name, content type and extension come from DocumentoModel.
                c.Execute(@"INSERT INTO ProveedorDocumentoLegal (ProveedorId, TipoDocumentoLegalId, Nombre, TipoContenido, Extension, Ruta)
                    VALUES (@proveedorId, @NombreDocumentoLegal, @FileName, @FileContentType, @FileType, @ruta)",
                    new { proveedorId, model.NombreDocumentoLegal, model.DocumentoModel.FileName, model.DocumentoModel.FileContentType, model.DocumentoModel.FileType, ruta });
                return new Transaction { State = TransactionState.Ok, Message = "Documento cargado correctamente." };
            });

        public Transaction ConsultarDocumento<T>(long id) => Documento<T>("ProveedorDocumentoLegal", id);

        public Transaction RemoverRegistro(long id) =>
            Ejecutar(c =>
            {
                // DELETE with RETURNING Ruta removes the row and fetches its path in one
                // statement; null means no row was deleted, so no file is touched.
                var ruta = c.QueryFirstOrDefault<string>("DELETE FROM ProveedorDocumentoLegal WHERE Id = @id RETURNING Ruta", new { id });
                if (ruta == null)
                    return new Transaction { Message = "El documento no existe." };
                // The file is removed only after its row is gone.
                ArchivoProveedor.Borrar(ruta);
                return new Transaction { State = TransactionState.Ok, Message = "Documento eliminado correctamente." };
            });

        /// <summary>El archivo de un documento (tabla con Nombre, TipoContenido, Extension y Ruta) como ArchivoModel con su contenido.</summary>
        internal static Transaction Documento<T>(string tabla, long id) =>
            Ejecutar(c =>
            {
                // tabla is concatenated into both queries, so it must name a table with Id, Ruta,
                // Nombre, TipoContenido and Extension columns.
                var ruta = c.QueryFirstOrDefault<string>("SELECT Ruta FROM " + tabla + " WHERE Id = @id", new { id });
                // A null path, whether from a missing row or a NULL Ruta, ends here before the
                // metadata query.
                if (ruta == null)
                    return new Transaction { Message = "El documento no existe." };
                // archivo is dynamic so FileContent can be set on any T; T must have that
                // property.
                dynamic archivo = c.QueryFirst<T>("SELECT Id AS FileId, Nombre AS FileName, TipoContenido AS FileContentType, Extension AS FileType FROM " + tabla +
                    " WHERE Id = @id", new { id });
                archivo.FileContent = ArchivoProveedor.Leer(ruta);
                return new Transaction { State = TransactionState.Ok, Result = archivo };
            });
    }
}
