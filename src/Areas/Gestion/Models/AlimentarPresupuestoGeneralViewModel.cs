using System.Collections.Generic;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para gestionar los datos de alimentar presupuesto-general.
    /// </summary>
    public class AlimentarPresupuestoGeneralViewModel
    {
        /// <summary>
        /// Identificador del presupuesto.
        /// </summary>
        public long PresupuestoGeneralId { get; set; }

        /// <summary>
        /// Año del presupuesto general.
        /// </summary>
        public int Anio { get; set; }

        /// <summary>
        /// Lista de las empresas del presupuesto general
        /// </summary>
        public List<Empresa> Empresas { get; set; }

        /// <summary>
        /// Lista de unidades de negocio del presupuesto general
        /// </summary>
        public List<UnidadNegocio> UnidadesNegocio { get; set; }

        /// <summary>
        /// Holds the percentage one company gets for one item. Porcentaje is an int, so a
        /// fractional share such as 12.5 cannot be stored here.
        /// </summary>
        public class Empresa
        {
            /// <summary>
            /// Identificador de la empresa
            /// </summary>
            public long Id { get; set; }

            /// <summary>
            /// Identificador del item a parametrizar
            /// </summary>
            public long ItemId { get; set; }

            /// <summary>
            /// Valor del porcentaje asignado 
            /// </summary>
            public int Porcentaje { get; set; }
        }

        /// <summary>
        /// Has the same shape as Empresa but for a business unit. Neither list is created in this
        /// class, so both stay null until bound or assigned.
        /// </summary>
        public class UnidadNegocio
        {
            /// <summary>
            /// Identificador de la unidad de negocio
            /// </summary>
            public long Id { get; set; }

            /// <summary>
            /// Identificador del item a parametrizar
            /// </summary>
            public long ItemId { get; set; }

            /// <summary>
            /// Valor del porcentaje asignado 
            /// </summary>
            public int Porcentaje { get; set; }
        }
    }
}
