namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model que representa los datos de consultar de una persona.
    /// </summary>
    public class ConsultarPersonaViewModel
    {
        /// <summary>
        /// Identificador.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Foto.
        /// </summary>
        public string Foto { get; set; }
        /// <summary>
        /// Identificador del tipo documento.
        /// </summary>
        public long TipoDocumentoId { get; set; }
        /// <summary>
        /// Primero nombre.
        /// </summary>
        public string PrimerNombre { get; set; }
        /// <summary>
        /// Segundo nombre.
        /// </summary>
        public string SegundoNombre { get; set; }
        /// <summary>
        /// Primer apellido.
        /// </summary>
        public string PrimerApellido { get; set; }
        /// <summary>
        /// Segundo apellido.
        /// </summary>
        public string SegundoApellido { get; set; }
        /// <summary>
        /// Nombre completo.
        /// </summary>
        public string NombreCompleto { get; set; }
        /// <summary>
        /// Identificador del sexo.
        /// </summary>
        public long SexoId { get; set; }
        /// <summary>
        /// Fecha nacimiento.
        /// </summary>
        public string FechaNacimiento { get; set; }
        /// <summary>
        /// Correo.
        /// </summary>
        public string Correo { get; set; }
        /// <summary>
        /// Direcciones.
        /// </summary>
        public string Direcciones { get; set; }
        /// <summary>
        /// Telefonos.
        /// </summary>
        public string Telefonos { get; set; }
        /// <summary>
        /// Celulares.
        /// </summary>
        public string Celulares { get; set; }
        /// <summary>
        /// Identificador del RH.
        /// </summary>
        public long? RHId { get; set; }
        /// <summary>
        /// Identificador del estado civil.
        /// </summary>
        public long? EstadoCivilId { get; set; }
    }
}
