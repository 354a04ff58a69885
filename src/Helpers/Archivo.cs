/*
 * Checks uploaded files against a size limit and a set of allowed content types, then either reads
 * them into an ArchivoModel in memory or writes them to disk. CargarArchivo goes through MapFile,
 * which calls ValidateFile and, on success, copies the bytes, name, content type and extension
 * into a model placed in Transaction.Result. GuardarArchivo calls ValidateFile itself and then
 * SaveFile, and returns the saved physical path as the Result. The public methods do not let
 * exceptions escape: each problem becomes Transaction.Message, and State is set to SUCCESS only on
 * the good path.
 */
using PPE.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;

namespace SelraVia.Helpers
{
    public class Archivo
    {
        /// <summary>
        /// //Para que archivos no son permitidos mapear:
        /// Todos
        /// </summary>
        /// <param name="archivo"></param>
        /// <param name="tiposPermitidos"><![CDATA[Se permiten un tipo: Imagen, Pdf, Word, Excel o Txt. Si no se envia parámetros, toma por defecto todos.]]></param>
        /// <param name="pesoPermitido">Si no se envía parámetro, toma por defecto el tamaño de archivo permitido es de 1Mb.</param>
        /// <returns></returns>
        private static Transaction MapFile(HttpPostedFileBase archivo, List<TipoArchivoPermitido> tiposPermitidos = null, int? pesoPermitido = null)
        {
            Transaction transaccion = new Transaction();
            try
            {
                // Rejects a missing upload or one with zero bytes before any default is applied.
                if (archivo == null || archivo.ContentLength <= 0)
                {
                    transaccion.Message = "Debe seleccionar un archivo.";
                    return transaccion;
                }

                pesoPermitido = pesoPermitido ?? _pesoMaximoPermitido;
                tiposPermitidos = tiposPermitidos ?? new List<TipoArchivoPermitido> { TipoArchivoPermitido.Todos };

                // A failed validation is returned as it is, so its Message reaches the caller
                // unchanged.
                Transaction validacion = ValidateFile(archivo, tiposPermitidos, pesoPermitido);
                if (validacion.State != TransactionState.SUCCESS)
                    return validacion;

                //--------------------------
                //Creación del objeto Archivo
                //--------------------------

                int totalBytes = archivo.ContentLength;
                string contentType = archivo.ContentType;
                byte[] bytes;
                // All ContentLength bytes are read in one call. Disposing the BinaryReader also
                // closes the upload's InputStream, so that stream cannot be read again afterwards.
                using (var reader = new BinaryReader(archivo.InputStream))
                {
                    bytes = reader.ReadBytes(archivo.ContentLength);
                }

                // The extension keeps its leading dot, so "informe.pdf" gives ".pdf". GetFileName
                // drops any directory part the client included in the name.
                string extension = Path.GetExtension(archivo.FileName);
                string fileName = Path.GetFileName(archivo.FileName);

                ArchivoModel archivoModelo = new ArchivoModel
                {
                    FileName = fileName,
                    FileContentType = contentType,
                    FileContent = bytes,
                    FileType = extension
                };

                transaccion.Result = archivoModelo;
                transaccion.State = TransactionState.SUCCESS;
                return transaccion;
            }
            catch (Exception e)
            {
                transaccion.Message = e.Message;
            }

            return transaccion;
        }

        /// <summary>
        /// Returns true when the content type contains any entry of the array as a substring, so
        /// "application/pdf" matches the Pdf list. A null array gives false. A null content type
        /// throws, and ValidateFile's catch turns that into a message.
        /// </summary>
        private static bool SearchTypeFile(string contentType, string[] array)
        {
            return array != null ? array.Any(f => contentType.Contains(f)) : false;
        }

        /// <summary>
        /// Validar archivo a subir.
        /// Para que archivos no son permitidos de validar:
        /// Todos
        /// </summary>
        /// <param name="content"></param>
        /// <param name="tiposPermitidos"><![CDATA[Se permiten un tipo: Imagen, Pdf, Office, Excel o Txt. Si no se envia parámetros, toma por defecto todos.]]></param>
        /// <param name="pesoPermitido">Si no se envía parámetro, toma por defecto el tamaño de archivo permitido es de 1Mb.</param>
        /// <returns></returns>
        private static Transaction ValidateFile(HttpPostedFileBase content, List<TipoArchivoPermitido> tiposPermitidos = null, int? pesoPermitido = null)
        {
            Transaction t = new Transaction();

            try
            {
                if (content == null || content.ContentLength <= 0)
                {
                    t.Message = "Debe seleccionar un archivo.";
                    return t;
                }

                // Applies the same defaults as MapFile, repeated because GuardarArchivo calls this
                // method directly.
                pesoPermitido = pesoPermitido ?? _pesoMaximoPermitido;
                tiposPermitidos = tiposPermitidos ?? new List<TipoArchivoPermitido> { TipoArchivoPermitido.Todos };

                int totalBytes = content.ContentLength;
                string contentType = content.ContentType;

                // A 2,000,000-byte file fails against the default of 1,048,576. With SinLimite
                // (-1) the first test is true but the second is false, so the size is not limited.
                if (totalBytes > pesoPermitido &&
                    pesoPermitido != (int)PesoPermitido.SinLimite)
                {
                    t.Message = string.Format("El tamaño del archivo supera el límite permitido (Límite {0} bytes).", pesoPermitido);
                    return t;
                }

                bool validacionTipoArchivo = tiposPermitidos.Contains(TipoArchivoPermitido.Todos);

                if (!validacionTipoArchivo && tiposPermitidos.Contains(TipoArchivoPermitido.Imagen))
                    validacionTipoArchivo = SearchTypeFile(contentType, _contentTypeImagen);

                if (!validacionTipoArchivo && tiposPermitidos.Contains(TipoArchivoPermitido.Pdf))
                    validacionTipoArchivo = SearchTypeFile(contentType, _contentTypePdf);

                if (!validacionTipoArchivo && tiposPermitidos.Contains(TipoArchivoPermitido.Excel))
                    validacionTipoArchivo = SearchTypeFile(contentType, _contentTypeExcel);

                if (!validacionTipoArchivo && tiposPermitidos.Contains(TipoArchivoPermitido.Word))
                    validacionTipoArchivo = SearchTypeFile(contentType, _contentTypeWord);

                if (!validacionTipoArchivo && tiposPermitidos.Contains(TipoArchivoPermitido.Txt))
                    validacionTipoArchivo = SearchTypeFile(contentType, _contentTypeTxt);

                if (!validacionTipoArchivo)
                {
                    t.Message = "El tipo de archivo no es permitido.";
                    return t;
                }

                t.State = TransactionState.SUCCESS;
                return t;
            }
            catch (Exception e)
            {
                t.Message = e.Message;
            }

            return t;
        }

        private static string SaveFile(HttpPostedFileBase archivo, string carpeta)
        {
            try
            {
                // Uploads are grouped by day under ~/App_Data/Uploads/{carpeta}/{yyyyMMdd}, which
                // is mapped to a physical folder under the application root.
                var carpetaFecha = DateTime.Now.ToString("yyyyMMdd");

                carpeta = string.Format("~/App_Data/Uploads/{0}/{1}", carpeta, carpetaFecha);
                string basePath = HttpContext.Current.Server.MapPath(carpeta);

                // CreateDirectory receives the physical path and does nothing if the folder
                // already exists.
                if (!Directory.Exists(carpeta))
                    Directory.CreateDirectory(basePath);

                // The stored name is the current tick count plus the original extension, so the
                // client's file name is not used on disk. If that name is already taken, a "-v2"
                // suffix is added once before the extension.
                long ticks = DateTime.Now.Ticks;
                string nombreArchivo = string.Format("{0}{1}", ticks, Path.GetExtension(archivo.FileName));

                var pathCompleto = Path.Combine(basePath, nombreArchivo);
                if (System.IO.File.Exists(pathCompleto))
                {
                    nombreArchivo = string.Format("{0}-v2{1}", ticks, Path.GetExtension(archivo.FileName));
                    pathCompleto = Path.Combine(basePath, nombreArchivo);
                }

                archivo.SaveAs(pathCompleto);

                return pathCompleto;
            }
            catch (Exception)
            {
                // The exception is rethrown so that GuardarArchivo records its text in the
                // transaction.
                throw;
            }
        }

        public static Transaction CargarArchivo(HttpPostedFileBase archivo, TipoArchivoPermitido tipoPermitido = TipoArchivoPermitido.Todos, int? pesoPermitido = null)
        {
            // The single allowed type is wrapped in a one-element list so that both overloads
            // share MapFile.
            List<TipoArchivoPermitido> tiposPermitidos = new List<TipoArchivoPermitido>(new TipoArchivoPermitido[] { tipoPermitido });
            Transaction transaccion = MapFile(archivo, tiposPermitidos, pesoPermitido);
            return transaccion;
        }

        /// <summary>
        /// A null list means every type and a null size means the 1,048,576-byte default; MapFile
        /// resolves both.
        /// </summary>
        public static Transaction CargarArchivo(HttpPostedFileBase archivo, List<TipoArchivoPermitido> tiposPermitidos = null, int? pesoPermitido = null)
        {
            return MapFile(archivo, tiposPermitidos, pesoPermitido);
        }

        public static Transaction GuardarArchivo(HttpPostedFileBase archivo, string carpeta, TipoArchivoPermitido tipoPermitido = TipoArchivoPermitido.Todos, int? pesoPermitido = null)
        {
            var t = new Transaction();
            List<TipoArchivoPermitido> tiposPermitidos = new List<TipoArchivoPermitido>(new TipoArchivoPermitido[] { tipoPermitido });

            try
            {
                // Unlike CargarArchivo, this checks and saves the file without reading its bytes
                // into memory, and Result holds the full physical path returned by SaveFile.
                Transaction validacion = ValidateFile(archivo, tiposPermitidos, pesoPermitido);
                if (validacion.State != TransactionState.SUCCESS)
                    return validacion;

                t.Result = SaveFile(archivo, carpeta);
                t.State = TransactionState.SUCCESS;
            }
            catch (Exception e)
            {
                t.Message = e.Message;
            }
            return t;
        }

        #region Atributos

        /// <summary>
        /// Holds the default size limit in bytes, used whenever the caller passes no pesoPermitido.
        /// </summary>
        private static int _pesoMaximoPermitido = (int)PesoPermitido.UnaMegaByte;

        //Image
        private static string[] _contentTypeImagen = new string[] {
			"image/bmp", "image/prs.btif", "image/gif", "image/x-icon",
			"image/jpeg", "image/x-citrix-jpeg", "image/pjpeg", "image/vnd.ms-modi",
			"image/png", "image/x-citrix-png", "image/x-png",
			"image/svg+xml",
			"image/tiff"
		};

        //Pdf
        private static string[] _contentTypePdf = new string[] {
			"application/pdf"
		};

        //Word
        private static string[] _contentTypeWord = new string[] {
			"application/vnd.openxmlformats-officedocument.wordprocessingml.document",
			"application/vnd.openxmlformats-officedocument.wordprocessingml.tem",
			"application/msword", "application/x-mswrite", ""
		};

        //Excel
        private static string[] _contentTypeExcel = new string[] {
			"application/vnd.ms-excel", "application/vnd.ms-excel.sheet.macroenabled.12",
			"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
		};

        //Txt
        private static string[] _contentTypeTxt = new string[] {
			"text/plain"
		};
        #endregion

        /// <summary>
        /// Lists size limits in bytes, cast to int when compared with ContentLength. SinLimite is
        /// the value -1, which ValidateFile treats as no limit.
        /// </summary>
        public enum PesoPermitido
        {
            SinLimite = -1,
            UnKiliByte = 1024,
            UnaMegaByte = 1048576,
            UnaGigaByte = 1073741824
        }

        public enum TipoArchivoPermitido
        {
            Todos,
            Imagen,
            Pdf,
            Word,
            Excel,
            Txt,
            Video,
            Audio,
            Zip,
            Rar
        }
    }
}
