/*
 * Carries area data for the views of this MVC area. There is a read-only list row, a filter
 * holding only the business unit, and create and edit forms that validate the name. The row
 * reports Estado as text, while the edit form takes it as a boolean.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class AreaViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Estado { get; set; }
        public long UnidadNegocioId { get; set; }
    }

    public class ListarAreaViewModel
    {
        public long UnidadNegocioId { get; set; }
    }

    public class CrearAreaViewModel
    {
        /// <summary>
        /// A name shorter than 5 or longer than 100 characters fails validation; for example, a
        /// 4-character name is rejected.
        /// </summary>
        [Required]
        [StringLength(100, MinimumLength = 5)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }

        [Required]
        public long UnidadNegocioId { get; set; }
    }

    public class EditarAreaViewModel
    {
        [Required]
        public long Id { get; set; }

        [Required]
        public long UnidadNegocioId { get; set; }

        [Required]
        [StringLength(100, MinimumLength = 5)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }

        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }
}
