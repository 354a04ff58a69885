using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para gestionar los datos de editar jerarquía de aprobación grupo.
    /// </summary>
    public class EditarJerarquiaAprobacionGrupoViewModel
    {
        /// <summary>
        /// Identificador del grupo.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Orden.
        /// </summary>
        public int Orden { get; set; }

        /// <summary>
        /// Nombre del grupo.
        /// </summary>
        public string Grupo { get; set; }

        /// <summary>
        /// Lists the group's users with their display names.
        /// JerarquiaAprobacionGrupoViewModel.Usuarios, by contrast, holds only ids. This list stays
        /// null unless assigned.
        /// </summary>
        public List<EditarJerarquiaAprobacionGrupoUsuarioViewModel> Usuarios { get; set; }

        /// <summary>
        /// Identificador de la posición de rentabilidad.
        /// </summary>
        public int? PosicionRentabilidadId { get; set; }

        /// <summary>
        /// Pairs a user id with a name so the edit view can show who belongs to the group. Note
        /// that PosicionRentabilidadId is nullable here but a required int in
        /// JerarquiaAprobacionGrupoCrearViewModel.
        /// </summary>
        public class EditarJerarquiaAprobacionGrupoUsuarioViewModel
        {
            /// <summary>
            /// This is the user's id, not the group's; the group id is the outer Id.
            /// </summary>
            public long Id { get; set; }

            public string Nombre { get; set; }
        }
    }
    /// <summary>
    /// View model para gestionar los datos de crear jerarquía de aprobación grupo.
    /// </summary>
    public class JerarquiaAprobacionGrupoCrearViewModel
    {
        /// <summary>
        /// Identificador del tipo de jerarquía de aprobación.
        /// </summary>
        public long JerarquiaAprobacionTipoId { get; set; }

        /// <summary>
        /// Identificador de la jerarquía de aprobación grupo.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Orden.
        /// </summary>
        public int Orden { get; set; }

        /// <summary>
        /// Nombre del grupo.
        /// </summary>
        [Required]
        [Display(Name = "Grupo (*)")]
        [StringLength(100, MinimumLength = 5)]
        public string Grupo { get; set; }

        /// <summary>
        /// Identificador de la posición de rentabilidad.
        /// </summary>
        [Required]
        [Display(Name = "Posición de rentabilidad (*)")]
        public int PosicionRentabilidadId { get; set; }

        /// <summary>
        /// Lista de posiciones de rentabilidad.
        /// </summary>
        public List<SelectListItem> ListaPosicionesRentabilidad { get; set; }

        /// <summary>
        /// Lista de usuarios.
        /// </summary>
        public List<SelectListItem> ListaUsuarios { get; set; }

        /// <summary>
        /// Estado.
        /// </summary>
        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }
    /// <summary>
    /// View model para gestionar los datos de listar jerarquía de aprobación grupos.
    /// </summary>
    public class JerarquiaAprobacionListarGruposViewModel
    {

    }
}
