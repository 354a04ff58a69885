/*
 * Holds the role models: a listing row, create and edit forms, and a minimal Id-and-status pair
 * for switching a role's state. The create and edit forms take a name of up to 45 characters and
 * one list of permission ids per module. The six lists are split as Parametrizacion, Gestion,
 * Trafico, HorasHombre, Produccion and Reportes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models
{
    /// <summary>
    /// Modelo para pasar roles
    /// </summary>
    public class RolViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public bool Estado { get; set; }
    }

    /// <summary>
    /// Modelo para la vista de creación de roles
    /// </summary>
    public class CrearRolViewModel
    {
        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }

        /// <summary>
        /// Nothing initializes these lists, so each is null until assigned or bound.
        /// </summary>
        public List<long> ListaPermisosParametrizacion { get; set; }
        public List<long> ListaPermisosGestion { get; set; }
        public List<long> ListaPermisosTrafico { get; set; }
        public List<long> ListaPermisosHorasHombre { get; set; }
        public List<long> ListaPermisosProduccion { get; set; }
        public List<long> ListaPermisosReportes { get; set; }
    }

    /// <summary>
    /// Modelo para la vista de edición de roles
    /// </summary>
    public class EditarRolViewModel
    {
        public long Id { get; set; }

        public List<long> ListaPermisosParametrizacion { get; set; }
        public List<long> ListaPermisosGestion { get; set; }
        public List<long> ListaPermisosTrafico { get; set; }
        public List<long> ListaPermisosHorasHombre { get; set; }
        public List<long> ListaPermisosProduccion { get; set; }
        public List<long> ListaPermisosReportes { get; set; }

        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }

        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }

    /// <summary>
    /// Modelo para editar estado del rol
    /// </summary>
    public class CambiarEstadoRolViewModel
    {
        /// <summary>
        /// Unlike the edit form, this model has no validation attributes.
        /// </summary>
        public long Id { get; set; }
        public bool Estado { get; set; }
    }
}
