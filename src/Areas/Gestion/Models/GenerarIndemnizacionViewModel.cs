/*
 * Backs the form that generates an Indemnizacion for one employee of a company. It shows the
 * employee's name, document, business unit and retirement date, all as text, and lets the user
 * pick a business unit id from UnidadesNegocio.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class GenerarIndemnizacionViewModel
    {
        public long EmpresaId { get; set; }
        public long PersonaId { get; set; }
        [Display(Name = "Nombre del empleado")]
        public string NombreCompleto { get; set; }
        public string UnidadNegocio { get; set; }
        public string Documento { get; set; }
        [Display(Name = "Fecha de retiro")]
        public string FechaRetiro { get; set; }
        [Display(Name = "Unidad de negocio")]
        public long UnidadNegocioId { get; set; }
        public List<SelectListItem> UnidadesNegocio { get; set; }
    }
}
