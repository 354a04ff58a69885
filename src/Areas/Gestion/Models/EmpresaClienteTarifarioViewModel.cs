/*
 * View models for a client's tariffs. One model carries a list row, one is the create form with
 * its dropdown source, one names the tariff whose state changes, and one returns a lookup by id.
 */
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class ListarClienteTarifarioViewModel
    {
        public long Id { get; set; }
        public long ClienteId { get; set; }
        public string Nombre { get; set; }
        public decimal Tarifa { get; set; }
        /// <summary>
        /// The tariff group is already resolved to its display name here. The create form instead
        /// posts the group's numeric id.
        /// </summary>
        public string GrupoTarifario { get; set; }
        public bool Estado { get; set; }
    }
    
    public class CrearClienteTarifarioViewModel
    {
        public long Id { get; set; }
        public long ClienteId { get; set; }

        [Required]
        [Display(Name = "Ingrese el nombre (*)")]
        public string Nombre { get; set; }

        /// <summary>
        /// "{0:C3}" shows the value as currency with three decimals in the current culture, and
        /// also in edit mode. For example, 1234.5 renders as 1,234.500 with the culture's currency
        /// symbol.
        /// </summary>
        [Required]
        [DisplayFormat(ApplyFormatInEditMode = true, DataFormatString = "{0:C3}")]
        [Display(Name = "Ingrese la tarifa (*)")]
        public decimal Tarifa { get; set; }

        [Required]
        [Display(Name = "Grupo tarifario (*)")]
        public long GrupoTarifarioId { get; set; }
        /// <summary>
        /// Dropdown items whose selected value is posted back into GrupoTarifarioId. The model
        /// binder does not repost them, so they must be refilled before the form is shown again.
        /// </summary>
        public System.Collections.Generic.List<SelectListItem> GruposTarifarios { get; set; }
    }

    public class CambiarEstadoClienteTarifarioViewModel
    {
        public long Id { get; set; }
    }

    public class ConsultarClienteTarifarioItemPorIdViewModel
    {
        public long Id { get; set; }
        /// <summary>
        /// Tarifa is a string here, unlike the decimal in the other models, so the value travels
        /// already formatted.
        /// </summary>
        public string Tarifa { get; set; }
    }
}
