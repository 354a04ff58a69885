/*
 * Holds supplier tariff groups as a list row with Estado as text, and a form whose only validated
 * field is Nombre, required and 5 to 100 characters long.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models.ProveedorGrupoTarifario

{
    public class ProveedorGrupoTarifarioViewModel
    {
        public long Id { get; set; }

        public string Nombre { get; set; }

        public String Estado { get; set; }
    }

    public class RegistroProveedorGrupoTarifarioViewModel
    {
        public long Id { get; set; }

        [Required]
        [Display(Name = "Nombre")]
        [StringLength(100, MinimumLength = 5)]
        public string Nombre { get; set; }

        public bool Estado { get; set; }
    }
}
