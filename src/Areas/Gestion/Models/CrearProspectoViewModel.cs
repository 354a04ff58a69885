/*
 * View models for a prospect-creation form split into five sections (basic data, labor, salary,
 * social security, deductions), plus separate models for editing and viewing a prospect.
 * CrearProspectoViewModel groups the five sections, so one view can bind nested fields such as
 * DatosBasicos.Documento. Validation comes only from data-annotation attributes that MVC model
 * validation checks. Each selected Id sits next to a List<SelectListItem> that carries the
 * dropdown options. Numeric amounts typed by the user are kept as strings so the digits-only regex
 * can reject separators or letters; computed social-security figures are plain longs.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using SelraVia.Helpers;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class CrearProspectoDatosBasicosViewModel
    {
        /// <summary>
        /// Nullable, so the binder leaves it null when no value is posted, unlike the non-nullable
        /// PersonaId on the aggregate model.
        /// </summary>
        public Nullable<long> PersonaId { get; set; }

        /// <summary>
        /// The rules combine: "12345" passes, "1234" fails the 5-character minimum, and "12a45"
        /// fails the digits-only pattern. Keeping it a string preserves leading zeros.
        /// </summary>
        [Required]
        [Display(Name = "Documento (*)")]
        [StringLength(20, MinimumLength = 5)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string Documento { get; set; }

        /// <summary>
        /// Because int cannot be null, Required only catches a value that is missing at binding; a
        /// posted 0 still passes.
        /// </summary>
        [Required]
        [Display(Name = "Tipo Documento (*)")]
        public int TipoDocumentoId { get; set; }

        /// <summary>
        /// Holds the options for TipoDocumentoId. No validation attribute applies to it, so a null
        /// list does not make the model invalid.
        /// </summary>
        public List<SelectListItem> ListaTiposDocumento { get; set; }

        /// <summary>
        /// Required with only a maximum length, so a one-letter name is accepted here, unlike in
        /// EditarProspectoViewModel.
        /// </summary>
        [Required]
        [StringLength(100)]
        [Display(Name = "Primer Nombre (*)")]
        public string PrimerNombre { get; set; }

        [StringLength(100)]
        [Display(Name = "Segundo Nombre")]
        public string SegundoNombre { get; set; }

        [Required]
        [StringLength(100)]
        [Display(Name = "Primer apellido (*)")]
        public string PrimerApellido { get; set; }

        [StringLength(100)]
        [Display(Name = "Segundo apellido")]
        public string SegundoApellido { get; set; }

        [Required]
        [Display(Name = "Sexo (*)")]
        public int SexoId { get; set; }

        public List<SelectListItem> ListaSexos { get; set; }

        /// <summary>
        /// Kept as a string and checked by the helper attribute against the "dd/MM/yyyy" pattern;
        /// it is not marked Required.
        /// </summary>
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha Nacimiento")]
        public string FechaNacimiento { get; set; }

        /// <summary>
        /// Required, 5 to 100 characters, and must also pass EmailAddressAttribute.
        /// </summary>
        [Required]
        [StringLength(100, MinimumLength = 5)]
        [EmailAddress]
        [Display(Name = "Correo electrónico (*)")]
        public string Correo { get; set; }

        /// <summary>
        /// Required with no length limit.
        /// </summary>
        [Required]
        [Display(Name = "Dirección (*)")]
        public string Direccion { get; set; }

        /// <summary>
        /// Optional. StringLength and RegularExpression treat null as valid, so an empty phone
        /// passes, while a given value must be 5 to 100 digits: "12345" passes, "300-1234" fails.
        /// </summary>
        [Display(Name = "Teléfono")]
        [StringLength(100, MinimumLength = 5)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string Telefono { get; set; }

        /// <summary>
        /// Same rules as Telefono, but Required, so it cannot be left empty.
        /// </summary>
        [Required]
        [Display(Name = "Celular (*)")]
        [StringLength(100, MinimumLength = 5)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string Celular { get; set; }

        [Required]
        [Display(Name = "Estado civil (*)")]
        public int EstadoCivilId { get; set; }

        public List<SelectListItem> ListaEstadosCiviles { get; set; }

        /// <summary>
        /// Nullable and not Required, so no blood-type option has to be selected.
        /// </summary>
        [Display(Name = "RH")]
        public int? RHId { get; set; }

        public List<SelectListItem> ListaRH { get; set; }

        /// <summary>
        /// A helper file type that carries no validation attribute of its own. FotoPath below is a
        /// separate string.
        /// </summary>
        [Display(Name = "Foto (*)")]
        public FileP Foto { get; set; }

        public string FotoPath { get; set; }
    }

    /// <summary>
    /// The constructor creates only the Areas list. UnidadesNegocio, Cargos, TiposContratos and
    /// ModalidadesPagos stay null until something fills them.
    /// </summary>
    public class CrearProspectoInfoLaboralViewModel
    {
        public CrearProspectoInfoLaboralViewModel() {
            Areas = new List<SelectListItem>();
        }

        /// <summary>
        /// Has no attributes, so it is not validated.
        /// </summary>
        public long EmpresaId { get; set; }

        /// <summary>
        /// Like the other Required long ids here, a posted 0 passes. Only a missing value fails
        /// binding.
        /// </summary>
        [Required]
        [Display(Name = "Unidad de negocio(*)")]
        public long UnidadNegocioId { get; set; }

        public List<SelectListItem> UnidadesNegocio { get; set; }

        [Required]
        [Display(Name = "Area (*)")]
        public long AreaId { get; set; }

        /// <summary>
        /// A second area id that has no validation and is separate from AreaId.
        /// </summary>
        public long AreaAuxId { get; set; }

        public List<SelectListItem> Areas { get; set; }

        [Required]
        [Display(Name = "Cargo (*)")]
        public long CargoId { get; set; }

        public List<SelectListItem> Cargos { get; set; }

        [Required]
        [Display(Name = "Tipo de contrato (*)")]
        public long TipoContratoId { get; set; }

        public List<SelectListItem> TiposContratos { get; set; }

        [Required]
        [Display(Name = "Modalidad de pago (*)")]
        public long ModalidadPagoId { get; set; }

        public List<SelectListItem> ModalidadesPagos { get; set; }
    }

    public class CrearProspectoInfoSalarialViewModel
    {
        /// <summary>
        /// The three amounts start at "0" and pass both Required and the digits-only pattern,
        /// because these fields have no minimum length. ValorSalario and ValorBeneficioPrestacional
        /// get no default and must be typed. All five lists start empty rather than null.
        /// </summary>
        public CrearProspectoInfoSalarialViewModel() {
            BonosAlimentacion = "0";
            Otros = "0";
            AuxilioTransporte = "0";

            DistribucionSalarial = new List<CrearProspectoDetInfoSalariaDistrbucionlViewModel>();

            Paises = new List<SelectListItem>();
            Departamentos = new List<SelectListItem>();
            Ciudades = new List<SelectListItem>();

            UnidadesNegocioSalario = new List<SelectListItem>();
            EmpresasSalario = new List<SelectListItem>();
        }

        /// <summary>
        /// A plain flag. It has no default here, so it starts false.
        /// </summary>
        public bool RegistroDistribucion { get; set; }

        /// <summary>
        /// Needs 5 to 50 digits: "1000" fails the minimum, "1000000" passes, and "1.000.000" fails
        /// the pattern.
        /// </summary>
        [Required]
        [Display(Name = "Salario base (*)")]
        [StringLength(50, MinimumLength = 5)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string ValorSalario { get; set; }

        [Required]
        [Display(Name = "Beneficio no prestacional (*)")]
        [StringLength(50, MinimumLength = 5)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string ValorBeneficioPrestacional { get; set; }

        /// <summary>
        /// No minimum length, so the default "0" is valid. The edit model sets a 5-character
        /// minimum for the same field.
        /// </summary>
        [Required]
        [Display(Name = "Bonos de alimentación (*)")]
        [StringLength(50)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string BonosAlimentacion { get; set; }

        [Required]
        [Display(Name = "Otros (*)")]
        [StringLength(50)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string Otros { get; set; }

        [Required]
        [Display(Name = "Auxilio de transporte (*)")]
        [StringLength(50)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string AuxilioTransporte { get; set; }

        /// <summary>
        /// Has no validation and no default; nothing in this model computes it from the other
        /// amounts.
        /// </summary>
        [Display(Name = "Valor total")]
        public string ValorTotal { get; set; }

        /// <summary>
        /// Optional. If given, it must be 1 to 1024 characters.
        /// </summary>
        [Display(Name = "Observaciones generales")]
        [StringLength(1024, MinimumLength = 1)]
        public string ObservacionesSalario { get; set; }

        /// <summary>
        /// The location and payer ids below are not Required. As longs they default to 0 when
        /// nothing is posted.
        /// </summary>
        [Display(Name = "Pais")]
        public long PaisSalarioId { get; set; }

        public List<SelectListItem> Paises { get; set; }

        [Display(Name = "Departamento")]
        public long DepartamentoSalarioId { get; set; }

        public List<SelectListItem> Departamentos { get; set; }

        [Display(Name = "Ciudad")]
        public long CiudadSalarioId { get; set; }

        public List<SelectListItem> Ciudades { get; set; }

        [Display(Name = "Empresa responsable del pago")]
        public long EmpresaSalarioId { get; set; }

        public List<SelectListItem> EmpresasSalario { get; set; }

        [Display(Name = "Unidades de negocio responsables del pago")]
        public long UnidadNegocioSalarioId { get; set; }

        public List<SelectListItem> UnidadesNegocioSalario { get; set; }

        /// <summary>
        /// Digits only, with no range attribute, so "150" passes as readily as "50".
        /// </summary>
        [Display(Name = "Porcentaje del pago")]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string PorcentajeSalario { get; set; }

        /// <summary>
        /// Holds one row for each company and business-unit share of the salary. The constructor
        /// starts it empty.
        /// </summary>
        public List<CrearProspectoDetInfoSalariaDistrbucionlViewModel> DistribucionSalarial { get; set; }
    }

    /// <summary>
    /// One salary distribution row: the ids identify the company and business unit, and the strings
    /// carry names for display. Porcentaje is a string with no validation.
    /// </summary>
    public class CrearProspectoDetInfoSalariaDistrbucionlViewModel
    {
        public long Id { get; set; }
        public long EmpresaId { get; set; }
        public long UnidadNegocioId { get; set; }

        public string UnidadNegocio { get; set; }
        public string Porcentaje { get; set; }
        public string Empresa { get; set; }

        public string Ciudad { get; set; }
        public string Departamento { get; set; }
        public string Pais { get; set; }
    }

    /// <summary>
    /// Each social-security item pairs a Valor with a Porcentaje, both long, so percentages hold
    /// whole numbers only. No property has a validation attribute.
    /// </summary>
    public class CrearProspectoSeguridadSocialViewModel
    {
        public long EmpresaId { get; set; }

        [Display(Name = "Cesantias")]
        public long ValorCesantia { get; set; }
        [Display(Name = "Porcentaje de cesantias (%)")]
        public long PorcentajeCesantia { get; set; }

        [Display(Name = "Intereses cesantias")]
        public long ValorInteresCesantia { get; set; }
        [Display(Name = "Porcentaje de interes cesantia (%)")]
        public long PorcentajeInteresCesantia { get; set; }

        [Display(Name = "Prima de servicios")]
        public long ValorPrimaServicios { get; set; }
        [Display(Name = "Porcentaje de prima de servicios (%)")]
        public long PorcentajePrimaServicios { get; set; }

        [Display(Name = "Valor de vacaciones")]
        public long ValorVacaciones { get; set; }
        [Display(Name = "Porcentaje de prima de servicios (%)")]
        public long PorcentajeVacacion { get; set; }

        /// <summary>
        /// A subtotal field stored separately; nothing in this class derives it from the items
        /// above.
        /// </summary>
        [Display(Name = "Valor del subtotal de prestaciones sociales")]
        public long ValorPrestacionServicios { get; set; }
        [Display(Name = "Porcentaje del subtotal de prestaciones sociales (%)")]
        public long PorcentajePrestacionServicios { get; set; }

        [Display(Name = "Valor de pensión")]
        public long ValorPension { get; set; }
        [Display(Name = "Porcentaje de pensión (%)")]
        public long PorcentajePension { get; set; }

        [Display(Name = "Valor de salud")]
        public long ValorSalud { get; set; }
        [Display(Name = "Porcentaje de salud (%)")]
        public long PorcentajeSalud { get; set; }

        [Display(Name = "Valor de ARL")]
        public long ValorArl { get; set; }
        [Display(Name = "Porcentaje de ARL (%)")]
        public long PorcentajeArl { get; set; }

        [Display(Name = "Valor de seguridad social")]
        public long ValorSeguridadSocial { get; set; }
        [Display(Name = "Porcentaje de seguridad social (%)")]
        public long PorcentajeSeguridadSocial { get; set; }

        [Display(Name = "Valor de caja de compensación")]
        public long ValorCajaCompensacion { get; set; }

        [Display(Name = "Porcentaje de caja de compensación (%)")]
        public long PorcentajeCajaCompensacion { get; set; }

        [Display(Name = "Valor de ICBF")]
        public long ValorIcbf { get; set; }
        [Display(Name = "Porcentaje de ICBF (%)")]
        public long PorcentajeIcbf { get; set; }

        [Display(Name = "Valor de Sena")]
        public long ValorSena { get; set; }
        [Display(Name = "Porcentaje de Sena (%)")]
        public long PorcentajeSena { get; set; }

        /// <summary>
        /// The last Valor/Porcentaje pair. Like the others, it is set from outside this class.
        /// </summary>
        [Display(Name = "Valor de aportes parafiscales")]
        public long ValorAporteParafiscal { get; set; }
        [Display(Name = "Porcentaje de aportes parafiscales (%)")]
        public long PorcentajeAporteParafiscal { get; set; }
    }

    /// <summary>
    /// Summary totals. All are longs with no validation, and none is computed within this class.
    /// </summary>
    public class CrearProspectoDeduccionViewModel
    {
        [Display(Name = "Valor del subtotal")]
        public long ValorSubtotal { get; set; }

        [Display(Name = "Valor de indemnización")]
        public long ValorIndemnizacion { get; set; }

        [Display(Name = "Valor Total costo compañia")]
        public long ValorTotalCosto { get; set; }

        [Display(Name = "Valor Total recibido")]
        public long ValorTotalRecibido { get; set; }
    }

    /// <summary>
    /// The aggregate for the creation view. NombreComercial, LogoPath and PersonaId are not set by
    /// either constructor.
    /// </summary>
    public class CrearProspectoViewModel
    {
        /// <summary>
        /// Creates every section, so nested binding and views can reach DatosBasicos.* and the
        /// other sections without a null check.
        /// </summary>
        public CrearProspectoViewModel() {
            DatosBasicos = new CrearProspectoDatosBasicosViewModel();
            InformacionLaboral = new CrearProspectoInfoLaboralViewModel();
            InformacionSalarial = new CrearProspectoInfoSalarialViewModel();
            SeguridadSocial = new CrearProspectoSeguridadSocialViewModel();
            ProspectoDeduccion = new CrearProspectoDeduccionViewModel();
        }

        /// <summary>
        /// Stores the given section objects as they are, with no null checks. A null argument
        /// leaves that section null, unlike the parameterless constructor.
        /// </summary>
        public CrearProspectoViewModel(long empresaId, CrearProspectoDatosBasicosViewModel datosBasicos,
            CrearProspectoInfoLaboralViewModel informacionLaboral, CrearProspectoInfoSalarialViewModel informacionSalarial,
            CrearProspectoSeguridadSocialViewModel seguridadSocial, CrearProspectoDeduccionViewModel prospectoDeduccion) {
            EmpresaId = empresaId;
            DatosBasicos = datosBasicos;
            InformacionLaboral = informacionLaboral;
            InformacionSalarial = informacionSalarial;
            SeguridadSocial = seguridadSocial;
            ProspectoDeduccion = prospectoDeduccion;
        }
        public long EmpresaId { get; set; }

        public string NombreComercial { get; set; }

        public string LogoPath { get; set; }

        public long PersonaId { get; set; }

        public CrearProspectoDatosBasicosViewModel DatosBasicos { get; set; }

        public CrearProspectoInfoLaboralViewModel InformacionLaboral { get; set; }

        public CrearProspectoInfoSalarialViewModel InformacionSalarial { get; set; }

        public CrearProspectoSeguridadSocialViewModel SeguridadSocial { get; set; }

        public CrearProspectoDeduccionViewModel ProspectoDeduccion { get; set; }
    }


    /// <summary>
    /// The edit model repeats name and salary fields with stricter minimums: "Ana" fails the
    /// 5-character name minimum, and BonosAlimentacion, Otros and AuxilioTransporte must have at
    /// least 5 digits, so "0" is rejected here.
    /// </summary>
    public class EditarProspectoViewModel
    {
        public long PersonaId { get; set; }

        public long Id { get; set; }

        [Required]
        [StringLength(100, MinimumLength = 5)]
        [Display(Name = "Primer Nombre (*)")]
        public string PrimerNombre { get; set; }

        /// <summary>
        /// Optional, but if given it must be 5 to 100 characters.
        /// </summary>
        [StringLength(100, MinimumLength = 5)]
        [Display(Name = "Segundo Nombre")]
        public string SegundoNombre { get; set; }

        [Required]
        [StringLength(100, MinimumLength = 5)]
        [Display(Name = "Primer apellido (*)")]
        public string PrimerApellido { get; set; }

        [StringLength(100, MinimumLength = 5)]
        [Display(Name = "Segundo apellido")]
        public string SegundoApellido { get; set; }

        [Required]
        [Display(Name = "Modalidad de pago (*)")]
        public long ModalidadPagoId { get; set; }

        public List<SelectListItem> ModalidadesPagos { get; set; }

        [Required]
        [Display(Name = "Salario base (*)")]
        [StringLength(50, MinimumLength = 5)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string ValorSalario { get; set; }

        [Required]
        [Display(Name = "Beneficio no prestacional (*)")]
        [StringLength(50, MinimumLength = 5)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string ValorBeneficioNoPrestacional { get; set; }

        [Required]
        [Display(Name = "Bonos de alimentación (*)")]
        [StringLength(50, MinimumLength = 5)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string BonosAlimentacion { get; set; }

        [Required]
        [Display(Name = "Otros (*)")]
        [StringLength(50, MinimumLength = 5)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string Otros { get; set; }

        [Required]
        [Display(Name = "Auxilio de transporte (*)")]
        [StringLength(50, MinimumLength = 5)]
        [RegularExpression(@"^\d+$", ErrorMessage = "El campo documento debe ser númerico")]
        public string AuxilioTransporte { get; set; }

        /// <summary>
        /// A plain flag, false unless posted as true.
        /// </summary>
        public bool Estado { get; set; }
    }

    /// <summary>
    /// A display model that joins the salary amounts, social-security pairs and deduction totals
    /// into one flat class. Apart from Otros, none of its properties has a validation attribute.
    /// </summary>
    public class VerProspectoViewModel
    {
        [Display(Name = "Salario base (*)")]
        public string ValorSalario { get; set; }

        [Display(Name = "Beneficio no prestacional (*)")]
        public string ValorBeneficioNoPrestacional { get; set; }

        [Display(Name = "Bonos de alimentación (*)")]
        public string BonosAlimentacion { get; set; }

        /// <summary>
        /// Has a length rule but no Display name, so labels fall back to the property name "Otros".
        /// </summary>
        [StringLength(50, MinimumLength = 5)]
        public string Otros { get; set; }

        [Display(Name = "Auxilio de transporte (*)")]
        public string AuxilioTransporte { get; set; }

        [Display(Name = "Cesantias")]
        public long ValorCesantia { get; set; }
        [Display(Name = "Porcentaje de cesantias (%)")]
        public long PorcentajeCesantia { get; set; }

        [Display(Name = "Intereses cesantias")]
        public long ValorInteresCesantia { get; set; }
        [Display(Name = "Porcentaje de interes cesantia (%)")]
        public long PorcentajeInteresCesantia { get; set; }

        [Display(Name = "Prima de servicios")]
        public long ValorPrimaServicios { get; set; }
        [Display(Name = "Porcentaje de prima de servicios (%)")]
        public long PorcentajePrimaServicios { get; set; }

        [Display(Name = "Valor de vacaciones")]
        public long ValorVacaciones { get; set; }
        [Display(Name = "Porcentaje de prima de servicios (%)")]
        public long PorcentajeVacacion { get; set; }

        [Display(Name = "Valor del subtotal de prestaciones sociales")]
        public long ValorPrestacionServicios { get; set; }
        [Display(Name = "Porcentaje del subtotal de prestaciones sociales (%)")]
        public long PorcentajePrestacionServicios { get; set; }

        [Display(Name = "Valor de pensión")]
        public long ValorPension { get; set; }
        [Display(Name = "Porcentaje de pensión (%)")]
        public long PorcentajePension { get; set; }

        [Display(Name = "Valor de salud")]
        public long ValorSalud { get; set; }
        [Display(Name = "Porcentaje de salud (%)")]
        public long PorcentajeSalud { get; set; }

        [Display(Name = "Valor de ARL")]
        public long ValorArl { get; set; }
        [Display(Name = "Porcentaje de ARL (%)")]
        public long PorcentajeArl { get; set; }

        [Display(Name = "Valor de seguridad social")]
        public long ValorSeguridadSocial { get; set; }
        [Display(Name = "Porcentaje de seguridad social (%)")]
        public long PorcentajeSeguridadSocial { get; set; }

        [Display(Name = "Valor de caja de compensación")]
        public long ValorCajaCompensacion { get; set; }

        [Display(Name = "Porcentaje de caja de compensación (%)")]
        public long PorcentajeCajaCompensacion { get; set; }

        [Display(Name = "Valor de ICBF")]
        public long ValorIcbf { get; set; }
        [Display(Name = "Porcentaje de ICBF (%)")]
        public long PorcentajeIcbf { get; set; }

        [Display(Name = "Valor de Sena")]
        public long ValorSena { get; set; }
        [Display(Name = "Porcentaje de Sena (%)")]
        public long PorcentajeSena { get; set; }

        [Display(Name = "Valor de aportes parafiscales")]
        public long ValorAporteParafiscal { get; set; }
        [Display(Name = "Porcentaje de aportes parafiscales (%)")]
        public long PorcentajeAporteParafiscal { get; set; }


        /// <summary>
        /// Deduction totals repeated from CrearProspectoDeduccionViewModel so one object can fill
        /// the view.
        /// </summary>
        [Display(Name = "Valor del subtotal")]
        public long ValorSubtotal { get; set; }

        [Display(Name = "Valor de indemnización")]
        public long ValorIndemnizacion { get; set; }

        [Display(Name = "Valor Total costo compañia")]
        public long ValorTotalCosto { get; set; }

        [Display(Name = "Valor Total recibido")]
        public long ValorTotalRecibido { get; set; }
    }
}
