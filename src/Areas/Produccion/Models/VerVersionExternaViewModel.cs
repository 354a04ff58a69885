/*
 * Holds one external version's ids, its consecutive and its creation timestamp as text, plus four
 * name parts that are joined into one display name.
 */
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using SelraVia.Helpers;
using ValidationAttribute = System.ComponentModel.DataAnnotations.ValidationAttribute;

namespace SelraVia.Areas.Produccion.Models
{
    public class VerVersionExternaViewModel
    {
        public long Id { get; set; }
        public long VersionExterna { get; set; }
        public string ConsecutivoVersionExterno { get; set; }
        public string FechaHoraCreacion { get; set; }
        /// <summary>
        /// Nombre is read-only and joins the four parts with single spaces; a null part becomes
        /// empty text, so parts A, null, B and C give "A  B C" with a double space.
        /// </summary>
        public string Nombre => $"{PrimerNombre} {SegundoNombre} {PrimerApellido} {SegundoApellido}";
        public string PrimerNombre { get; set; }
        public string SegundoNombre { get; set; }
        public string PrimerApellido { get; set; }
        public string SegundoApellido { get; set; }
    }
}
