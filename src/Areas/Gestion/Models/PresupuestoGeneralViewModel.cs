namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para gestionar los datos de presupuesto-general.
    /// </summary>
    public class PresupuestoGeneralViewModel
    {
        /// <summary>
        /// Identificador del presupuesto general.
        /// </summary>
        public long Id { get; set; }
        
        /// <summary>
        /// Empresa.
        /// </summary>
        public string Empresa { get; set; }

        /// <summary>
        /// Año del presupuesto general.
        /// </summary>
        public long Anio { get; set; }

    }
}
