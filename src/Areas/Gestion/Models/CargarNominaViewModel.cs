/*
 * Defines two payroll models: CargarNominaViewModel is the upload form with a company id, month
 * and year kept as text, and the posted payroll file, all marked Required; DatoNominaViewModel
 * holds one payroll row, keyed by a document string, with decimal amounts and a whole count of
 * vacation days.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SelraVia.Areas.Gestion.Models
{
    public class DatoNominaViewModel
    {
        public string Documento { get; set; }
        public decimal SalarioBase { get; set; }
        public decimal BeneficioNoPrestacional { get; set; }
        public decimal BonoAlimentacion { get; set; }
        public decimal Otros { get; set; }
        public decimal Liquidacion { get; set; }
        public decimal Indemnizacion { get; set; }
        public int DiasVacaciones { get; set; }
    }
    public class CargarNominaViewModel
    {
        [Required]
        public long EmpresaId { get; set; }
        /// <summary>
        /// The month is kept as text and given the Fecha attribute with the "MM" pattern, while the
        /// year below gets "yyyy".
        /// </summary>
        [Required]
        [Display(Name = "Mes (*)")]
        [Helpers.Fecha("MM")]
        public string Mes { get; set; }
        [Required]
        [Display(Name = "Año (*)")]
        [Helpers.Fecha("yyyy")]
        public string Ano { get; set; }
        [Required]
        [Display(Name = "Nomina (*)")]
        public HttpPostedFileBase Nomina { get; set; }
    }    
}
