/*
 * Exposes the UrlReportService app setting, read once when ReportP is first initialized.
 */
using System.Web;
using System.Configuration;
using System.Web.Configuration;

namespace SelraVia.Helpers
{
    public  class ReportP
    {
        public static string _urlReportService = ConfigurationManager.AppSettings["UrlReportService"];
    }
}
