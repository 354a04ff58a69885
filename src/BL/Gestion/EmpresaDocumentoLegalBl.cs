/*
 * Keeps a company's legal documents. Metadata and notification emails go in EmpresaDocumentoLegal,
 * and the file bytes go on disk under the UploadsPathBase folder. Create and edit write the file
 * first through GuardarArchivo and store its relative path in the row. Reads go back through
 * Archivo, which rebuilds an ArchivoModel and loads the bytes from that path. Correos normalizes
 * the email list before it is stored as an array, and the listings show that array as
 * comma-separated text.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Helpers;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web.Hosting;

namespace BL.Gestion
{
    public class EmpresaDocumentoLegalBl : BaseBl
    {
        /// <summary>
        /// Subfolder under UploadsPathBase; each upload goes into a per-day folder beneath it.
        /// </summary>
        private const string Carpeta = "Gestion/EmpresaDocumentoLegal";

        public EmpresaDocumentoLegalBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Carpeta de los archivos subidos (UploadsPathBase).</summary>
        private static string Base() => HostingEnvironment.MapPath(ConfigurationManager.AppSettings["UploadsPathBase"]);

        /// <summary>Guarda el archivo bajo UploadsPathBase y devuelve su ruta relativa a esa carpeta.</summary>
        private static string GuardarArchivo(ArchivoModel archivo)
        {
            // For example, a .pdf upload lands at
            // Gestion/EmpresaDocumentoLegal/<yyyyMMdd>/<ticks>.pdf relative to Base(). That
            // relative path is what ArchivoRuta stores.
            var carpeta = Path.Combine(Carpeta, DateTime.Now.ToString("yyyyMMdd"));
            // CreateDirectory does nothing if the folder already exists, so uploads on the same
            // day share it.
            Directory.CreateDirectory(Path.Combine(Base(), carpeta));
            // The stored file name is the current tick count plus the upload's extension. The
            // original name survives only in the ArchivoNombre column.
            var ruta = Path.Combine(carpeta, DateTime.Now.Ticks + Path.GetExtension(archivo.FileName));
            File.WriteAllBytes(Path.Combine(Base(), ruta), archivo.FileContent);
            return ruta;
        }

        /// <summary>
        /// Drops null and blank entries and trims the rest, so [" x ", "", null] becomes ["x"]. A
        /// null array yields an empty one.
        /// </summary>
        private static string[] Correos(string[] correos) => (correos ?? new string[0]).Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => c.Trim()).ToArray();

        /// <summary>
        /// DocumentoId repeats Id, and NotificarEmail joins the stored Correos array with ", ".
        /// </summary>
        public Transaction ConsultarEmpresaDocumentoLegal<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, "SELECT d.Id, d.EmpresaId, d.Id AS DocumentoId, t.Nombre AS NombreDocumento, to_char(d.FechaVencimiento, 'DD/MM/YYYY') AS FechaVencimiento, " +
                "d.Nombre, CASE WHEN d.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado, array_to_string(d.Correos, ', ') AS NotificarEmail, d.TipoDocumentoLegalEmpresaId AS DocLegalEmpresaId " +
                "FROM EmpresaDocumentoLegal d JOIN TipoDocumentoLegalEmpresa t ON t.Id = d.TipoDocumentoLegalEmpresaId WHERE d.EmpresaId = @empresaId", new { empresaId });

        public Transaction CrearEmpresaDocumentoLegal(long empresaId, CrearEmpresaDocumentoLegalViewModel model) =>
            Ejecutar(c =>
            {
                // The file is written to disk before the INSERT, and its relative path, name and
                // content type go into the row.
                var ruta = GuardarArchivo(model.DocumentoModel);
                c.Execute("INSERT INTO EmpresaDocumentoLegal (EmpresaId, TipoDocumentoLegalEmpresaId, Nombre, FechaVencimiento, Correos, ArchivoNombre, ArchivoTipo, ArchivoRuta) " +
                    "VALUES (@empresaId, @DocLegalEmpresaId, @Nombre, to_date(@FechaVencimiento, 'DD/MM/YYYY'), @correos, @FileName, @FileContentType, @ruta)",
                    new { empresaId, model.DocLegalEmpresaId, model.Nombre, model.FechaVencimiento, correos = Correos(model.Correos), model.DocumentoModel.FileName, model.DocumentoModel.FileContentType, ruta });
                return new Transaction { State = TransactionState.Ok, Message = "Documento legal creado correctamente." };
            });

        /// <summary>
        /// Returns Correos both as the raw array and as joined text.
        /// </summary>
        public Transaction ConsultarDetalle<T>(long id) =>
            ConsultarUno<T>("SELECT Id, EmpresaId, Id AS DocumentoId, Estado, Nombre, to_char(FechaVencimiento, 'DD/MM/YYYY') AS FechaVencimiento, Correos, " +
                "array_to_string(Correos, ', ') AS NotificarEmail, TipoDocumentoLegalEmpresaId AS DocLegalEmpresaId FROM EmpresaDocumentoLegal WHERE Id = @id", new { id });

        /// <summary>Edita los datos del documento; con archivo nuevo, lo reemplaza.</summary>
        public Transaction EditarEmpresaDocumentoLegal(long id, EditarEmpresaDocumentoLegalViewModel model) =>
            Ejecutar(c =>
            {
                var archivo = model.DocumentoModel;
                // With no new file, nombre, tipo and ruta are null, and the COALESCEs keep the
                // stored file columns.
                var ruta = archivo == null ? null : GuardarArchivo(archivo);
                var filas = c.Execute("UPDATE EmpresaDocumentoLegal SET TipoDocumentoLegalEmpresaId = @DocLegalEmpresaId, Nombre = @Nombre, " +
                    "FechaVencimiento = to_date(@FechaVencimiento, 'DD/MM/YYYY'), Correos = @correos, Estado = @Estado, ArchivoNombre = COALESCE(@nombre, ArchivoNombre), " +
                    "ArchivoTipo = COALESCE(@tipo, ArchivoTipo), ArchivoRuta = COALESCE(@ruta, ArchivoRuta) WHERE Id = @id",
                    new { id, model.DocLegalEmpresaId, model.Nombre, model.FechaVencimiento, correos = Correos(model.Correos), model.Estado, nombre = archivo?.FileName, tipo = archivo?.FileContentType, ruta });
                return filas == 0 ? new Transaction { Message = "El registro no existe." } : new Transaction { State = TransactionState.Ok, Message = "Documento legal editado correctamente." };
            });

        /// <summary>
        /// In PostgreSQL, ' - ' || NULL is NULL, so the label is "Tipo - Nombre" when Nombre is set
        /// and just "Tipo" otherwise. Only active documents are listed.
        /// </summary>
        public Transaction ListarOpciones<T>(long empresaId) =>
            ConsultarLista<T>("SELECT CAST(d.Id AS text) AS Value, t.Nombre || COALESCE(' - ' || d.Nombre, '') AS Text FROM EmpresaDocumentoLegal d " +
                "JOIN TipoDocumentoLegalEmpresa t ON t.Id = d.TipoDocumentoLegalEmpresaId WHERE d.EmpresaId = @empresaId AND d.Estado ORDER BY 2", new { empresaId });

        /// <summary>Los archivos de los documentos (para adjuntarlos a un correo).</summary>
        public Transaction ListarArchivos<T>(List<long> documentos) =>
            Ejecutar(c =>
            {
                // A null list becomes an empty array, and Ids with no row are absent from the
                // result. The lowercase keys on each row come from PostgreSQL folding unquoted
                // column names.
                var filas = c.Query("SELECT Id, ArchivoNombre, ArchivoTipo, ArchivoRuta FROM EmpresaDocumentoLegal WHERE Id = ANY(@ids) ORDER BY Id",
                    new { ids = (documentos ?? new List<long>()).ToArray() }).ToList();
                // Reached when the list is empty or none of its Ids exist.
                if (filas.Count == 0) return new Transaction { Message = "Debe seleccionar al menos un documento." };
                return new Transaction { State = TransactionState.Ok, Result = filas.Select(f => Archivo((long)f.id, (string)f.archivonombre, (string)f.archivotipo, (string)f.archivoruta)).ToList() };
            });

        public Transaction ConsultarDocumento<T>(long id) =>
            Ejecutar(c =>
            {
                var f = c.QueryFirstOrDefault("SELECT Id, ArchivoNombre, ArchivoTipo, ArchivoRuta FROM EmpresaDocumentoLegal WHERE Id = @id", new { id });
                return f == null ? new Transaction { Message = "El registro no existe." }
                    : new Transaction { State = TransactionState.Ok, Result = Archivo((long)f.id, f.archivonombre, f.archivotipo, f.archivoruta) };
            });

        /// <summary>
        /// FileContentType falls back to application/octet-stream when none was stored. FileType is
        /// the extension of the stored name, so "acta.pdf" gives ".pdf". The bytes are read from
        /// Base() combined with the stored relative path.
        /// </summary>
        private static ArchivoModel Archivo(long id, string nombre, string tipo, string ruta) => new ArchivoModel
        {
            FileId = id,
            FileName = nombre,
            FileContentType = tipo ?? "application/octet-stream",
            FileType = Path.GetExtension(nombre),
            FileContent = File.ReadAllBytes(Path.Combine(Base(), ruta))
        };
    }
}
