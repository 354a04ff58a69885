namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para gestionar los datos de eliminar de grupo-presupuesto-general
    /// </summary>
    public class EliminarGrupoPresupuestoGeneralViewModel
    {
        /// <summary>
        /// Identificador.
        /// </summary>
        public long Id { get; set; }
    }
}
