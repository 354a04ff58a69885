/*
 * Plain data carriers for approving a budget closure (cierre): a list row, input models to raise
 * and answer a request, a recipient record, three email payloads and approval-chain rows. The list
 * row and the responder share the group-user id name, so a row's id can be posted straight back.
 * Only Observaciones carries validation attributes. Versions are split into internal and external
 * numbers, and dates stay preformatted strings.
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
    /// One row per closure request. It holds the group id and the group-user id, the budget with
    /// both version numbers and its type, descriptive text, and the status as text (Estado) plus
    /// number (EstadoId).
    /// </summary>
    public class AprobacionCierrePresupuestoViewModel
    {

        public long Id { get; set; }
        public long AprobacionCierrePresupuestoGrupoId { get; set; }
        /// <summary>
        /// AprobacionCierrePresupuestoResponderViewModel declares this same name and type, so
        /// binding maps a posted row id onto it without renaming.
        /// </summary>
        public long AprobacionCierrePresupuestoGrupoUsuarioId { get; set; }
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
        public string Estado { get; set; }
        public int EstadoId { get; set; }

    }

    /// <summary>
    /// Input for raising a closure request, keyed by PresupuestoId only. Observaciones must be
    /// non-blank, since [Required] refuses null, empty or whitespace text, and [MaxLength(255)]
    /// caps it at 255 characters.
    /// </summary>
    public class AprobacionCierrePresupuestoCrearViewModel
    {
        public long PresupuestoId { get; set; }
        //Observaciones
        [Required]
        [MaxLength(255)]
        [Display(Name = "Observaciones")]

        public string Observaciones { get; set; }
    }

    public class AprobacionCierrePresupuestoResponderViewModel
    {
        public long AprobacionCierrePresupuestoGrupoUsuarioId { get; set; }
        //Observaciones
        [Required]
        [MaxLength(255)]
        [Display(Name = "Observaciones")]

        public string Observaciones { get; set; }
        /// <summary>
        /// This field has no attribute, so a missing value binds as 0 and still passes validation.
        /// </summary>
        public int AprobacionStatusId { get; set; }

    }

    /// <summary>
    /// Recipient record with a full name and two mail addresses, both plain strings with no format
    /// attributes.
    /// </summary>
    public class AprobacionCierrePresupuestoUsuarioAAprobar
    {
        public string NombreCompleto { get; set; }
        public string CorreoEmpresarial { get; set; }
        public string CorreoPersonal { get; set; }
    }

    /// <summary>
    /// Base email payload. It repeats the row's budget and descriptive fields without Estado,
    /// EstadoId or group ids, adds Link, and has no mail address fields, unlike the two payloads
    /// below.
    /// </summary>
    public class AprobacionCierrePresupuestoEmailViewModel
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

    /// <summary>
    /// This type has the same member list as AprobacionCierrePresupuestoAprobadaEmailViewModel.
    /// Neither inherits from the other, so a change has to be made in both to keep them alike.
    /// </summary>
    public class AprobacionCierrePresupuestoRechazadaEmailViewModel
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

    public class AprobacionCierrePresupuestoAprobadaEmailViewModel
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
    /// One chain step. Orden sets its position, group and per-user statuses are held separately,
    /// and Observacion and FechaHoraRespuesta are strings.
    /// </summary>
    public class AprobacionCierrePresupuestoJerarquiaViewModel
    {
        public int Orden { get; set; }
        public string Grupo { get; set; }
        public string Persona { get; set; }
        public int GrupoStatusId { get; set; }
        public int GrupoUsuarioStatusId { get; set; }
        public string Observacion { get; set; }
        public string FechaHoraRespuesta { get; set; }
    }

    public class AprobacionCierrePresupuestoListarJerarquiaViewModel
    {
        /// <summary>
        /// Lookup input holding the single budget id whose closure chain is listed.
        /// </summary>
        public long PresupuestoId { get; set; }
    }
}
