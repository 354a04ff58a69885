/*
 * Pairs a company id with text filter input for client lookups.
 */
using System.Web;

namespace SelraVia.Areas.HorasHombre.Models
{
    public class ListarClientesPorEmpresas
    {
        public long EmpresaId { get; set; }
        public string Filtro { get; set; }
    }
}
