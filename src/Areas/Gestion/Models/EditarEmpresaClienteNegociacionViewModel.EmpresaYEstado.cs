/*
 * Adds a company id, an active flag and a constructor to the partial edit model for a client
 * negotiation.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public partial class EditarEmpresaClienteNegociacionViewModel
    {
        /// <summary>
        /// Starts both tax lists empty, so a view or the model binder can read or fill them without
        /// first checking for null.
        /// </summary>
        public EditarEmpresaClienteNegociacionViewModel()
        {
            Impuestos = new List<long>();
            ListaImpuestos = new List<SelectListItem>();
        }

        public long EmpresaId { get; set; }
        public bool Estado { get; set; }
    }
}
