/*
 * Holds a company id for listing payrolls, plus each payroll's id, with its year and month as
 * text.
 */
namespace SelraVia.Areas.Gestion.Models
{
    public class ListarNominaViewModel
    {
        public long EmpresaId { get; set; }
    }
    public class NominaViewModel
    {
        public long Id { get; set; }
        public string Ano { get; set; }
        public string Mes { get; set; }
    }
}
