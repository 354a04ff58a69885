/*
 * Carries a general budget id and a list of items, each pairing an item id with the monthly value
 * to apply to it.
 */
using System.Collections.Generic;

namespace SelraVia.Areas.Gestion.Models
{
    public class ActualizarItemGeneralViewModel
    {
        public long PresupuestoGeneralId { get; set; }
        public List<ItemParametizar> ItemsParametizar { get; set; }

        public class ItemParametizar {
            public long ItemId { get; set; }
            public decimal ValorMes { get; set; }
        }
    }
}
