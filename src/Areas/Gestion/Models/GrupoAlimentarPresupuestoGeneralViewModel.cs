using System.Collections.Generic;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para gestionar los datos de alimentar grupo presupuesto general
    /// </summary>
    public class GrupoAlimentarPresupuestoGeneralViewModel
    {
        /// <summary>
        /// Constructor por defecto
        /// </summary>
        public GrupoAlimentarPresupuestoGeneralViewModel()
        {
            this.Items = new List<Item>();
        }

        /// <summary>
        /// Identificador del grupo
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// nombre del grupo
        /// </summary>
        public string Nombre { get; set; }

        public List<Item> Items { get; set; }

        public class Item
        {
            /// <summary>
            /// Identificador del item
            /// </summary>
            public long Id { get; set; }

            /// <summary>
            /// Nombre del item
            /// </summary>
            public string Nombre { get; set; }

            /// <summary>
            /// Valor mes de cada item
            /// </summary>
            public decimal ValorMes { get; set; }

            /// <summary>
            /// porcentaje acumulado del item
            /// </summary>
            public int PorcentajeAcumulado { get; set; }

            /// <summary>
            /// Valores de cada mes
            /// </summary>
            public List<DetalleMes> Meses { get; set; }
        }

        public class DetalleMes
        {
            /// <summary>
            /// Mes.
            /// </summary>
            public int Mes { get; set; }

            /// <summary>
            /// Valor del mes.
            /// </summary>
            public decimal Valor { get; set; }

        }
    }
}
