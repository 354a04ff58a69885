/*
 * Models for comparing the hours users have registered and for filtering by company, month and
 * year, plus small records that pair a user or company with hours, hourly values and percentages.
 * TablaComparativaViewModel groups HorasRegistradas entries under one person. The Lista*
 * properties supply the dropdown options for their matching Id fields.
 */
using SelraVia.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.HorasHombre.Models
{
    public class ComparativoUsuarioViewModel
    {
        /// <summary>
        /// The Fecha attribute is given the day/month/year pattern; this class does not parse the
        /// string itself.
        /// </summary>
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha (*)")]
        public string Fecha { get; set; }
    }
    public class TablaComparativaViewModel
    {

        public int FotoId { get; set; }
        public int UsuarioId { get; set; }
        public string PrimerNombre { get; set; }
        public string SegundoNombre { get; set; }
        public string PrimerApellido { get; set; }
        public string SegundoApellido { get; set; }
        /// <summary>
        /// Joins the four name parts with single spaces and trims only the ends, so "Ana", a null
        /// SegundoNombre, "Ruiz" and "Paz" give "Ana  Ruiz Paz" with two inner spaces.
        /// </summary>
        public string nombre => $"{PrimerNombre} {SegundoNombre} {PrimerApellido} {SegundoApellido}".Trim();
        public List<HorasRegistradas> actividades { get; set; }

    }

    public class HorasRegistradas
    {
        public int Id { get; set; }
        public string horaInicial { get; set; }
        public string horaFinal { get; set; }
        public string cliente { get; set; }
        public string tipoActividad { get; set; }
        public string Ot { get; set; }
        public string Observacion { get; set; }

    }

    public class EmpleadoClienteViewModel
    {
        public long UsuarioId { get; set; }

        [Display(Name = "Seleccione filtro (*)")]
        public long FiltroId { get; set; }

        /// <summary>
        /// The three option lists start empty so views can bind their dropdowns before any items
        /// are loaded.
        /// </summary>
        public EmpleadoClienteViewModel()
        {
            ListaEmpresas = new List<SelectListItem>();
            ListaMes = new List<SelectListItem>();
            ListaAnio = new List<SelectListItem>();
        }

        [Display(Name = "Seleccione la empresa (*)")]
        public long EmpresaId { get; set; }

        public IEnumerable<SelectListItem> ListaEmpresas { get; set; }

        [Display(Name = "Seleccione Mes (*)")]
        public long MesId { get; set; }

        public IEnumerable<SelectListItem> ListaMes { get; set; }

        [Display(Name = "Seleccione Año (*)")]
        public long AnioId { get; set; }

        public IEnumerable<SelectListItem> ListaAnio { get; set; }

    }


    public class UsuarioEmpresaViewModel
    {
        public long UsuarioId { get; set; }
        public string PrimerNombre { get; set; }
        public string SegundoNombre { get; set; }
        public string PrimerApellido { get; set; }
        public string SegundoApellido { get; set; }
        /// <summary>
        /// Unlike nombre above, this result is not trimmed: the format always ends with a space,
        /// and null parts leave their surrounding spaces in place.
        /// </summary>
        public string NombreCompleto { get { return string.Format("{0} {1} {2} {3} ", PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido); } }

    }

    public class EmpleadoClienteUsuariosViewModel
    {
        public long UsuarioId { get; set; }
        public string Nombre { get; set; }
    }

    public class ValorHoraUsuarios
    {
        public long UsuarioId { get; set; }
        public float Valor { get; set; }
    }

    public class EmpresaPorHoras
    {
        public string Empresa { get; set; }
        public long UsuarioId { get; set; }
        public float Horas { get; set; }
        public long EmpresaId { get; set; }
       

    }

    /// <summary>
    /// Every numeric value here except EmpresaId is a float, so sums and percentages built from
    /// these carry single-precision rounding.
    /// </summary>
    public class Total
    {
        public float Valor { get; set; }
        public string Empresa { get; set; }
        public float Horas { get; set; }
        public float Porcentaje { get; set; }
        public long EmpresaId { get; set; }
        public float total { get; set; }

    }

    public class ModalViewModel
    {
        public long EmpresaModalId { get; set; }
    }

}
