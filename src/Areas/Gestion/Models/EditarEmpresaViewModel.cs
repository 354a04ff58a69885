/*
 * Carries a company being edited, with the same validated fields, dropdown sources, director list
 * and social-network list as the create model. It adds the record Id and an Estado flag. Country,
 * department, city, compensation fund and people are held as ids, each with a matching
 * SelectListItem list that feeds its dropdown. The consult model in this folder shows the same
 * data as names instead.
 */
namespace SelraVia.Areas.Gestion.Models {
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Web.Mvc;
    using SelraVia.Helpers;

    public class EditarEmpresaViewModel {
        public EditarEmpresaViewModel() {
            this.ListaPaises = this.ListaDepartamentos = this.ListaCiudades = this.ListaCajasCompensacion = this.ListaPersonas = new List<SelectListItem>();
            this.RedesSociales = new List<RedSocialEmpresaViewModel>();
        }

        /// <summary>
        /// Id identifies the company being edited and carries no validation attribute.
        /// </summary>
        public long Id { get; set; }

        [Required]
        [MaxLength(125)]
        [Display(Name = "Nombre comercial (*)")]
        public string NombreComercial { get; set; }

        [Required]
        [MaxLength(125)]
        [Display(Name = "Razón social (*)")]
        public string RazonSocial { get; set; }

        [Required]
        [MaxLength(25)]
        [Display(Name = "Nit (*)")]
        public string Nit { get; set; }

        [Required]
        [Display(Name = "País (*)")]
        public long PaisId { get; set; }
        public List<SelectListItem> ListaPaises { get; set; }

        [Required]
        [Display(Name = "Departamento (*)")]
        public long DepartamentoId { get; set; }
        public List<SelectListItem> ListaDepartamentos { get; set; }

        [Required]
        [Display(Name = "Ciudad (*)")]
        public long CiudadId { get; set; }
        public List<SelectListItem> ListaCiudades { get; set; }

        [Required]
        [MaxLength(125)]
        [Display(Name = "Dirección (*)")]
        public string Direccion { get; set; }

        /// <summary>
        /// Phone and the digits-only pattern both apply, so "6012345" passes while "601-2345"
        /// fails.
        /// </summary>
        [Required]
        [MaxLength(100)]
        [Phone]
        [Display(Name = "Teléfono (*)")]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo Teléfono debe ser númerico")]
        public string Telefono { get; set; }

        [Required]
        [EmailAddress]
        [MaxLength(100)]
        [Display(Name = "Correo electrónico (*)")]
        public string Correo { get; set; }

        [MaxLength(2024)]
        [Display(Name = "Nota legal presupuesto")]
        public string NotaLegalGeneral { get; set; }

        [MaxLength(2024)]
        [Display(Name = "Nota legal orden de compra")]
        public string NotaLegalOC { get; set; }

        [MaxLength(2024)]
        [Display(Name = "Nota legal orden de producción")]
        public string NotaLegalOP { get; set; }

        [Required]
        [Display(Name = "Aplica Volumen")]
        public bool Volumen { get; set; }

        /// <summary>
        /// Kept as text; the Fecha attribute from Helpers receives the dd/MM/yyyy layout, for
        /// example 05/03/2015.
        /// </summary>
        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha Constitución (*)")]
        public string FechaAniversario { get; set; }

        [Required]
        [Display(Name = "Caja de compensación (*)")]
        public long CajaCompensacionId { get; set; }
        public List<SelectListItem> ListaCajasCompensacion { get; set; }

        /// <summary>
        /// Logo holds a newly submitted image as a Helpers ImageCropP, separate from LogoPath,
        /// which holds the path as text.
        /// </summary>
        [Display(Name = "Logo (150px x 150px) (*)")]
        public ImageCropP Logo { get; set; }

        public string LogoPath {
            get; set;
        }

        [Display(Name = "Representante legal (*)")]
        public long RepresentanteLegalId { get; set; }

        [Display(Name = "Suplente representante legal (*)")]
        public long SuplenteRepresentanteLegalId { get; set; }

        /// <summary>
        /// DirectorId stays null when nothing is picked. Directores collects the selected director
        /// ids and is left null by the constructor.
        /// </summary>
        [Display(Name = "Director(es)")]
        public long? DirectorId { get; set; }
        public List<long> Directores { get; set; }
        public List<SelectListItem> ListaPersonas { get; set ; }

        [Display(Name = "Redes sociales")]
        public List<RedSocialEmpresaViewModel> RedesSociales { get; set; }

        /// <summary>
        /// Estado is a non-nullable bool, so it is false when never set.
        /// </summary>
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }
}
