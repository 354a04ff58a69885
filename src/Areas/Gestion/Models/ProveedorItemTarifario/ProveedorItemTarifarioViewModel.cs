/*
 * Row shape for listing a tariff item: an id, a name and a status flag, with unit value, tariff
 * group and quantity range carried as already-formatted strings rather than ids.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models.ProveedorItemTarifario
{
    public class ProveedorItemTarifarioViewModel
    {
        public long Id { get; set; }

        public string Nombre { get; set; }

        public string ValorUnitario { get; set; }

        public string GrupoTarifario { get; set; }

        public string RangoCantidad { get; set; }

        public bool Estado { get; set; }
    }
}
