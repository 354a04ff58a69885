/*
 * Holds the models for a company's client negotiations: the list page header with the company name
 * and logo path, one row per negotiation, and the create form. Rows carry mostly preformatted
 * strings, with Autoretenedor and Estado as integers and taxes as a list of names. The create form
 * collects ids, a float commission, the billing day, the payment term and the selected tax ids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class ListarEmpresaClienteNegociacionViewModel
    {
        public long EmpresaId { get; set; }

        public string NombreComercial { get; set; }
        public string LogoPath { get; set; }
    }

    public class EmpresaClienteNegociacionViewModel
    {
        public long Id { get; set; }

        public string Cliente { get; set; }

        public string TipoRegimen { get; set; }

        public string TipoComision { get; set; }

        public string ValorComision { get; set; }

        public int Autoretenedor { get; set; }

        public string DiaCierreFacturacion { get; set; }

        public string PlazoPago { get; set; }

        public int Estado { get; set; }

        public List<string> Impuestos { get; set; }
    }

    public class CrearEmpresaClienteNegociacionViewModel
    {
        /// <summary>
        /// Both tax lists start empty, so a form rendered or posted without taxes gives an empty
        /// selection rather than null.
        /// </summary>
        public CrearEmpresaClienteNegociacionViewModel()
        {
            Impuestos = new List<long>();
            ListaImpuestos = new List<SelectListItem>();
        }

        public long EmpresaId { get; set; }

        [Display(Name = "Cliente (*)")]
        public long ClienteId { get; set; }
        /// <summary>
        /// ListaClientes, ListaTiposRegimen and ListaTipoComisiones are not created in the
        /// constructor, so they stay null until filled.
        /// </summary>
        public List<SelectListItem> ListaClientes { get; set; }


        [Display(Name = "Tipo de regimen (*)")]
        public long TipoRegimenId { get; set; }
        public List<SelectListItem> ListaTiposRegimen { get; set; }

        [Display(Name = "Tipo de comisión (*)")]
        public long TipoComisionId { get; set; }
        public List<SelectListItem> ListaTipoComisiones { get; set; }    

        [Required]
        [Display(Name = "Valor de la comisión (*)")]
        [Range(0, 100)]
        public float ValorComision { get; set; }

        [Required]
        [Display(Name = "Auto-retenedor (*)")]
        public bool AutoRetenedor { get; set; }

        [Required]
        [Display(Name = "Día de cierre de facturación (*)")]
        [Range(1, 31)]
        public int DiaCierreFacturacion { get; set; }

        /// <summary>
        /// Accepts payment terms from 1 to 90 days; for example, 0 or 120 fails validation.
        /// </summary>
        [Required]
        [Display(Name = "Plazo de pagos (Dias) (*)")]
        [Range(1, 90)]
        public int DiasPlazo { get; set; }

        [Display(Name = "Impuesto(s)")]
        public List<long> Impuestos { get; set; }

        public List<SelectListItem> ListaImpuestos { get; set; }

        /// <summary>
        /// Estado has no validation attribute, and a missing value binds as false.
        /// </summary>
        public bool Estado { get; set; }
    }
}
