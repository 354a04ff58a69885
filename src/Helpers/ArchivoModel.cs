/*
 * Holds a file in memory (name, content type, bytes, extension) with a numeric id. Names may be at
 * most 255 characters and content types 100.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Helpers
{
    public class ArchivoModel
    {
        public long FileId { get; set; }

        [StringLength(255)]
        public string FileName { get; set; }

        [StringLength(100)]
        public string FileContentType { get; set; }

        public byte[] FileContent { get; set; }
         public string FileType { get; set; }
    }
}
