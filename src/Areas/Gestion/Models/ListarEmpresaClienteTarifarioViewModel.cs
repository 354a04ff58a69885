/*
 * Display row for a client's rate, pairing the rate name and the whole-number Tarifa with the
 * client's NombreComercial.
 */
using System.Web;


namespace SelraVia.Areas.Gestion.Models
{
    public class ListarEmpresaClienteTarifarioViewModel
    {
        public long Id { get; set; }

        public long EmpresaId { get; set; }

        public long ClienteId { get; set; }

        public string Nombre { get; set; }

        public int Tarifa { get; set; }

        public string NombreComercial { get; set; }
    }
}
