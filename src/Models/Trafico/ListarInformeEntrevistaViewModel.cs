/*
 * One row of the meeting-report listing, flattened for display: every date, time and name is
 * preformatted text, with Id and OtId kept as numbers for the report and its work order.
 */
using SelraVia.Helpers;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Models
{
    public class ListarInformeEntrevistaViewModel
    {
        public long Id { get; set; }
        public long OtId { get; set; }
        public string CodigoOt { get; set; }
        public string Nombre { get; set; }
        public string HoraInicio { get; set; }
        public string HoraFin { get; set; }
        public string TipoInforme { get; set; }
        public string TipoReunion { get; set; }
        public string Motivo { get; set; }
        public string FechaReunion { get; set; }
        public string FechaCreacion { get; set; }
        public string LugarReunion { get; set; }
        public string ElaboradoPor { get; set; }
        public string Estado { get; set; }
    }
}
