/*
 * Carries only the id of the payroll record to delete.
 */
namespace SelraVia.Areas.Gestion.Models
{
    public class EliminarNominaViewModel
    {
        public long Id { get; set; }
    }
}
