/*
 * Models for a company's cost centers: a row with Estado as text, a list header with the company
 * name and logo path, and create and edit forms with the same rules.
 */
using SelraVia.Helpers;
using PPE.Utils;
using System;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class EmpresaCentroCostoViewModel
    {
        public Int64 Id {get; set;}
        public String Nombre {get; set;}
        /// <summary>
        /// Estado is a String here while the forms use Boolean, so the conversion happens wherever
        /// rows are built.
        /// </summary>
        public String Estado { get; set; }
    }

    public class ListarEmpresaCentroCostoViewModel
    {
        public Int64 EmpresaId {get; set;}
        public String NombreComercial {get; set;}
        public String LogoPath {get; set;}
    }

    public class CrearEmpresaCentroCostoViewModel
    {
        /// <summary>
        /// New cost centers default to Estado true, so the form starts with it set unless the user
        /// clears it.
        /// </summary>
        public CrearEmpresaCentroCostoViewModel()
        {
            this.Estado = true;
        }

        [Required]
        public Int64 EmpresaId {get; set;}
        /// <summary>
        /// Names of 2 to 100 characters pass, so "A" fails and "AB" passes.
        /// </summary>
        [Required]
        [StringLength(100, MinimumLength = 2)]
        [Display(Name="Nombre (*)")]
        public String Nombre { get; set; }
        /// <summary>
        /// Required on a Boolean always passes once bound, since false is a value.
        /// </summary>
        [Required]
        [Display(Name = "Estado (*)")]
        public Boolean Estado {get; set;}
    }

    public class EditarEmpresaCentroCostoViewModel
    {
        [Required]
        public Int64 Id {get; set;}
        [Required]
        public Int64 EmpresaId {get; set;}
        [Required]
        [StringLength(100, MinimumLength = 2)]
        [Display(Name = "Nombre (*)")]
        public String Nombre { get; set; }
        [Required]
        [Display(Name = "Estado (*)")]
        public Boolean Estado {get; set;}
    }
}
