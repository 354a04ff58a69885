using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para gestionar los datos de crear de item-presupuesto-general
    /// </summary>
    public class CrearItemPresupuestoGeneralViewModel
    {
        /// <summary>
        /// Constructor por defecto.
        /// </summary>
        public CrearItemPresupuestoGeneralViewModel()
        {
            // Starts empty so the group dropdown has a list even before groups are added. It only
            // becomes null if a caller assigns null.
            this.ListaGrupos = new List<SelectListItem>();
        }
        /// <summary>
        /// Identificador del grupo.
        /// </summary>
        [Required]
        [Display(Name = "Grupo (*)")]
        public long GrupoId { get; set; }
        /// <summary>
        /// Lista de grupos.
        /// </summary>
        public List<SelectListItem> ListaGrupos { get; set; }
        /// <summary>
        /// Nombre.
        /// </summary>
        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }
    }
}
