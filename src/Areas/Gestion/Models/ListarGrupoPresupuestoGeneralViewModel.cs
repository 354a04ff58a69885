namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para gestionar los datos de listar de grupo-presupuesto-general
    /// </summary> 
    public class ListarGrupoPresupuestoGeneralViewModel
    {
        /// <summary>
        /// Identificador.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// Nombre.
        /// </summary>
        public string Nombre { get; set; }
    }
}
