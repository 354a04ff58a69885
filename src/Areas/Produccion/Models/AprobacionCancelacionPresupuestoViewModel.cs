/*
 * Plain data carriers for approving a budget cancellation: an input model to raise a request, one
 * to answer it, a recipient record, three email payloads and approval-chain rows. Binding fills
 * the input types by name, and only Observaciones is validated there. Requests are keyed by
 * PresupuestoId alone, and the email payloads carry both an internal and an external version.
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
    /// Unlike the Anticipo request, this one carries only PresupuestoId. Observaciones has the same
    /// rules: it is required, so null, empty or whitespace-only text fails, and it may be at most
    /// 255 characters.
    /// </summary>
    public class AprobacionCancelacionPresupuestoCrearViewModel
    {
        public long PresupuestoId { get; set; }
        //Observaciones
        [Required]
        [MaxLength(255)]
        [Display(Name = "Observaciones")]

        public string Observaciones { get; set; }
    }

    public class AprobacionCancelacionPresupuestoResponderViewModel
    {
        /// <summary>
        /// Note that this id name differs from the one in the Anticipo responder. Posted forms must
        /// use this exact name or the value binds as 0.
        /// </summary>
        public long AprobacionCancelacionPresupuestoGrupoUsuarioId { get; set; }
        //Observaciones
        [Required]
        [MaxLength(255)]
        [Display(Name = "Observaciones")]

        public string Observaciones { get; set; }
        /// <summary>
        /// This has no validation attribute, so a value that is not posted stays 0.
        /// </summary>
        public int AprobacionStatusId { get; set; }

    }

    public class AprobacionCancelacionPresupuestoUsuarioAAprobar
    {
        public string NombreCompleto { get; set; }
        public string CorreoEmpresarial { get; set; }
        public string CorreoPersonal { get; set; }

    }

    /// <summary>
    /// Unlike the rejected and approved payloads below, this payload has no CorreoPersonal or
    /// CorreoEmpresarial; the recipient is carried elsewhere.
    /// </summary>
    public class AprobacionCancelacionPresupuestoEmailViewModel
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
    /// This type has the same member list as
    /// AprobacionCancelacionPresupuestoAprobadaEmailViewModel, only in a separate type with no
    /// shared base.
    /// </summary>
    public class AprobacionCancelacionPresupuestoRechazadaEmailViewModel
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

    public class AprobacionCancelacionPresupuestoAprobadaEmailViewModel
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
    /// This has the same shape as the Anticipo chain row: an order position, group and per-user
    /// statuses kept apart, and the response time as a string.
    /// </summary>
    public class AprobacionCancelacionPresupuestoJerarquiaViewModel
    {
        //Orden de aprobación
        public int Orden { get; set; }
        public string Grupo { get; set; }
        public string Persona { get; set; }
        public int GrupoStatusId { get; set; }
        public int GrupoUsuarioStatusId { get; set; }
        public string Observacion { get; set; }
        public string FechaHoraRespuesta { get; set; }
    }

    public class AprobacionCancelacionPresupuestoListarJerarquiaViewModel
    {
        /// <summary>
        /// Lookup input holding the single budget id whose chain is listed.
        /// </summary>
        public long PresupuestoId { get; set; }
    }

}
