namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model que representa los datos de una persona que no es usuario.
    /// </summary>
    public class PersonaNoUsuarioViewModel
    {
        /// <summary>
        /// Identificador.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// Nombre completo.
        /// </summary>
        public string NombreCompleto { get; set; }
        /// <summary>
        /// Tipo documento.
        /// </summary>
        public string TipoDocumento { get; set; }
        /// <summary>
        /// Documento.
        /// </summary>
        public string Documento { get; set; }
        /// <summary>
        /// Sexo.
        /// </summary>
        public string Sexo { get; set; }
        /// <summary>
        /// Estado.
        /// </summary>
        public string Estado { get; set; }
    }
}
