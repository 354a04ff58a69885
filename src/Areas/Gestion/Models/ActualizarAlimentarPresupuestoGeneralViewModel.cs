using System.Collections.Generic;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model que representa los datos de actualizar alimentar presupuesto general.
    /// </summary>
    public class ActualizarAlimentarPresupuestoGeneralViewModel
    {

        /// <summary>
        /// Identifies the general budget whose items receive the monthly values listed in
        /// ItemsAlimentacion.
        /// </summary>
        public long PresupuestoGeneralId { get; set; }

        /// <summary>
        /// Holds one entry per item and month. No constructor creates it, so it stays null unless
        /// bound or assigned.
        /// </summary>
        public List<ItemAlimentacion> ItemsAlimentacion { get; set; }

        /// <summary>
        /// Clase secundaria 
        /// </summary>
        public class ItemAlimentacion
        {
            /// <summary>
            /// Identificador del item
            /// </summary>
            public long ItemId { get; set; }
            /// <summary>
            /// Mes.
            /// </summary>
            public int Mes { get; set; }
            /// <summary>
            /// Valor 
            /// </summary>
            public decimal Valor { get; set; }
        }
    }
}
