/*
 * Defines the traffic task type row, with department and status as text, and its form, where
 * Nombre needs 5 to 300 characters and a department id must be chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models.TipoTareaTrafico
{
    public class TipoTareaTraficoViewModel
    {
        public long Id { get; set; }

        public String Nombre { get; set; }

        public String DepartamentoTrafico { get; set; }

        public String Estado { get; set; }




    }


    public class RegistroTipoTareaTraficoViewModel
    {
        public long Id { get; set; }

        [Required]
        [Display(Name = "Nombre (*)")]
        [StringLength(300, MinimumLength = 5)]
        public String Nombre { get; set; }

        [Required]
        [Display(Name = "Departamento de trafico (*)")]
        public long DepartamentoTraficoId { get; set; }

        /// <summary>
        /// Options for DepartamentoTraficoId; nothing initializes it, so it is null until the
        /// caller fills it.
        /// </summary>
        public List<SelectListItem> DepartamentosTrafico { get; set; }

        public bool Estado { get; set; }

    }

}
