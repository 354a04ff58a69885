/*
 * Models for listing a company's taxes: a request that carries only the company id, and one row
 * per assigned tax. In each row the due date, periodicity and status are display strings and the
 * value is a float.
 */
namespace SelraVia.Areas.Gestion.Models
{
    public class ListarEmpresaImpuestosViewModel
    {
        public long EmpresaId { get; set; }
    }

    public class EmpresaImpuestoViewModel
    {
        public long Id { get; set; }
        public long ImpuestoId { get; set; }
        public long EmpresaId { get; set; }
        public string Nombre { get; set; }
        public string FechaVencimiento { get; set; }
        public string Periocidad { get; set; }
        public string Estado { get; set; }
        public float Valor { get; set; }

    }
}
