namespace SelraVia.Models
{
    /// <summary>
    /// Opción de un campo de autocompletar: el Id del registro, el texto que se muestra y el valor que se escribe.
    /// </summary>
    public class AutoCompletarViewModel
    {
        public long Id { get; set; }
        public string Label { get; set; }
        public string Value { get; set; }
    }
}
