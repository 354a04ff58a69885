using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para gestionar los datos de adicionar item al presupuesto general.
    /// </summary>
    public class AdicionarItemPresupuestoGeneralViewModel
    {
        /// <summary>
        /// Identificador del presupuesto.
        /// </summary>
        public long PresupuestoGeneralId { get; set; }
        /// <summary>
        /// Identificador del item.
        /// </summary>
        public long ItemId { get; set; }
        /// <summary>
        /// Valor mes.
        /// </summary>
        [Display(Name = "Valor Mes")]
        public decimal ValorMes { get; set; }
    }
}
