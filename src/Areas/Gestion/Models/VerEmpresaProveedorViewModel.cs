/*
 * Shows a provider record for one company, with most fields as display text. Required validation
 * applies only to the legal name and the payment day. Its company links are held as
 * ListarEmpresasProveedorViewModel rows.
 */
namespace SelraVia.Areas.Gestion.Models {
    using System.Collections.Generic;
    using System.Web;
    using System.ComponentModel.DataAnnotations;

    public class VerEmpresaProveedorViewModel {
        public long Id { get; set; }
        public long EmpresaId { get; set; }
        [Display(Name = "Nombre Comercial")]
        public string NombreComercial { get; set; }
        /// <summary>
        /// NombreLegal must be present and at most 30 characters long.
        /// </summary>
        [Required]
        [MaxLength(30)]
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
        /// <summary>
        /// DiaPago is an int marked Required, and it binds as a whole number.
        /// </summary>
        [Required]
        [Display(Name = "Dia de pago (*)")]
        public int DiaPago { get; set; }
        /// <summary>
        /// Empresas is not created in this model and stays null until assigned.
        /// </summary>
        public List<ListarEmpresasProveedorViewModel> Empresas { get; set; }
    }
}
