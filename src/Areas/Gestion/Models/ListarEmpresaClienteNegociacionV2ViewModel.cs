/*
 * Holds the header and filters of the client negotiation list: the company id, name and logo path,
 * a client filter with its options, and a start-to-end range for the negotiation date. The
 * constructor creates the client options list empty, so it is never null right after construction.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class ListarEmpresaClienteNegociacionV2ViewModel
    {
        public ListarEmpresaClienteNegociacionV2ViewModel()
        {
            ListaFiltroClientes = new List<SelectListItem>();
        }
        public long EmpresaId { get; set; }

        public string NombreComercial { get; set; }
        public string LogoPath { get; set; }

        [Display(Name = "Cliente")]
        public string FiltroClienteIds { get; set; }
        public List<SelectListItem> ListaFiltroClientes { get; set; }

        [Display(Name = "Fecha inicio de la negociación")]
        public DateTime FiltroFechaNegociaciónInicio { get; set; }

        [Display(Name = "Fecha final de la negociación")]
        public DateTime FiltroFechaNegociaciónFin { get; set; }
    }
}
