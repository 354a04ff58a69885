/*
 * Subclasses MVC's JsonResult and redeclares ContentType, ContentEncoding and Data with new, each
 * passing straight through to the base property, so reads and writes hit the same storage.
 */
using System.Web;
using System.Web.Mvc;
using System.IO.Compression;
using Newtonsoft.Json;

namespace SelraVia.Areas.Trafico.Controllers
{
    class JsonNetResult : JsonResult
    {
        public new string ContentType { get { return base.ContentType; } set { base.ContentType = value; } }
        public new System.Text.Encoding ContentEncoding { get { return base.ContentEncoding; } set { base.ContentEncoding = value; } }
        public new object Data { get { return base.Data; } set { base.Data = value; } }
    }
}
