/*
 * Stores and reads whole files as rows of the Archivo table, mapping ArchivoModel's File*
 * properties to its columns.
 */
using PPE.Utils;
using SelraVia.Helpers;

namespace BL.General
{
    /// <summary>
    /// Página de pruebas: archivos guardados en la base (tabla Archivo).
    /// </summary>
    public class PruebaBl : BaseBl
    {
        public PruebaBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The content bytes go directly into the Contenido column, and a unique violation returns
        /// the default duplicate message.
        /// </summary>
        public Transaction CrearFile(ArchivoModel archivo) =>
            Guardar("INSERT INTO Archivo (Nombre, TipoContenido, Contenido, Extension) VALUES (@FileName, @FileContentType, @FileContent, @FileType)",
                archivo, "Archivo guardado correctamente.");

        /// <summary>
        /// The aliases rename the Archivo columns back to ArchivoModel property names so Dapper can
        /// map them; an unknown id yields the error Transaction.
        /// </summary>
        public Transaction ConsultarFile<T>(long id) =>
            ConsultarUno<T>("SELECT Id AS FileId, Nombre AS FileName, TipoContenido AS FileContentType, Contenido AS FileContent, Extension AS FileType FROM Archivo WHERE Id = @id", new { id });
    }
}
