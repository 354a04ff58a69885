/*
 * Builds the site's root URL from the current request and caches it in a static field.
 */
using PPE.Utils;
using System;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Helpers
{
    public class GeneralP
    {
        /// <summary>
        /// This is set once, from whichever request first touches the class.
        /// </summary>
        public static string _baseUrl = GetBaseUrl();

        public static string GetBaseUrl()
        {
            string baseUrl = HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            return baseUrl;
        }
    }
}
