/*
 * Edit form for an existing supplier, with the same fields and rules as the create form plus the
 * Id of the record. Its constructor sets the three location option lists to empty lists, and
 * Empresas stays null until set. The two small classes after it carry, first, a link Id with an
 * Estado flag and, second, an association id with a Dias value.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class EditarProveedorViewModel
    {
        public EditarProveedorViewModel()
        {
            ListaPaises = new List<SelectListItem>();
            ListaDepartamentos = new List<SelectListItem>();
            ListaCiudades = new List<SelectListItem>();
        }

        [Required]
        [Display(Name = "Nombre Comercial (*)")]
        public string NombreComercial { get; set; }

        public long Id { get; set; }

        [Required]
        [MaxLength(200)]
        [Display(Name = "Nombre Legal (*)")]
        public string NombreLegal { get; set; }

        /// <summary>
        /// Same pattern as the create form: 4 to 11 digits, a hyphen and one digit. For example,
        /// 900123-4 passes and 900123 fails.
        /// </summary>
        [Required]
        [RegularExpression(@"^\d{4,11}-\d$", ErrorMessage="El campo Documento debe tener el formato de 4 dígitos xxxx-x Hasta 11 dígitos xxxxxxxxxxx-x")]
        [Display(Name = "Documento (*)")]
        public string Nit { get; set; }

        [Required]
        [Display(Name = "País (*)")]
        public long ParPaisId { get; set; }
        public IEnumerable<SelectListItem> ListaPaises { get; set; }

        [Required]
        [Display(Name = "Departamento (*)")]
        public long ParDepartamentoId { get; set; }
        public IEnumerable<SelectListItem> ListaDepartamentos { get; set; }

        [Required]
        [Display(Name = "Ciudad (*)")]
        public long ParCiudadId { get; set; }
        public IEnumerable<SelectListItem> ListaCiudades { get; set; }

        [Required]
        [MaxLength(100)]
        [Display(Name = "Dirección (*)")]
        public string Direccion { get; set; }

        [Required]
        [MaxLength(100)]
        [Display(Name = "Teléfono (*)")]
        public string Telefono { get; set; }

        [Required]
        [EmailAddress]
        [MaxLength(100)]
        [Display(Name = "Correo electrónico (*)")]
        public string Correo { get; set; }

        public List<AsociarEmpresaProveedorViewModel> Empresas { get; set; }

        [Required]
        [Display(Name = "Fecha de constitución (*)")]
        public string FechaConstitucion { get; set; }

        [Required]
        [EmailAddress]
        [MaxLength(100)]
        [Display(Name = "Correo electrónico del gerente (*)")]
        public string CorreoGerente { get; set; }
    }

    /// <summary>
    /// Estado is a bool, so an absent value binds as false rather than failing.
    /// </summary>
    public class CambiarEstadoAsociacionViewModel
    {
        public long Id { get; set; }

        public bool Estado { get; set; }
    }
    public class EditarAsociacionEmpresaProveedor
    {
        /// <summary>
        /// Dias is a long, while the link row's DiaPago is an int.
        /// </summary>
        public long Dias { get; set; }
        public long AsociacionId { get; set; }
    }
}
