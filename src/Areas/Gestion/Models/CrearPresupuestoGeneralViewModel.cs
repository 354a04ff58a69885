using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para gestionar los datos de presupuesto-general.
    /// </summary>
    public class CrearPresupuestoGeneralViewModel
    {
        /// <summary>
        /// Constructor por defecto.
        /// </summary>
        public CrearPresupuestoGeneralViewModel()
        {
            ListarEmpresasPresupuestoGeneral = new List<SelectListItem>();
        }

        /// <summary>
        /// Año del presupuesto general.
        /// </summary>
        [Display(Name = "Año (*)")]
        public int Anio { get; set; }


        /// <summary>
        /// Lista de los años de presupuesto general.
        /// </summary>
        public List<SelectListItem> ListaAnios
        {
            get
            {
                List<SelectListItem> listado = new List<SelectListItem>();
                int anoActual = DateTime.Now.Year;
                int anoBase = anoActual - 10;

                for (int i = anoActual; i >= anoBase; i--)
                    listado.Add(new SelectListItem { Text = i.ToString(), Value = i.ToString() });

                return listado;
            }
        }

        /// <summary>
        /// Identificador de la empresa.
        /// </summary>
        [Required]
        [Display(Name = "Empresas (*)")]
        public long EmpresaId { get; set; }

        /// <summary>
        /// Lista de empresas
        /// </summary>
        public List<SelectListItem> ListarEmpresasPresupuestoGeneral { get; set; }

        /// <summary>
        /// Lista de items a los que se agregaran los valores
        /// </summary>
        public List<Item> Items { get; set; }

        public class Item
        {
            /// <summary>
            /// Identificador del item
            /// </summary>
            public long Id { get; set; }

            /// <summary>
            /// Valor mes
            /// </summary>
            public decimal ValorMes { get; set; }
        }
    }
}
