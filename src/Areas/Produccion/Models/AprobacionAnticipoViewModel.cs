/*
 * Plain data carriers for the Anticipo approval flow: a list row, input models for raising a
 * request and answering it, a recipient record, three email payloads and approval-chain rows. None
 * of the types holds logic or calls another. MVC model binding fills the input types by property
 * name, and only their Observaciones fields carry validation attributes. Dates and times are kept
 * as preformatted strings, and money as decimal.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using SelraVia.Helpers;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

namespace SelraVia.Areas.Produccion.Models
{
    /// <summary>
    /// One row per request. It carries the group-user and group ids, the budget id and version, and
    /// descriptive text. The status is held both as text (Estado) and as a number (EstadoId), so a
    /// view can show one and branch on the other.
    /// </summary>
    public class AprobacionAnticipoViewModel
    {

        public long Id { get; set; }
        /// <summary>
        /// AprobacionAnticipoResponderViewModel has a property with this same name and type, so a
        /// value read from a row can be posted back under that name and bound directly.
        /// </summary>
        public long AprobacionPresupuestoGrupoUsuarioId { get; set; }
        public long AprobacionPresupuestoGrupoId { get; set; }
        public long PresupuestoId { get; set; }
        public long VersionPresupuesto { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
        public string Producto { get; set; }
        public string OrdenTrabajo { get; set; }
        public string EnviadoPor { get; set; }
        public string FechaHora { get; set; }
        public string Estado { get; set; }
        public int EstadoId { get; set; }
        public long AnticipoId { get; set; }
        public string RazonSolicitud { get; set; }
        public string FechaRegistro { get; set; }
        public string FechaAnticipo { get; set; }
        public string FormaPago { get; set; }
        /// <summary>
        /// Decimal keeps base-ten amounts exact, so adding 0.1 and 0.2 gives exactly 0.3 with no
        /// binary rounding.
        /// </summary>
        public decimal TotalAnticipo { get; set; }
    }


    /// <summary>
    /// Input for raising a request. The two ids have no attributes. On Observaciones, [Required]
    /// rejects null, empty and whitespace-only text, and [MaxLength(255)] rejects 256 characters or
    /// more; either failure marks ModelState invalid.
    /// </summary>
    public class AprobacionAnticipoCrearViewModel
    {
        public long PresupuestoId { get; set; }
        public long AnticipoId { get; set; }
        
        //Observaciones
        [Required]
        [MaxLength(255)]
        [Display(Name = "Observaciones")]

        public string Observaciones { get; set; }
    }

    public class AprobacionAnticipoResponderViewModel
    {
        public long AprobacionPresupuestoGrupoUsuarioId { get; set; }
        //Observaciones
        [Required]
        [MaxLength(255)]
        [Display(Name = "Observaciones")]

        public string Observaciones { get; set; }
        /// <summary>
        /// This field has no attribute, so a response posted without it binds as 0 rather than
        /// failing validation.
        /// </summary>
        public int AprobacionStatusId { get; set; }

    }

    /// <summary>
    /// Recipient record with a full name and two mail addresses, both plain strings.
    /// </summary>
    public class AprobacionAnticipoUsuarioAAprobar
    {
        public string NombreCompleto { get; set; }
        public string CorreoEmpresarial { get; set; }
        public string CorreoPersonal { get; set; }

    }
    /// <summary>
    /// Email payload. It copies the row's descriptive and money fields, drops Estado, EstadoId and
    /// the group ids, and adds both addresses and Link.
    /// </summary>
    public class AprobacionAnticipoEmailViewModel
    {
        public long Id { get; set; }
        public long PresupuestoId { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
        public string Producto { get; set; }
        public string OrdenTrabajo { get; set; }
        public string EnviadoPor { get; set; }
        public string FechaHora { get; set; }
        public long AnticipoId { get; set; }
        public string RazonSolicitud { get; set; }
        public string FechaRegistro { get; set; }
        public string FechaAnticipo { get; set; }
        public string FormaPago { get; set; }
        public decimal TotalAnticipo { get; set; }
        public string CorreoEmpresarial { get; set; }
        public string CorreoPersonal { get; set; }
        public string Link { get; set; }

    }
    /// <summary>
    /// This type has the same member list as AprobacionAnticipoEmailViewModel and
    /// AprobacionAnticipoAprobadaEmailViewModel. The three share no base class, so a field added to
    /// one does not appear in the others.
    /// </summary>
    public class AprobacionAnticipoRechazadaEmailViewModel
    {
        public long Id { get; set; }
        public long PresupuestoId { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
        public string Producto { get; set; }
        public string OrdenTrabajo { get; set; }
        public string EnviadoPor { get; set; }
        public string FechaHora { get; set; }
        public long AnticipoId { get; set; }
        public string RazonSolicitud { get; set; }
        public string FechaRegistro { get; set; }
        public string FechaAnticipo { get; set; }
        public string FormaPago { get; set; }
        public decimal TotalAnticipo { get; set; }
        public string CorreoEmpresarial { get; set; }
        public string CorreoPersonal { get; set; }
        public string Link { get; set; }

    }
    public class AprobacionAnticipoAprobadaEmailViewModel
    {
        public long Id { get; set; }
        public long PresupuestoId { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
        public string Producto { get; set; }
        public string OrdenTrabajo { get; set; }
        public string EnviadoPor { get; set; }
        public string FechaHora { get; set; }
        public long AnticipoId { get; set; }
        public string RazonSolicitud { get; set; }
        public string FechaRegistro { get; set; }
        public string FechaAnticipo { get; set; }
        public string FormaPago { get; set; }
        public decimal TotalAnticipo { get; set; }
        public string CorreoEmpresarial { get; set; }
        public string CorreoPersonal { get; set; }
        public string Link { get; set; }

    }
    /// <summary>
    /// One step of the approval chain. Orden places the step, and group-level and per-user statuses
    /// are kept apart. The response time stays a string.
    /// </summary>
    public class AprobacionAnticipoJerarquiaViewModel

    {
        //Orden de aprobación
        public int Orden { get; set; }

        public string Grupo { get; set; }

        public string Persona { get; set; }
        public int GrupoStatusId { get; set; }
        public int GrupoUsuarioStatusId { get; set; }

        public string Observacion { get; set; }
        public string FechaHoraRespuesta { get;set; }
    }

    public class AprobacionAnticipoListarJerarquiaViewModel

    {
        /// <summary>
        /// Lookup input holding only the AnticipoId whose chain is listed.
        /// </summary>
        public long AnticipoId { get; set; }
    }
    
}
