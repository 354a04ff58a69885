namespace SelraVia.Areas.Produccion.Models
{
    /// <summary>
    /// One entry in a version history: internal version number, creator name parts and creation
    /// timestamp as a string.
    /// </summary>
    public class VerVersionInternaViewModel
    {
        public long Id { get; set; }
        public long VersionInterna { get; set; }
        public string Nombre
        {
            // Joins the four name parts with single spaces; string.Format turns a null part into
            // an empty string. For example, parts "X", null, "Y", "Z" give "X  Y Z", with a double
            // space.
            get{return string.Format("{0} {1} {2} {3}", PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido);}
        }
        public string PrimerNombre { get; set; }
        public string SegundoNombre { get; set; }
        public string PrimerApellido { get; set; }
        public string SegundoApellido { get; set; }
        public string FechaHoraCreacion { get; set; }
    }
}
