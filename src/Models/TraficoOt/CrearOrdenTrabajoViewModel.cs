/*
 * Form model for creating a work order: the user picks company, business unit, client, product,
 * people and sub-product by id, and types a reference and a description. Only the company,
 * business-unit and director dropdown lists are held here, and they start empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Models
{
    public class CrearOrdenTrabajoViewModel
    {
        public CrearOrdenTrabajoViewModel()
        {
            ListaEmpresas = new List<SelectListItem>();
            ListaUnidadNegocio = new List<SelectListItem>();
            ListaDirectores = new List<SelectListItem>();
        }

        [Display(Name = "Empresa (*)")]
        public long EmpresaId { get; set; }
        public List<SelectListItem> ListaEmpresas { get; set; }

        [Display(Name = "Unidad Negocio (*)")]
        public long UnidadNegocioId { get; set; }
        public List<SelectListItem> ListaUnidadNegocio { get; set; }

        /// <summary>
        /// These (*) fields have no Required attribute, but as non-nullable longs an empty value
        /// still fails binding. ProfesionalClienteId and ProductorEjecutivoId are nullable and may
        /// be left blank.
        /// </summary>
        [Display(Name = "Cliente (*)")]
        public long ClienteId { get; set; }

        [Display(Name = "Profesional Cliente")]
        public long? ProfesionalClienteId { get; set; }

        [Display(Name = "Producto (*)")]
        public long ProductoId { get; set; }

        [Display(Name = "Director (*)")]
        public long DirectorId { get; set; }
        public List<SelectListItem> ListaDirectores { get; set; }

        [Display(Name = "Ejecutivo (*)")]
        public long EjecutivoId { get; set; }

        [Display(Name = "Productor Ejecutivo ")]
        public long? ProductorEjecutivoId { get; set; }

        /// <summary>
        /// StringLength caps Referencia at 100 characters and Descripcion at 250. Required also
        /// rejects empty or whitespace-only text.
        /// </summary>
        [Required]
        [StringLength(100)]
        [Display(Name = "Referencia (*)")]
        public string Referencia { get; set; }

        [Required]
        [StringLength(250)]
        [Display(Name = "Descripción (*)")]
        public string Descripcion { get; set; }

        /// <summary>
        /// Nullable, so an empty selection binds to null and the model raises no validation error
        /// for it.
        /// </summary>
        [Display(Name = "SubProducto (*)")]
        public long? SubProductoId { get; set; }
    }
}
