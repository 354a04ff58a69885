namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model que representa los datos de gestionar el estado de una persona.
    /// </summary>
    public class CambiarEstadoPersonaViewModel
    {
        /// <summary>
        /// Identificador.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// Estado.
        /// </summary>
        public bool Estado { get; set; }
    }
}
