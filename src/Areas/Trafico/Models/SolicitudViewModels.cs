/*
 * Holds contact data in three shapes, for creating, listing and editing, plus a one-string logo
 * link; none has logic.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SelraVia.Areas.Trafico.Models
{
  /// <summary>
  /// Display names give the label text for MVC label helpers. No field has a validation attribute,
  /// so empty values bind without model-state errors.
  /// </summary>
  public class CrearContactoViewModel
  {
    public long IdSolicitud { get; set; }
    [Display(Name = "Ingrese el Nombre:")]
    public string Nombre { get; set; }
    [Display(Name = "Ingrese el Cargo: ")]
    public string Cargo { get; set; }
    [Display(Name = "Ingrese el Correo:")]
    public string Correo { get; set; }
    [Display(Name = "Ingrese Dirección:")]
    public string Direccion { get; set; }
    [Display(Name = "Ingrese el Teléfono Fijo:")]
    public string Fijo { get; set; }
    [Display(Name = "Ingrese Celular:")]
    public string Celular { get; set; }
    public long UsuarioId { get; set; }
  }

  public class ListarContactosSolicitudViewModel
  {
    public long SolicitudId { get; set; }
    public string Nombre { get; set; }
    public string Cargo { get; set; }
    public string Correo { get; set; }
    public string Direccion { get; set; }
    public string Fijo { get; set; }
    /// <summary>
    /// The mobile number is Cel here and in the editing model but Celular in the creating one, and
    /// the parent id is SolicitudId versus IdSolicitud, so mapping by matching names misses these
    /// fields.
    /// </summary>
    public string Cel { get; set; }
    public long ContactoId { get; set; }
  }
  /// <summary>
  /// Identified by ContactoId alone, with no parent request id or user id.
  /// </summary>
  public class EditarContactoSolicitudViewModel
  {
    public long ContactoId { get; set; }
    public string Nombre { get; set; }
    public string Cargo { get; set; }
    public string Correo { get; set; }
    public string Direccion { get; set; }
    public string Fijo { get; set; }
    public string Cel { get; set; }
  }

  public class LinkLogoEmpresa
  {
    public string Logo { get; set; }
  }
}
