using System.Web;
using System.Web.Mvc;
using System.IO.Compression;
using Newtonsoft.Json;

namespace SelraVia.Areas.Trafico.Controllers
{
    class JsonNetResult : JsonResult
    {
        public string ContentType { get; set; }
        public System.Text.Encoding ContentEncoding { get; set; }
        public object Data { get; set; }
    }
}
