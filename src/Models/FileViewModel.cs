/*
 * Pairs an id with an in-memory file, and wraps a FileP for AJAX uploads.
 */
using SelraVia.Helpers;
using System.Web;

namespace SelraVia.Models
{
    public class FileViewModel
    {
        public long Id { get; set; }
        public ArchivoModel Archivo { get; set; }
    }

    public class UploadFileAjaxViewModel
    {
        public FileP File { get; set; }
    }
}
