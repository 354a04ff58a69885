namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model que representa los datos de una persona.
    /// </summary>
    public class PersonaViewModel
    {
        /// <summary>
        /// Identificador.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// Nombre(s).
        /// </summary>
        public string Nombres => string.Format("{0} {1}", this.PrimerNombre, this.SegundoNombre);
        /// <summary>
        /// Primer nombre.
        /// </summary>
        public string PrimerNombre { get; set; }
        /// <summary>
        /// Segundo nombre.
        /// </summary>
        public string SegundoNombre { get; set; }
        /// <summary>
        /// Appellido(s).
        /// </summary>
        public string Apellidos => string.Format("{0} {1}", this.PrimerApellido, this.SegundoApellido);
        /// <summary>
        /// Primer apellido.
        /// </summary>
        public string PrimerApellido { get; set; }
        /// <summary>
        /// Segundo apellido.
        /// </summary>
        public string SegundoApellido { get; set; }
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
        /// Correo.
        /// </summary>
        public string Correo { get; set; }
        /// <summary>
        /// Estado.
        /// </summary>
        public bool Estado { get; set; }
    }
}
