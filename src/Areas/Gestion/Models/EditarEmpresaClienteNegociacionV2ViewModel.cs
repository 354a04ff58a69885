/*
 * Backs the form that edits a client negotiation. It keeps the record id, the client and its
 * options, the commission, the billing cut-off day (1–31), the payment term (1–90 days) and the
 * attached files. Unlike the create form, it carries no start date, type or status.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class EditarEmpresaClienteNegociacionV2ViewModel
    {

        public long Id { get; set; }

        [Display(Name = "Cliente")]
        public long ClienteId { get; set; }
        public decimal Comision { get; set; }
        public List<SelectListItem> ListaClientes { get; set; }

 
        [Display(Name = "Día de cierre de facturación (*)")]
        [Range(1, 31)]
        public int DiaCierreFacturacion { get; set; }

        [Required]
        [Display(Name = "Plazo de pagos (Dias) (*)")]
        [Range(1, 90)]
        public int DiasPlazo { get; set; }
        public List<ClienteNegociacionArchivosViewModel> Archivos { get; set; }

    }
}
