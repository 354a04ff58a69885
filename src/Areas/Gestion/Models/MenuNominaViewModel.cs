/*
 * Holds only the company id for the payroll menu.
 */
namespace SelraVia.Areas.Gestion.Models
{
    public class MenuNominaViewModel
    {
        public long EmpresaId { get; set; }
    }
    
}
