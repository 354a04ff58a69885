/*
 * A flat row for the Indemnizacion listing. Besides the record and company ids, it holds employee,
 * contract and amount fields, all as strings. Values such as dates, salary and ValorIndemnizacion
 * therefore reach the view already formatted.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;
using SelraVia.Helpers;

namespace SelraVia.Areas.Gestion.Models
{
    public class IndemnizacionViewModel
    {
        public long Id { get; set; }
        public long EmpresaId { get; set; }
        public string UnidadNegocio { get; set; }
        public string TipoDocumento { get; set; }
        public string Documento { get; set; }
        public string NombreCompleto { get; set; }
        public string Cargo { get; set; }
        public string FechaIngreso { get; set; }
        public string FechaRetiro { get; set; }
        public string TipoContrato { get; set; }
        public string SalarioBase { get; set; }
        public string BeneficiosNoPrestacionales { get; set; }
        public string Otros { get; set; }
        public string ValorIndemnizacion { get; set; }        
    }
}
