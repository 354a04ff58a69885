/*
 * Read-only view of a supplier. Country, department and city appear as names in Pais, Departamento
 * and Ciudad, and linked companies come as AsociarEmpresaProveedorViewModel rows. The Display
 * attributes set the labels. Only NombreLegal carries validation attributes, and they apply only
 * when this model is bound and validated.
 */
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class VerProveedorViewModel
    {
        public long Id { get; set; }

        [Display(Name = "Nombre Comercial")]
        public string NombreComercial { get; set; }

        [Required]
        [MaxLength(200)]
        [Display(Name = "Nombre Legal (*)")]
        public string NombreLegal { get; set; }

        [Display(Name = "Nit")]
        public string Nit { get; set; }

        [Display(Name = "Dirección")]
        public string Direccion { get; set; }

        [Display(Name = "Teléfono")]
        public string Telefono { get; set; }

        [Display(Name = "Correo")]
        public string Correo { get; set; }

        [Display(Name = "Pais")]
        public string Pais { get; set; }

        [Display(Name = "Departamento")]
        public string Departamento { get; set; }

        [Display(Name = "Ciudad")]
        public string Ciudad { get; set; }

        [Display(Name = "Fecha de constitución (*)")]
        public string FechaConstitucion { get; set; }

        [Display(Name = "Correo electrónico del gerente (*)")]
        public string CorreoGerente { get; set; }

        /// <summary>
        /// Empresas is not initialized here, so a view gets null when no companies were assigned.
        /// </summary>
        public List<AsociarEmpresaProveedorViewModel> Empresas { get; set; }
    }
}
