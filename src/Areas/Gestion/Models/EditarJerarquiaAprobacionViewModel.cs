using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para gestionar los datos de editar jerarquía de aprobación.
    /// </summary>
    public class EditarJerarquiaAprobacionViewModel
    {
        /// <summary>
        /// Identificador.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Identificador del tipo de jerarquía de aprobación.
        /// </summary>
        [Required]
        public long JerarquiaAprobacionTipoId { get; set; }

        /// <summary>
        /// Empresa(s).
        /// </summary>
        [Display(Name = "Empresa")]
        public string Empresa { get; set; }

        /// <summary>
        /// Cliente(s).
        /// </summary>
        [Display(Name = "Cliente")]
        public string Cliente { get; set; }

        /// <summary>
        /// Centro(s) de costo.
        /// </summary>
        [Display(Name = "Centro de costo")]
        public string CentroCosto { get; set; }

        /// <summary>
        /// Porcentaje de rentabilidad.
        /// </summary>
        [Display(Name = "Porcentaje de rentabilidad (*)")]
        public float? PorcentajeRentabilidad { get; set; }

        /// <summary>
        /// Lista de grupos.
        /// </summary>
        public List<JerarquiaAprobacionGrupoViewModel> Grupos { get; set; }
    }

    /// <summary>
    /// View model para gestionar los datos de jerarquía de aprobación grupos.
    /// </summary>
    public class JerarquiaAprobacionGrupoViewModel
    {
        /// <summary>
        /// Orden.
        /// </summary>
        public int Orden { get; set; }

        /// <summary>
        /// Nombre del grupo.
        /// </summary>
        public string Grupo { get; set; }

        /// <summary>
        /// Identificadores de los usuarios.
        /// </summary>
        public List<long> Usuarios { get; set; }

        /// <summary>
        /// Identificador de la posición de rentabilidad.
        /// </summary>
        public int? PosicionRentabilidadId { get; set; }
    }
}
