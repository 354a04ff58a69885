/*
 * Form model for creating or editing a tariff item; its data annotations drive MVC model
 * validation, and the two SelectListItem lists carry dropdown options beside the ids they fill.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models.ProveedorItemTarifario
{
    public class RegistroProveedorItemTarifarioViewModel
    {
        /// <summary>
        /// Id and ProveedorId are nullable, so a posted form may omit either.
        /// </summary>
        public long? Id { get; set; }

        public long? ProveedorId { get; set; }

        [Required, Display(Name = "Nombre (*)"), StringLength(100, MinimumLength = 5)]
        public string Nombre { get; set; }

        [Required, Display(Name = "Grupo tarifario (*)")]
        public long GrupoTarifarioId { get; set; }
        public List<SelectListItem> GruposTarifarios { get; set; }

        /// <summary>
        /// Only digits pass, at 1 to 50 characters: "1500" passes, while "15.00" and "-5" fail.
        /// </summary>
        [Required, Display(Name = "Valor unitario (*)"), StringLength(50, MinimumLength = 1)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string ValorUnitario { get; set; }

        [Display(Name = "Rango de cantidad (*)")]
        public long? RangoCantidadId { get; set; }
        public List<SelectListItem> RangoCantidades { get; set; }

        public bool Estado { get; set; }
    }
}
