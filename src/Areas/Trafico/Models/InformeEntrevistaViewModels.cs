/*
 * Carries only the work-order id for the interview report view.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Models
{
    public class InformeEntrevistaViewModel
    {
        public long OrdenTrabajoId { get; set; }
    }
}
