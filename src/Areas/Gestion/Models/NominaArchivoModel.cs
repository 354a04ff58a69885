/*
 * Pairs a payroll file's storage path with its file name.
 */
namespace SelraVia.Areas.Gestion.Models
{
    public class NominaArchivoModel
    {
        public string RutaArchivo { get; set; }
        public string NombreArchivo { get; set; }
    }
}
