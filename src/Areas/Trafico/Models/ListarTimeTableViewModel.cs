/*
 * One timetable entry with a user id, an entry id, a title, start and end values, plus type,
 * client, date range and email details, all but the ids held as strings.
 */
using System.Web;

namespace SelraVia.Areas.Trafico.Models
{
    public class ListarTimeTableViewModel
    {
        public long UsuarioId { get; set; }
        public long id { get; set; }
        public string title { get; set; }
        /// <summary>
        /// start and end are plain strings, so their format is set by whoever fills them.
        /// </summary>
        public string start { get; set; }
        public string end { get; set; }
        public string hora_final { get; set; }
        public string ini { get; set; }
        public string Tipo { get; set; }
        public string TipoTarea { get; set; }
        public string Cliente { get; set; }
        public string Finicial { get; set; }
        public string Ffinal { get; set; }
        public string Correo { get; set; }

    }
}
