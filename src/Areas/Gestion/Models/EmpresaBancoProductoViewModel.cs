/*
 * Models for bank products held by a company at a bank. They include a list page model with type
 * options and the bank logo, a row model, and create and edit forms that differ only by the
 * product Id. Each form carries EmpresaId and BancoId to identify the company-bank pair, plus a
 * TipoId chosen from ListaTipos, which the constructors start empty.
 */
using SelraVia.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class ListarEmpresaBancoProductoViewModel
    {
        public ListarEmpresaBancoProductoViewModel()
        {
            this.ListaTipos = new List<SelectListItem>();
        }

        public Int64 EmpresaId {get; set;}
        public Int64 BancoId { get; set; }
        public IEnumerable<SelectListItem> ListaTipos {get; set;}
        public ArchivoModel LogoModel {get; set;}
    }

    public class EmpresaBancoProductoViewModel
    {
        public Int64 Id {get; set;}
        public String NumeroCuenta {get; set;}
        public String Nombre {get; set;}
        public String Tipo {get; set;}
        public Boolean Estado {get; set;}
    }

    public class CrearEmpresaBancoProductoViewModel
    {
        public CrearEmpresaBancoProductoViewModel()
        {
            this.ListaTipos = new List<SelectListItem>();
        }

        /// <summary>
        /// Required on these Int64 fields passes for 0, so a missing choice posted as 0 is not
        /// rejected here.
        /// </summary>
        [Required]
        public Int64 EmpresaId {get; set;}
        [Required]
        public Int64 BancoId { get; set; }
        /// <summary>
        /// NumeroCuenta and Nombre have no length or format limit, only Required.
        /// </summary>
        [Required]
        [Display(Name="Número de Cuenta")]
        public String NumeroCuenta {get; set;}
        [Required]
        [Display(Name = "Nombre")]
        public String Nombre {get; set;}
        [Required]
        [Display(Name="Tipo")]
        public Int64 TipoId {get; set;}
        public IEnumerable<SelectListItem> ListaTipos {get; set;}
    }

    public class EditarEmpresaBancoProductoViewModel
    {
        public EditarEmpresaBancoProductoViewModel()
        {
            this.ListaTipos = new List<SelectListItem>();
        }
        /// <summary>
        /// Same fields and rules as the create model, plus the Id of the product being edited.
        /// </summary>
        [Required]
        public Int64 Id {get; set;}
        [Required]
        public Int64 EmpresaId {get; set;}
        [Required]
        public Int64 BancoId { get; set; }
        [Required]
        [Display(Name="Número de Cuenta")]
        public String NumeroCuenta {get; set;}
        [Required]
        [Display(Name = "Nombre")]
        public String Nombre {get; set;}
        [Required]
        [Display(Name="Tipo")]
        public Int64 TipoId {get; set;}
        public IEnumerable<SelectListItem> ListaTipos {get; set;}
    }
}
