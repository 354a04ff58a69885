/*
 * Stores uploaded files under a configured base path in two stages: uploads are validated by
 * content type and size and saved into a temp folder named by the current date, then later copied
 * into a permanent folder or deleted using the name and date folder returned from the save. It
 * also zips existing files into a dated folder and crops stored images in place. The
 * Transaction-returning methods mostly report problems through Message and set State to Ok only on
 * success, while DeleteTemporaryFile and the private helpers rethrow. All paths are virtual and
 * are mapped through HttpContext.Current, so these methods need a live request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;
using Ionic.Zip;
using PPE.Utils;
using System.Drawing;
using System.Configuration;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace SelraVia.Helpers
{
    public class UploadP
    {
        /// <summary>
        /// Virtual base folder for uploads. Temp paths append "temp/" to it directly, so with
        /// "~/Uploads/" a save lands in "~/Uploads/temp/&lt;yyyyMMdd&gt;".
        /// </summary>
        public static string _pathBase = ConfigurationManager.AppSettings["UploadsPathBase"];
        /// <summary>
        /// Upper size limit in bytes. Convert.ToInt32 turns a missing setting into 0, which lets
        /// only empty files through.
        /// </summary>
        static int _maxAllowedContentLength = Convert.ToInt32(ConfigurationManager.AppSettings["UploadsMaxAllowedContentLength"]);
        /// <summary>
        /// Allowed lists are matched by exact, case-sensitive equality against the browser-reported
        /// ContentType; file contents and extensions are never inspected.
        /// </summary>
        static string[] _contentTypeImage = { "image/bmp", "image/prs.btif", "image/gif", "image/x-icon", "image/jpeg",
                                              "image/x-citrix-jpeg", "image/pjpeg", "image/vnd.ms-modi", "image/png", "image/x-citrix-png", "image/x-png",
                                              "image/svg+xml", "image/tiff" };
        static string[] _contentTypePdf = { "application/pdf"};
        /// <summary>
        /// "application/octet-stream" appears in the Word, Zip and Rar lists, so a file sent with
        /// that generic type passes any of those three checks.
        /// </summary>
        static string[] _contentTypeWord = { "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "application/vnd.openxmlformats-officedocument.wordprocessingml.tem", "application/octet-stream" };
        static string[] _contentTypeExcel = { "application/vnd.ms-excel", "application/vnd.ms-excel.sheet.macroenabled.12" };
        static string[] _contentTypeTxt = { "text/plain" };
        static string[] _contentTypeAudio = { "audio/wave", "audio/wav", "audio/x-wav", "audio/x-pn-wav","audio/webm", "video/webm"
                                              , "audio/ogg", "video/ogg","audio/mpeg","audio/*","application/ogg" };                                             
        static string[] _contentTypeVideo = { "video/webm", "video/ogg" };
        static string[] _contentTypeZip = { ".zip","application/zip", "application/octet-stream" };
        static string[] _contentTypeRar = { "application/x-rar-compressed", "application/octet-stream" };

        /// <summary>
        /// Categories a caller may accept; All skips the content type check entirely.
        /// </summary>
        public enum FileTypes
        {
            All,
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
        #region Methods
        /// <summary>
        /// Agrega un archivo dentro de la carpeta temporal.
        /// </summary> 
        /// <param name="allowedType">Tipo de archivo permitidos</param>
        /// <returns>Retorna una transacción con el archivo guardado</returns> 
        public static Transaction SaveTemporaryFile(HttpPostedFileBase file, FileTypes allowedType = FileTypes.All)
        {
            // Defaults to All, so calling with just a file accepts any type and only the size is
            // checked.
            return SaveTemporaryFile(file, new List<FileTypes> { allowedType });
        }
        /// <summary>
        /// Agrega un archivo dentro de la carpeta temporal.
        /// </summary> 
        /// <param name="allowedTypes">Lista de tipo de los archivos que se pueden cargar</param>
        /// <returns>Retorna una transacción con el archivo guardado</returns> 
        public static Transaction SaveTemporaryFile(HttpPostedFileBase file, List<FileTypes> allowedTypes)
        {
            var transaction = new Transaction();
            try
            {
                // The file is accepted when any listed type matches; an empty list leaves allowed
                // false and rejects every file.
                bool allowed = false;
                foreach (var type in allowedTypes)
                {
                    if (ValidateFileType(file, type))
                    {
                        allowed = true;
                        break;
                    }
                }
                if (allowed == false)
                {
                    transaction.Message = "Este tipo de archivo no esta permitido.";
                    return transaction;
                }
                // Type is checked before size, so a file failing both reports the type message.
                if (ValideFileContentLength(file) == false)
                {
                    transaction.Message = "El tamaño del archivo es superior al permitido.";
                    return transaction;
                }
                // Exceptions from the save, such as disk or path errors, become the Message
                // instead of escaping.
                transaction.Result = SaveTemporaryFile(file);
                transaction.State = TransactionState.Ok;
            }
            catch (Exception ex)
            {
                transaction.Message = ex.Message;
            }
            return transaction;
        }
        /// <summary>
        /// Writes the upload to the dated temp folder and describes it in a FileP whose Path is
        /// only the date folder name, the value CopyTemporaryFile and DeleteTemporaryFile expect as
        /// tempFolder.
        /// </summary>
        private static FileP SaveTemporaryFile(HttpPostedFileBase file)
        {
            FileP image = new FileP();
            try
            {
                int fileSize = file.ContentLength;

                String directory = DateTime.Now.ToString("yyyyMMdd");
                var urlPath = string.Format("{0}temp/{1}", _pathBase, directory);
                var mapPath = HttpContext.Current.Server.MapPath(urlPath);
                // Directory.CreateDirectory does nothing when the folder already exists, so
                // repeated uploads on the same day reuse it.
                if (!Directory.Exists(urlPath))
                    Directory.CreateDirectory(mapPath);

                var uniqueNumber = DateTime.Now.Ticks;
                // GetFileName keeps the extension and drops any client path, so "C:\x\foto.png"
                // with ticks 123 becomes "foto.png-123.png".
                var fileName = string.Format("{0}-{1}{2}", Path.GetFileName(file.FileName), uniqueNumber, Path.GetExtension(file.FileName));


                var fullPath = Path.Combine(mapPath, fileName);
                if (File.Exists(fullPath))
                    fileName = string.Format("{0}-v2{1}", uniqueNumber, Path.GetExtension(file.FileName));
                file.SaveAs(fullPath);

                Byte[] bytes;
                string content;
                using (BinaryReader br = new BinaryReader(file.InputStream))
                {
                    bytes = br.ReadBytes((Int32)file.ContentLength);
                }
                content = string.Format("data:{0};base64,{1}", file.ContentType, Convert.ToBase64String(bytes));
                // Url is built with GenerateContentUrl, which turns the leading ~ of the virtual
                // path into an application-relative URL for the browser.
                image = new FileP()
                {
                    OriginalName = file.FileName,
                    Name = fileName,
                    Path = directory,
                    Size = fileSize,
                    Type = file.ContentType,
                    Url = UrlHelper.GenerateContentUrl(string.Format("{0}/{1}", urlPath, fileName), new HttpContextWrapper(HttpContext.Current))
                };
            }
            catch (Exception)
            {
                throw;
            }
            return image;
        }
        /// <summary>
        /// Returns whether the file's ContentType belongs to the list for allowedType; Video and
        /// any value without a case fall to default and return false.
        /// </summary>
        public static bool ValidateFileType(HttpPostedFileBase file, FileTypes allowedType)
        {
            string contentType = file.ContentType;
            var fileIsAllowed = false;

            switch (allowedType)
            {
                case FileTypes.All:
                    fileIsAllowed = true;
                    break;
                case FileTypes.Imagen:
                    fileIsAllowed = SearchTypeFile(contentType, _contentTypeImage);
                    break;
                case FileTypes.Pdf:
                    fileIsAllowed = SearchTypeFile(contentType, _contentTypePdf);
                    break;
                case FileTypes.Excel:
                    fileIsAllowed = SearchTypeFile(contentType, _contentTypeExcel);
                    break;
                case FileTypes.Word:
                    fileIsAllowed = SearchTypeFile(contentType, _contentTypeWord);
                    break;
                case FileTypes.Txt:
                    fileIsAllowed = SearchTypeFile(contentType, _contentTypeTxt);
                    break;
                case FileTypes.Audio:
                    fileIsAllowed = SearchTypeFile(contentType, _contentTypeAudio);
                    break;
                case FileTypes.Rar:
                    fileIsAllowed = SearchTypeFile(contentType, _contentTypeRar);
                    break;
                case FileTypes.Zip:
                    fileIsAllowed = SearchTypeFile(contentType, _contentTypeZip);
                    break;
                default:
                    break;
            }
            return fileIsAllowed;
        }
        private static bool SearchTypeFile(string contentType, string[] array)
        {
            // A null ContentType matches no entry, since the lists hold no null.
            return array != null && Array.Exists(array, element => element == contentType);
        }
        /// <summary>
        /// Inclusive limit: with a limit of 1048576, a file of exactly 1048576 bytes passes and one
        /// byte more fails.
        /// </summary>
        public static bool ValideFileContentLength(HttpPostedFileBase file)
        {
            int fileSize = file.ContentLength;
            return fileSize <= _maxAllowedContentLength;
        }
        /// <summary>
        /// Copies, not moves, a temp file into "{_pathBase}/{newFolder}/{yyyyMMdd}"; the temp file
        /// stays until DeleteTemporaryFile removes it. A missing temp file returns a Message with
        /// State not Ok.
        /// </summary>
        public static Transaction CopyTemporaryFile(string name, string tempFolder, string newFolder)
        {
            var transaction = new Transaction();
            try
            {
                // Rebuilds the temp location exactly as the save did, so tempFolder must be the
                // date folder from FileP.Path and name must be FileP.Name.
                var tempUrlPath = string.Format("{0}temp/{1}", _pathBase, tempFolder);
                var tempMapPath = HttpContext.Current.Server.MapPath(tempUrlPath);
                var tempFullPath = Path.Combine(tempMapPath, name);
                if (File.Exists(tempFullPath) == false)
                {
                    transaction.Message = "No se encontro el archivo temporal " + name;
                    return transaction;
                }

                String newfolderDate = DateTime.Now.ToString("yyyyMMdd");
                var newFolderUrlPath = string.Format("{0}/{1}/{2}", _pathBase, newFolder, newfolderDate);
                var newFolderMapPath = HttpContext.Current.Server.MapPath(newFolderUrlPath);
                if (!Directory.Exists(newFolderUrlPath))
                    Directory.CreateDirectory(newFolderMapPath);

                var newFullPath = Path.Combine(newFolderMapPath, name);
                // On a name clash the copy is renamed with the current ticks, e.g. "a.pdf" with
                // ticks 123 becomes "a.pdf123.pdf".
                if (File.Exists(newFullPath))
                {
                    var uniqueNumber = DateTime.Now.Ticks;
                    name = string.Format("{0}{1}{2}", Path.GetFileName(name), uniqueNumber, Path.GetExtension(name));
                    newFullPath = Path.Combine(newFolderMapPath, name);
                    if (File.Exists(newFullPath))
                        name = string.Format("{0}-v2{1}", uniqueNumber, Path.GetExtension(name));
                }
                // File.Copy does not overwrite, so an existing target throws and the catch returns
                // its message.
                File.Copy(tempFullPath, newFullPath);
                // Result Path is the virtual path of the copy including its name, unlike the
                // date-only Path from a temp save.
                transaction.Result = new FileP() { Path = string.Format("{0}/{1}", newFolderUrlPath, name), Name = name };
                transaction.State = TransactionState.Ok;
            }
            catch (Exception ex)
            {
                transaction.Message = ex.Message;
            }
            return transaction;
        }
        /// <summary>
        /// A missing file returns without a Message and without setting State to Ok; errors from
        /// File.Delete are rethrown rather than reported, unlike the other Transaction methods.
        /// </summary>
        public static Transaction DeleteTemporaryFile(string name, string tempFolder)
        {
            var transaction = new Transaction();
            try
            {
                var tempUrlPath = string.Format("{0}temp/{1}", _pathBase, tempFolder);
                var tempMapPath = HttpContext.Current.Server.MapPath(tempUrlPath);
                var tempFullPath = Path.Combine(tempMapPath, name);
                if (File.Exists(tempFullPath) == false)
                    return transaction;

                File.Delete(tempFullPath);
                transaction.State = TransactionState.Ok;
            }
            catch (Exception)
            {
                throw;
            }
            return transaction;
        }
        /// <summary>
        /// Single-file form; fileName is passed on, where it only becomes the OriginalName of the
        /// result.
        /// </summary>
        public static Transaction GenerateZip(string filePath, string folderPath, string fileName)
        {
            var transaction = new Transaction();
            try
            {
                var filesPath = new List<string> { filePath };
                transaction.Result = GenerateFileZip(filesPath, folderPath, fileName);
                transaction.State = TransactionState.Ok;
            }
            catch (Exception ex)
            {
                transaction.Message = ex.Message;
            }
            return transaction;
        }
        /// <summary>
        /// Wraps GenerateFileZip; any exception from building or saving the archive is turned into
        /// the Message.
        /// </summary>
        public static Transaction GenerateZip(List<string> filesPath, string folderPath, string fileName = null)
        {
            var transaction = new Transaction();
            try
            {
                transaction.Result = GenerateFileZip(filesPath, folderPath, fileName);
                transaction.State = TransactionState.Ok;
            }
            catch (Exception ex)
            {
                transaction.Message = ex.Message;
            }
            return transaction;
        }
        /// <summary>
        /// Zips the given virtual paths into a new archive named by the current ticks, e.g.
        /// "123.zip", or "123-v2.zip" on a clash, inside "{_pathBase}/{folderPath}/{yyyyMMdd}". The
        /// result carries the physical path in Path and the browser URL in Url.
        /// </summary>
        private static FileP GenerateFileZip(List<string> files, string folderPath, string fileName)
        {
            try
            {
                var newFolderMapPath = HttpContext.Current.Server.MapPath(folderPath);

                String newfolderDate = DateTime.Now.ToString("yyyyMMdd");
                var newFolderUrlPath = string.Format("{0}/{1}/{2}", _pathBase, folderPath, newfolderDate);
                var newFolderMapPathDate = HttpContext.Current.Server.MapPath(newFolderUrlPath);
                if (!Directory.Exists(newFolderUrlPath))
                    Directory.CreateDirectory(newFolderMapPathDate);

                var uniqueNumber = DateTime.Now.Ticks;
                var name = string.Format("{0}.zip", uniqueNumber);
                var newFullPath = Path.Combine(newFolderMapPathDate, name);
                if (File.Exists(newFullPath))
                {
                    name = string.Format("{0}-v2.zip", uniqueNumber);
                    newFullPath = Path.Combine(newFolderMapPathDate, name);
                }
                // Sources are mapped to physical paths first, so callers pass virtual paths such
                // as "~/Uploads/a.pdf".
                files = files.Select(x => HttpContext.Current.Server.MapPath(x)).ToList();
                using (ZipFile zip = new ZipFile())
                {
                    // The empty directoryPathInArchive puts every file at the root of the archive,
                    // without its source folders.
                    zip.AddFiles(files, "");
                    zip.Save(newFullPath);
                }
                var data = new FileP()
                {
                    OriginalName = fileName,
                    Path = newFullPath,
                    Name = name,
                    Url = UrlHelper.GenerateContentUrl(string.Format("{0}/{1}", newFolderUrlPath, name), new HttpContextWrapper(HttpContext.Current))
                };
                return data;
            }
            catch (Exception)
            {

                throw;
            }

        }
        /// <summary>
        /// Crops the stored image named by Image.Url and overwrites that same file with the
        /// re-encoded result; Result is the physical path. Coordinates are rounded by
        /// Convert.ToInt32, which rounds halves to even, so 10.5 becomes 10 and 11.5 becomes 12.
        /// </summary>
        public static Transaction ImageCrop(ImageCropP imageCropP)
        {
            var transaction = new Transaction();
            try
            {
                var bytes = System.IO.File.ReadAllBytes(HttpContext.Current.Server.MapPath(imageCropP.Image.Url));
                var bytesCrop = CropImage(bytes, Convert.ToInt32(imageCropP.DataCrop.x), Convert.ToInt32(imageCropP.DataCrop.y), Convert.ToInt32(imageCropP.DataCrop.width), Convert.ToInt32(imageCropP.DataCrop.height));
                var urlImage = "";
                try
                {
                    var fullPath = HttpContext.Current.Server.MapPath(imageCropP.Image.Url);
                    var fileName = System.IO.Path.GetFileName(fullPath);
                    // File.Create truncates the original, so the uncropped image is gone once this
                    // write starts.
                    using (var fileStream = System.IO.File.Create(fullPath))
                    {
                        fileStream.Write(bytesCrop, 0, bytesCrop.Length);
                    }
                    urlImage = fullPath;
                }
                catch (Exception)
                {
                    throw;
                }

                transaction.Result = urlImage;
                transaction.State = TransactionState.Ok;
            }
            catch (Exception ex)
            {
                transaction.Message = ex.Message;
            }
            return transaction;
        }
        private static byte[] CropImage(byte[] content, int x, int y, int width, int height)
        {
            using (var memoryStream = new MemoryStream(content))
            {
                return CropImage(memoryStream, x, y, width, height);
            }
        }
        /// <summary>
        /// Copies the source pixels inside (x, y, width, height) onto a new bitmap of that size at
        /// its origin. Parts of the rectangle outside the source stay empty, and a zero or negative
        /// width or height makes the Bitmap constructor throw.
        /// </summary>
        private static byte[] CropImage(Stream content, int x, int y, int width, int height)
        {
            using (var bitmap = new Bitmap(content))
            {
                var wt = Convert.ToDouble(bitmap.Size.Width);
                var ht = Convert.ToDouble(bitmap.Size.Height);
                var cropRectangle = new Rectangle(x, y, width, height);
                using (var croppedBitmap = new Bitmap(cropRectangle.Width, cropRectangle.Height))
                {
                    using (var g = Graphics.FromImage(croppedBitmap))
                    {
                        // Source and destination rectangles have the same size, so the pixels are
                        // copied one to one rather than scaled.
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.SmoothingMode = SmoothingMode.HighQuality;
                        g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        g.CompositingQuality = CompositingQuality.HighQuality;
                        g.DrawImage(bitmap, new Rectangle(0, 0, cropRectangle.Width, cropRectangle.Height), cropRectangle, GraphicsUnit.Pixel);
                        return GetBitmapBytes(croppedBitmap);
                    }
                }
            }
        }
        /// <summary>
        /// Encodes the bitmap with the codec at that fixed position in the installed encoder list
        /// at quality 100, then copies the whole stream into a byte array.
        /// </summary>
        private static byte[] GetBitmapBytes(Bitmap source)
        {
            ImageCodecInfo jpgEncoder = ImageCodecInfo.GetImageEncoders()[4];
            // Create an EncoderParameters object.
            System.Drawing.Imaging.EncoderParameters myEncoderParameters = new System.Drawing.Imaging.EncoderParameters(1);
            myEncoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
            using (var stream = new MemoryStream())
            {
                source.Save(stream, jpgEncoder, myEncoderParameters);
                var bytes = new byte[stream.Length];
                // Save leaves the position at the end of the stream, so it must be rewound or Read
                // would return no bytes.
                stream.Seek(0, SeekOrigin.Begin);
                stream.Read(bytes, 0, (int)stream.Length);
                return bytes;
            }
        }
        #endregion
    }
    /// <summary>
    /// Describes one stored file. Path differs by producer: the date folder name from a temp save,
    /// the virtual path from CopyTemporaryFile, and the physical path from GenerateFileZip.
    /// </summary>
    public class FileP
    {
        /// <summary>
        /// Obtiene o estable el nombre original
        /// </summary> 
        public string OriginalName { get; set; }
        /// <summary>
        /// Obtiene o estable el nombre del archivo de donde se guardo
        /// </summary> 
        public string Name { get; set; }
        /// <summary>
        /// Obtiene o estable la ruta del archivo
        /// </summary> 
        public string Path { get; set; }
        /// <summary>
        /// Obtiene o estable el archivo en base 64
        /// </summary> 
        public string File { get; set; }
        /// <summary>
        /// Obtiene o estable el tamaño del archivo
        /// </summary> 
        public int Size { get; set; }
        /// <summary>
        /// Obtiene o estable el tipo del archivo
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// Obtiene o estable la url del archivo
        /// </summary> 
        public string Url { get; set; }
    }
    /// <summary>
    /// Crop request: which stored image to crop and the rectangle to keep.
    /// </summary>
    public class ImageCropP
    {
        public FileP Image { get; set; }
        public DataCropP DataCrop { get; set; }
        /// <summary>
        /// Rectangle in pixels of the stored image; the floats are rounded to int before cropping.
        /// </summary>
        public class DataCropP
        {
            public float x { get; set; }
            public float y { get; set; }
            public float height { get; set; }
            public float width { get; set; }
        }
    }
}
