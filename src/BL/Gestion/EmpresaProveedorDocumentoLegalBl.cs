/*
 * Keeps the legal documents a provider has in a company: a paged listing, an upload that stores
 * the file and records it in EmpresaProveedorDocumentoLegal, and a read that reuses
 * ProveedorDocumentoLegalBl.Documento with this table's name.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Documentos legales de un proveedor en una empresa (el archivo bajo UploadsPathBase).
    /// </summary>
    public class EmpresaProveedorDocumentoLegalBl : BaseBl
    {
        public EmpresaProveedorDocumentoLegalBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// d.Id is returned twice, as Id and as DocumentoId, for the listing row.
        /// </summary>
        public Transaction ConsultarEmpresaProveedorDocumentoLegal<T>(long proveedorId, long empresaId, RequestDT request) =>
            Paginar<T>(request, @"SELECT d.Id, p.Nit, d.Id AS DocumentoId, d.NombreDocumentoLegal, p.NombreComercial AS NombreProveedor
                FROM EmpresaProveedorDocumentoLegal d JOIN Proveedor p ON p.Id = d.ProveedorId WHERE d.ProveedorId = @proveedorId AND d.EmpresaId = @empresaId",
                new { proveedorId, empresaId });

        /// <summary>
        /// EmpresaId comes from the model, while the provider comes from the proveedorId parameter.
        /// </summary>
        public Transaction CrearEmpresaProveedorDocumentoLegal(long proveedorId, CrearEmpresaProveedorDocumentoLegalViewModel model) =>
            Ejecutar(c =>
            {
                // The file is written first because its returned path fills Ruta; FileName,
                // FileContentType and FileType fill Nombre, TipoContenido and Extension.
                var ruta = ArchivoProveedor.Guardar("EmpresaProveedores", model.DocumentoModel);
                c.Execute(@"INSERT INTO EmpresaProveedorDocumentoLegal (EmpresaId, ProveedorId, NombreDocumentoLegal, Nombre, TipoContenido, Extension, Ruta)
                    VALUES (@EmpresaId, @proveedorId, @NombreDocumentoLegal, @FileName, @FileContentType, @FileType, @ruta)",
                    new { model.EmpresaId, proveedorId, model.NombreDocumentoLegal, model.DocumentoModel.FileName, model.DocumentoModel.FileContentType,
                        model.DocumentoModel.FileType, ruta });
                return new Transaction { State = TransactionState.Ok, Message = "Documento cargado correctamente." };
            });

        /// <summary>
        /// Only the table name differs from the provider-level documents, so both use the same
        /// lookup.
        /// </summary>
        public Transaction ConsultarDocumento<T>(long id) => ProveedorDocumentoLegalBl.Documento<T>("EmpresaProveedorDocumentoLegal", id);
    }
}
