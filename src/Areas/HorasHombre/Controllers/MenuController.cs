/*
 * Renders the menu page of the hours area with no model, only for requests that pass both
 * authorization filters.
 */
using System;
using System.Web;
using System.Web.Mvc;

using SelraVia.Areas.HorasHombre.Models;
using BL.HorasHombre;
using PPE.Utils;

namespace SelraVia.Areas.HorasHombre.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class MenuController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
