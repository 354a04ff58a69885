using System.Collections.Generic;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para gestionar los datos de empresas por presupuesto general
    /// </summary>
    public class EmpresasPresupuestoGeneralViewModel
    {
        /// <summary>
        /// Constructor por defecto
        /// </summary>
        public EmpresasPresupuestoGeneralViewModel()
        {
            // Starts empty so a company with no business units yields an empty list instead of
            // null.
            this.UnidadesNegocio = new List<UnidadNegocio>();
        }

        /// <summary>
        /// Identificador de la empresa
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Nombre de la empresa
        /// </summary>
        public string Nombre { get; set; }
        /// <summary>
        /// Holds the business units shown under this company.
        /// </summary>
        public List<UnidadNegocio> UnidadesNegocio { get; set; }

        /// <summary>
        /// Id here belongs to the business unit itself; the company id is the outer Id.
        /// </summary>
        public class UnidadNegocio
        {
            /// <summary>
            /// Identificador de la unidad de negocio al que pertenece la empresa
            /// </summary>
            public long Id { get; set; }

            /// <summary>
            /// Nombre de la unidad de negocio
            /// </summary>
            public string Nombre { get; set; }
        }
    }
}
