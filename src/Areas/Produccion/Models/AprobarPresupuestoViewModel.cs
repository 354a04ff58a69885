/*
 * Carries budget approval data between controllers, views and emails: a listing row per approval
 * request, the bound forms for requesting and answering an approval, a recipient's contact data,
 * three email payloads and the rows of an approval chain. The types hold no logic and refer to one
 * another only through id fields, so linking a request row to its chain rows depends on matching
 * PresupuestoId values.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Produccion.Models
{
    /// <summary>
    /// One approval request as listed to a user. It carries both the group id and the per-user
    /// group id, so an answer can be tied to the exact user entry through
    /// AprobacionPresupuestoResponderViewModel. FechaHora is text already formatted for display, so
    /// any date logic must parse it first.
    /// </summary>
    public class AprobacionPresupuestoViewModel
    {
        public long Id { get; set; }
        public long AprobacionPresupuestoGrupoId { get; set; }
        public long AprobacionPresupuestoGrupoUsuarioId { get; set; }
        public long PresupuestoId { get; set; }
        public long VersionInterna { get; set; }
        public long VersionExterna { get; set; }
        public string PresupuestoTipo { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
        public string Producto { get; set; }
        public string OrdenTrabajo { get; set; }
        public string EnviadoPor { get; set; }
        public string FechaHora { get; set; }
        /// <summary>
        /// Estado is display text and EstadoId the numeric code; nothing here keeps the two in
        /// step.
        /// </summary>
        public string Estado { get; set; }
        public int EstadoId { get; set; }
    }

    public class AprobacionPresupuestoCrearViewModel
    {
        public long PresupuestoId { get; set; }
        /// <summary>
        /// Observaciones must be non-empty and at most 255 characters for model state to be valid,
        /// the same rule as on the answer form below.
        /// </summary>
        [Required]
        [MaxLength(255)]
        [Display(Name = "Observaciones")]
        public string Observaciones { get; set; }
    }

    public class AprobacionPresupuestoResponderViewModel
    {
        public long AprobacionPresupuestoGrupoUsuarioId { get; set; }
        [Required]
        [MaxLength(255)]
        [Display(Name = "Observaciones")]
        public string Observaciones { get; set; }
        /// <summary>
        /// Answer code for the user entry named by AprobacionPresupuestoGrupoUsuarioId; this model
        /// puts no range check on it.
        /// </summary>
        public int AprobacionStatusId { get; set; }
    }

    public class AprobacionPresupuestoUsuarioAAprobar
    {
        public string NombreCompleto { get; set; }
        public string CorreoEmpresarial { get; set; }
        public string CorreoPersonal { get; set; }
    }

    /// <summary>
    /// Payload for a pending-request email; unlike the rejected and approved payloads it has no
    /// personal or business email fields, and Link is whatever the caller sets.
    /// </summary>
    public class AprobacionPresupuestoEmailViewModel
    {
        public long Id { get; set; }
        public long PresupuestoId { get; set; }
        public long VersionInterna { get; set; }
        public long VersionExterna { get; set; }
        public string PresupuestoTipo { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
        public string Producto { get; set; }
        public string OrdenTrabajo { get; set; }
        public string EnviadoPor { get; set; }
        public string FechaHora { get; set; }
        public string Link { get; set; }
    }

    public class AprobacionPresupuestoRechazadaEmailViewModel
    {
        public long Id { get; set; }
        public long PresupuestoId { get; set; }
        public long VersionInterna { get; set; }
        public long VersionExterna { get; set; }
        public string PresupuestoTipo { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
        public string Producto { get; set; }
        public string OrdenTrabajo { get; set; }
        public string EnviadoPor { get; set; }
        public string CorreoPersonal { get; set; }
        public string CorreoEmpresarial { get; set; }
        public string FechaHora { get; set; }
        public string Link { get; set; }
    }

    /// <summary>
    /// Has the same members as the rejected payload, but the two are distinct types, so one cannot
    /// be passed where the other is expected.
    /// </summary>
    public class AprobacionPresupuestoAprobadaEmailViewModel
    {
        public long Id { get; set; }
        public long PresupuestoId { get; set; }
        public long VersionInterna { get; set; }
        public long VersionExterna { get; set; }
        public string PresupuestoTipo { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
        public string Producto { get; set; }
        public string OrdenTrabajo { get; set; }
        public string EnviadoPor { get; set; }
        public string CorreoPersonal { get; set; }
        public string CorreoEmpresarial { get; set; }
        public string FechaHora { get; set; }
        public string Link { get; set; }
    }

    /// <summary>
    /// One step of the approval chain: Orden gives its position, and the group status and the
    /// per-user status are held as separate codes.
    /// </summary>
    public class AprobacionPresupuestoJerarquiaViewModel
    {
        public int Orden { get; set; }
        public string Grupo { get; set; }
        public string Persona { get; set; }
        public int GrupoStatusId { get; set; }
        public int GrupoUsuarioStatusId { get; set; }
        public string Observacion { get; set; }
        public string FechaHoraRespuesta { get; set; }
    }

    public class AprobacionPresupuestoListarJerarquiaViewModel
    {
        public long PresupuestoId { get; set; }
    }
}
