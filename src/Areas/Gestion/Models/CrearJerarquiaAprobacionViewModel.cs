using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para gestionar los datos de crear jerarquía de aprobación.
    /// </summary>
    public class CrearJerarquiaAprobacionViewModel
    {
        /// <summary>
        /// Constructor por defecto.
        /// </summary>
        public CrearJerarquiaAprobacionViewModel()
        {
            // Only the client and cost-center lists start empty. ListaAprobacionJerarquias and
            // ListaEmpresas are not created here and stay null until assigned.
            this.ListaClientes = new List<SelectListItem>();
            // The selected-id lists Empresas, Clientes and CentrosCosto are not created either, so
            // they stay null when nothing is posted for them. The same applies to Grupos.
            this.ListaCentrosCosto = new List<SelectListItem>(); 
        }

        /// <summary>
        /// Identificador del tipo de jerarquía de aprobación.
        /// </summary>
        [Required]
        public long JerarquiaAprobacionTipoId { get; set; }

        /// <summary>
        /// Lista de tipos de jerarquía de aprobación.
        /// </summary>
        public List<SelectListItem> ListaAprobacionJerarquias { get; set; }

        /// <summary>
        /// Empresas.
        /// </summary>
        [Display(Name = "Empresa(s)")]
        public List<long> Empresas { get; set; }

        /// <summary>
        /// Lista de empresas.
        /// </summary>
        public List<SelectListItem> ListaEmpresas { get; set; }

        /// <summary>
        /// Identificadores de los clientes.
        /// </summary>
        [Display(Name = "Cliente(s)")]
        public List<long> Clientes { get; set; }

        /// <summary>
        /// Lista de clientes.
        /// </summary>
        public List<SelectListItem> ListaClientes { get; set; }

        /// <summary>
        /// Identificadores de los centros de costo.
        /// </summary>
        [Display(Name = "Centro(s) de costo")]
        public List<long> CentrosCosto { get; set; }

        /// <summary>
        /// Lista de centro(s) de costo.
        /// </summary>
        public List<SelectListItem> ListaCentrosCosto { get; set; }

        /// <summary>
        /// Porcentaje de rentabilidad.
        /// </summary>
        [Display(Name = "Porcentaje de rentabilidad (*)")]
        public float? PorcentajeRentabilidad { get; set; }

        /// <summary>
        /// Grupos.
        /// </summary>
        public List<JerarquiaAprobacionGrupoViewModel> Grupos { get; set; }
    }
}
