/*
 * Groups a company id, with month and year as text, with a list of payroll rows and the stored
 * file's path and name.
 */
using System.Collections.Generic;

namespace SelraVia.Areas.Gestion.Models
{
    public class CrearNominaViewModel
    {
        public long EmpresaId { get; set; }
        public string Mes { get; set; }
        public string Ano { get; set; }
        public List<DatoNominaViewModel> Datos { get; set; }
        public string RutaArchivo { get; set; }
        public string NombreArchivo { get; set; }
    }
    
}
