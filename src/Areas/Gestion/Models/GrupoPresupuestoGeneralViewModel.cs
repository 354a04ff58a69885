using System.Collections.Generic;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para gestionar los datos de listar el grupo presupuesto general
    /// </summary>
    public class GrupoPresupuestoGeneralViewModel
    {
        /// <summary>
        /// Constructor por defecto
        /// </summary>
        public GrupoPresupuestoGeneralViewModel()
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

            public List<PorcentajeEU> Porcentajes { get; set; }
        }

        public class PorcentajeEU
        {
            /// <summary>
            /// Identificador de la empresa para guardar el porcentaje
            /// </summary>
            public long EmpresaId { get; set; }

            /// <summary>
            /// Identificador de la unidad de negocio para guardar el porcentaje
            /// </summary>
            public long UnidadNegocioId { get; set; }

            /// <summary>
            /// porcentaje de la relacion entre el item y la empresa-unidad de negocio
            /// </summary>
            public float Porcentaje { get; set; }
        }
    }
    
}
