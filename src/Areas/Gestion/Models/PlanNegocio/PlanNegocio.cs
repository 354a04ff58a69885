/*
 * Shapes business plan data for its forms and screens. PlanNegocioViewModel is the edit form, with
 * a yearly goal and a list of monthly rows. CrearPlanNegocioViewModel bundles a plan's detail, its
 * monthly rows and its resource percentages into one object. ListarPlanNegocioViewModel holds the
 * unit and year filters, with the goals as text. PlanNegocioMensualViewModel is the monthly row
 * shared by the form and the bundle, and RecursosViewModel pairs a text and a value with a
 * percentage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models.PlanNegocio
{
    public class PlanNegocioViewModel
    {
        public long EmpresaId { get; set; }

        [Required]
        [Display(Name = "Unidad de negocio (*)")]
        public long UnidadNegocioId { get; set; }

        [Required]
        [Display(Name = "Nombre (*)")]
        [StringLength(100, MinimumLength = 5)]
        public String Nombre { get; set; }

        /// <summary>
        /// The year is text here but a long in ListarPlanNegocioViewModel, so moving a year between
        /// the two needs a conversion.
        /// </summary>
        [Required]
        [Display(Name = "Año (*)")]
        public String Anio { get; set; }

        [Required]
        [Display(Name = "Meta anual (*)")]
        public double MetaAnual { get; set; }
        
        [Display(Name = "Promedio mensual (*)")]
        public double PromedioMensual { get; set; }

        [Display (Name = "Acumulado meses")]
        public double AcumuladoMeses { get; set; }

        [Display(Name = "Porcentaje recurso (%)")]
        public double Porcentaje { get; set; }

        [Display(Name = "Documento del recurso")]
        public String DocumentoRecurso { get; set; }

        public List<SelectListItem> ListadoDocumetosRecursos { get; set; }

        public List<SelectListItem> UnidadesNegocio { get; set; }

        public List<SelectListItem> ListadoMeses { get; set; }

        public List<PlanNegocioMensualViewModel> PlanesMensuales { get; set; }

        /// <summary>
        /// Only ListadoDocumetosRecursos and PlanesMensuales start as empty lists; UnidadesNegocio
        /// and ListadoMeses stay null until assigned.
        /// </summary>
        public PlanNegocioViewModel()
        {
            ListadoDocumetosRecursos = new List<SelectListItem>();
            PlanesMensuales = new List<PlanNegocioMensualViewModel>();
        }
    }

    public class CrearPlanNegocioViewModel
    {
        public DetallePlanNegocioViewModel DetallePlan { get; set; }

        public List<PlanNegocioMensualViewModel> PlanMensual { get; set; }

        public List<RecursosViewModel> PlanRecurso { get; set; }

        /// <summary>
        /// Leaves all three parts null; MVC model binding needs this parameterless constructor to
        /// build the object from a request.
        /// </summary>
        public CrearPlanNegocioViewModel()
        {
        }

        /// <summary>
        /// Stores the given references as they are, so later changes to the passed lists show up in
        /// this object too.
        /// </summary>
        public CrearPlanNegocioViewModel(DetallePlanNegocioViewModel detalle, List<PlanNegocioMensualViewModel> planMensual, List<RecursosViewModel> planRecurso)
        {
            this.DetallePlan = detalle;
            this.PlanMensual = planMensual;
            this.PlanRecurso = planRecurso;
        }
    }

    public class DetallePlanNegocioViewModel
    {
        public long Id { get; set; }

        /// <summary>
        /// Nullable, unlike EmpresaId in PlanNegocioViewModel, so a detail can carry no company.
        /// </summary>
        public long? EmpresaId { get; set; }

        public long UnidadNegocioId { get; set; }

        public String Nombre { get; set; }

        public String Anio { get; set; }

        public double PromedioMensual { get; set; }

        public Double MetaAnual { get; set; }

        public DetallePlanNegocioViewModel()
        {

        }

    }

    public class PlanNegocioMensualViewModel
    {
        public long Id { get; set; }

        /// <summary>
        /// IdMes is the field the two-argument constructor sets; MesId is a separate property that
        /// stays 0 unless assigned.
        /// </summary>
        public int IdMes { get; set; }

        public int MesId { get; set; }

        public String NombreMes { get; set; }

        public String MetaPromedio { get; set; }

        public String MetaPromedioRecurso { get; set; }

        public String MetaEstimada { get; set; }

        public String MetaEstimadaRecurso { get; set; }

        public String Utilidad { get; set; }

        public String UtilidadRecurso { get; set; }

        public String NombreCompleto { get; set; }

        public PlanNegocioMensualViewModel()
        {
        }

        /// <summary>
        /// Sets only the month number and name; for example, ("Enero", 1) gives IdMes 1, NombreMes
        /// "Enero", MesId 0 and every goal field null.
        /// </summary>
        public PlanNegocioMensualViewModel(String mes, int id)
        {
            IdMes = id;
            NombreMes = mes;
        }

    }


    public class ListarPlanNegocioViewModel
    {
        [Display(Name = "Unidad de negocio (*)")]
        public long UnidadNegocioId { get; set; }
        public List<SelectListItem> UnidadesNegocio { get; set; }

        [Display(Name = "Año (*)")]
        public long Anio { get; set; }
        public List<SelectListItem> Anios { get; set; }

        [Display(Name = "Meta anual")]
        public String MetaAnual { get; set; }

        [Display(Name = "Promedio mensual")]
        public String PromedioMensual { get; set; }

        public long EmpresaId { get; set; }

        /// <summary>
        /// Starts both option lists empty, so a view can enumerate them before they are filled.
        /// </summary>
        public ListarPlanNegocioViewModel()
        {
            Anios = new List<SelectListItem>();
            UnidadesNegocio = new List<SelectListItem>();
        }
    }

    public class RecursosViewModel
    {
        public RecursosViewModel()
        {
        }
        
        public String Text { get; set; }

        public String Value { get; set; }

        public Double Porcentaje { get; set; }
    }
}
