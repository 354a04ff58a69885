/*
 * Holds the models for linking a client to a company. One is a form model with the chosen company,
 * its dropdown and a required identifier of up to 45 characters. One is a row model for listing
 * links with their state. One is a small model for switching a link's state by id.
 */
using SelraVia.Areas.Gestion.Models.Validaciones;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class AsociarEmpresaClienteViewModel
    {
        public long ClienteId { get; set; }

        [Display(Name = "Empresa (*)")]
        public long EmpresaId { get; set; }
        public List<SelectListItem> ListaEmpresas { get; set; }

        [Required]
        [MaxLength(45)]
        [Display(Name = "Identificador (*)")]
        public string Identificador { get; set; }
        /// <summary>
        /// Creates the dropdown as an empty list, so a view can render it before any companies are
        /// added.
        /// </summary>
        public AsociarEmpresaClienteViewModel() {
            ListaEmpresas = new List<SelectListItem>();
        }
    }

    public class AsociacionEmpresaClienteViewModel
    {
        public long Id { get; set; }
        public long EmpresaId { get; set; }
        public string Nombre { get; set; }
        public string Identificador { get; set; }
        public bool Estado { get; set; }
    }

    public class CambiarEstadoAsociacionClienteEmpresaViewModel
    {
        public long Id { get; set; }
        public bool Estado { get; set; }
    }
}
