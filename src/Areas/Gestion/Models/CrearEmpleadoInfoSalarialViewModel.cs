/*
 * Holds the salary section of the employee form and a breakdown of who pays the salary. Money
 * amounts are digit-only strings. Each payer entry is chosen through country, department, city,
 * company and business-unit dropdowns plus a percentage, and the entries collect in
 * DistribucionSalarial as CrearEmpleadoDetInfoSalariaDistrbucionlViewModel rows that carry both
 * ids and display names. CrearEmpleadoInfoSalariaDistrbucionlViewModel repeats the same selectors
 * and row list as a separate model. Both form models create all of their lists in the constructor,
 * so views can iterate them without null checks.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class CrearEmpleadoInfoSalarialViewModel
    {
        public bool RegistroDistribucion { set; get; }

        /// <summary>
        /// The pattern ^\d+$ accepts digits only, so "1500000" passes while "1.500.000" and
        /// "1500000,50" fail. StringLength limits the value to 1 to 50 characters.
        /// </summary>
        [Required]
        [Display(Name = "Salario base (*)")]
        [StringLength(50, MinimumLength = 1)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string ValorSalario { set; get; }

        /// <summary>
        /// Not Required. An empty field binds as null, which the length and pattern checks accept.
        /// MinimumLength = 1 applies only when text is posted.
        /// </summary>
        [Display(Name = "Beneficio no prestacional")]
        [StringLength(50, MinimumLength = 1)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string ValorBeneficioPrestacional { set; get; }

        [Display(Name = "Bonos de alimentación")]
        [StringLength(50, MinimumLength = 1)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string BonosAlimentacion { set; get; }

        [Display(Name = "Otros")]
        [StringLength(50, MinimumLength = 1)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string Otros { set; get; }

        /// <summary>
        /// Free text of up to 1024 characters. It is optional, because a null value passes
        /// StringLength.
        /// </summary>
        [Display(Name = "Observaciones generales")]
        [StringLength(1024,  MinimumLength = 1)]
        public string ObservacionesSalario { set; get; }

        [Display(Name = "Pais")]
        public long PaisSalarioId { set; get; }
        public List<SelectListItem> Paises { set; get; }

        [Display(Name = "Departamento")]
        public long DepartamentoSalarioId { set; get; }
        public List<SelectListItem> Departamentos { set; get; }

        [Display(Name = "Ciudad")]
        public long CiudadSalarioId { set; get; }
        public List<SelectListItem> Ciudades { set; get; }

        [Display(Name = "Empresa responsable del pago")]
        public long EmpresaSalarioId { set; get; }
        public List<SelectListItem> EmpresasSalario { set; get; }

        [Display(Name = "Unidades de negocio responsables del pago")]
        public long UnidadNegocioSalarioId { set; get; }
        public List<SelectListItem> UnidadesNegocioSalario { set; get; }

        /// <summary>
        /// The pattern requires digits, then an optional single dot and optional digits. "50",
        /// "33.5" and "50." match, while ".5", "-10" and "33,5" do not. Only the form is checked,
        /// not the size, so "150" also matches.
        /// </summary>
        [Display(Name = "Porcentaje del pago")]
        [RegularExpression("^[0-9]+([.])?([0-9]+)?$",  ErrorMessage = "El campo porcentaje debe ser númerico")]
        public string PorcentajeSalario { set; get; }

        /// <summary>
        /// The accumulated payer rows, each holding ids and display names for one company, unit and
        /// location with its percentage.
        /// </summary>
        public List<CrearEmpleadoDetInfoSalariaDistrbucionlViewModel> DistribucionSalarial { get; set; }

        /// <summary>
        /// Every list is created here, so a new model renders empty dropdowns and an empty
        /// distribution rather than null.
        /// </summary>
        public CrearEmpleadoInfoSalarialViewModel()
        {
            Paises = new List<SelectListItem>();
            Departamentos = new List<SelectListItem>();
            Ciudades = new List<SelectListItem>();
            UnidadesNegocioSalario = new List<SelectListItem>();
            EmpresasSalario = new List<SelectListItem>();
            DistribucionSalarial = new List<CrearEmpleadoDetInfoSalariaDistrbucionlViewModel>();
        }
    }

    /// <summary>
    /// One payer row. The Id fields keep the selection, and the string fields hold the display text
    /// for company, unit, city, department and country. Porcentaje keeps the percentage as entered.
    /// </summary>
    public class CrearEmpleadoDetInfoSalariaDistrbucionlViewModel
    {
        public long Id { get; set; }

        public long EmpresaId { get; set; }

        public long UnidadNegocioId { get; set; }
        public string UnidadNegocio { get; set; }

        public string Porcentaje { get; set; }

        public string Empresa { get; set; }

        public string Ciudad { set; get; }

        public string Departamento { set; get; }

        public string Pais { set; get; }

        public CrearEmpleadoDetInfoSalariaDistrbucionlViewModel()
        {
        }
    }

    /// <summary>
    /// A standalone form for adding distribution rows, with the same location and payer selectors
    /// as the salary model.
    /// </summary>
    public class CrearEmpleadoInfoSalariaDistrbucionlViewModel
    {
        [Display(Name = "Pais (*)")]
        public long PaisSalarioId { set; get; }
        public List<SelectListItem> Paises { set; get; }

        [Display(Name = "Departamento (*)")]
        public long DepartamentoSalarioId { set; get; }
        public List<SelectListItem> Departamentos { set; get; }

        [Display(Name = "Ciudad (*)")]
        public long CiudadSalarioId { set; get; }
        public List<SelectListItem> Ciudades { set; get; }

        [Display(Name = "Empresa responsable del pago (*)")]
        public long EmpresaSalarioId { set; get; }
        public List<SelectListItem> EmpresasSalario { set; get; }

        [Display(Name = "Unidades de negocio responsables del pago (*)")]
        public long UnidadNegocioSalarioId { set; get; }
        public List<SelectListItem> UnidadesNegocioSalario { set; get; }

        /// <summary>
        /// Same pattern as PorcentajeSalario in the salary model, and here also limited to 1 to 50
        /// characters.
        /// </summary>
        [Display(Name = "Porcentaje del pago (*)")]
        [StringLength(50,MinimumLength =1)]
        [RegularExpression("^[0-9]+([.])?([0-9]+)?$", ErrorMessage = "El campo porcentaje debe ser númerico")]
        public string PorcentajeSalario { set; get; }

        [Display(Name = "Observaciones generales")]
        [StringLength(1024,MinimumLength = 1)]
        public string ObservacionesSalario { set; get; }

        public List<CrearEmpleadoDetInfoSalariaDistrbucionlViewModel> DistribucionSalarial { get; set; }

        /// <summary>
        /// Creates every dropdown list and the row list, so none of them is null on a new instance.
        /// </summary>
        public CrearEmpleadoInfoSalariaDistrbucionlViewModel()
        {
            Paises = new List<SelectListItem>();
            Departamentos = new List<SelectListItem>();
            Ciudades = new List<SelectListItem>();
            UnidadesNegocioSalario = new List<SelectListItem>();
            EmpresasSalario = new List<SelectListItem>();
            DistribucionSalarial = new List<CrearEmpleadoDetInfoSalariaDistrbucionlViewModel>();
        }
    }
}
