/*
 * Validates an outgoing message: To must be a well-formed address and all three fields are
 * required. UploadImageViewModel binds one posted image.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SelraVia.Models
{
    public class SendMailViewModel
    {
        [Required]
        [EmailAddress]
        public string To { get; set; }

        [Required]
        public string Subject { get; set; }

        [Required]
        public string Message { get; set; }
    }

    public class UploadImageViewModel
    {
        public HttpPostedFileBase Image { get; set; }
    }
}
