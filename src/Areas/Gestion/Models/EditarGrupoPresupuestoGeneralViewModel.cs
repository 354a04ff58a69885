using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para gestionar los datos de editar de grupo-presupuesto-general
    /// </summary>
    public class EditarGrupoPresupuestoGeneralViewModel
    {
        /// <summary>
        /// Identificador.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// Nombre.
        /// </summary>
        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }
    }
}
