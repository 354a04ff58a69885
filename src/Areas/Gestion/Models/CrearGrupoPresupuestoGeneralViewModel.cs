using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para gestionar los datos de crear de grupo-presupuesto-general
    /// </summary>
    public class CrearGrupoPresupuestoGeneralViewModel
    {
        /// <summary>
        /// Nombre.
        /// </summary>
        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }
        /// <summary>
        /// Tipo.
        /// </summary>
        [Required]
        [StringLength(45)]
        [Display(Name = "Tipo (*)")]
        public string Tipo { get; set; }
    }
}
