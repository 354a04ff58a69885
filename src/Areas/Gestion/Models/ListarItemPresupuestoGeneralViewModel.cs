namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para gestionar los datos de listar de item-presupuesto-general
    /// </summary>
    public class ListarItemPresupuestoGeneralViewModel
    {
        /// <summary>
        /// Identificador.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// Grupo.
        /// </summary>
        public string Grupo { get; set; }
        /// <summary>
        /// Nombre.
        /// </summary>
        public string Nombre { get; set; }
        /// <summary>
        /// Tipo.
        /// </summary>
        public string Tipo { get; set; }
    }
}
