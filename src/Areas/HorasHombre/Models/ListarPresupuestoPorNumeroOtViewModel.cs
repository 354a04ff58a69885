/*
 * Plain data shapes for lookups: a client as an id with a name, a work order row with reference,
 * code and state text, and the company, client and work order ids sent together for a budget
 * lookup.
 */
using System.Web;

namespace SelraVia.Areas.HorasHombre.Models
{
    public class ClientesPorEmpresaViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
    }

    public class OTPorClienteViewModel
    {
        public long Id { get; set; }
        public string Referencia { get; set; }
        public string Codigo { get; set; }
        public string Estado { get; set; }
    }

    public class ListarPresupuestoPorOtViewModel
    {
        public long EmpresaId { get; set;}
        public long ClienteId { get; set; }
        public long OtId { get; set; }
    }
}
