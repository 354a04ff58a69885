/*
 * Defines the data shapes for the task workflow: list rows, a detail view, forms to create,
 * answer, cancel or finish a task and to move its delivery date, change-history rows, and values
 * for outgoing emails. TareaUsuarioViewModel, TareaArchivoViewModel and TareaPiezaArteViewModel
 * are the shared parts nested as lists inside most of the others. Input forms carry
 * DataAnnotations rules plus Fecha and Hora attributes with .NET format strings, and keep dates
 * and times as strings, so any parsing happens outside these classes. The only code is
 * constructors that pre-create some lists; lists they leave out stay null until assigned.
 */
using BL.General;
using Newtonsoft.Json;
using SelraVia.Helpers;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;
using DataAnnotationsExtensions;
using BL.Parametrizacion;

namespace SelraVia.Areas.Trafico.Models
{
  /// <summary>
  /// One row of a task list. Ids and the state id are 64-bit while TotalArchivos is an int; dates,
  /// times and the creation timestamp are preformatted text.
  /// </summary>
  public class TareaViewModel
  {
    public Int64 Id { get; set; }
    public Int64 OrdenTrabajoId { get; set; }

    public string Numero { get; set; }
    public string Titulo { get; set; }
    public string DepartamentoTrafico { get; set; }
    public string Tipo { get; set; }
    public string FechaEntrega { get; set; }
    public string HoraEntrega { get; set; }
    public string Estado { get; set; }
    public Int64 EstadoId { get; set; }

    public string EnviadaPor { get; set; }
    public Int64 EnviadaPorId { get; set; }
    public string FechaHoraCreacion { get; set; }
    /// <summary>
    /// The three action flags default to false, so an action stays off unless whoever builds the
    /// row turns it on.
    /// </summary>
    public bool Editar { get; set; }
    public bool Responder { get; set; }
    public bool Finalizar { get; set; }

    public List<TareaUsuarioViewModel> Usuarios { get; set; }
    public int TotalArchivos { get; set; }
  }

  /// <summary>
  /// One user tied to a task. TipoAsignacion and TipoAsignacionId give the assignment as label and
  /// id; Lectura is a flag paired with a timestamp string.
  /// </summary>
  public class TareaUsuarioViewModel
  {
    public Int64 UsuarioId { get; set; }
    public string Nombre { get; set; }
    public string TipoAsignacion { get; set; }
    public Int64 TipoAsignacionId { get; set; }
    public bool Lectura { get; set; }
    public string FechaHoraLectura { get; set; }
  }

  /// <summary>
  /// A file entry as name and path; its ArchivosCount is separate from the ArchivosCount on the
  /// parent models.
  /// </summary>
  public class TareaArchivoViewModel
  {
    public string Nombre { get; set; }
    public string Path { get; set; }
    public int ArchivosCount { get; set; }
  }

  public class TareaCrearViewModel
  {
    /// <summary>
    /// Creates the option and file lists so a view can enumerate them on a fresh form without null
    /// checks. ListaResponsables and ListaAsignados are not created and stay null unless the binder
    /// or caller fills them.
    /// </summary>
    public TareaCrearViewModel()
    {
       ListaDepartamentosTrafico = new List<SelectListItem>();
       ListaArchivos = new List<FileP>();
       ListaPresupuestos = new List<SelectListItem>();
    }

    public Int64 OrdenTrabajoId { get; set; }

    [Display(Name = "Departamento (*)")]
    public Int64 DepartamentoTraficoId { get; set; }
    public List<SelectListItem> ListaDepartamentosTrafico { get; set; }

    [Display(Name = "Director(es) (*)")]
    public List<Int64> ListaResponsables { get; set; }

    [Display(Name = "Asignado(s) (*)")]
    public List<Int64> ListaAsignados { get; set; }

    /// <summary>
    /// Required rejects null, empty and whitespace-only text. The format dd/MM/yyyy is two-digit
    /// day, two-digit month and four-digit year, separated by slashes, in that order.
    /// </summary>
    [Required]
    [Fecha("dd/MM/yyyy")]
    [Display(Name = "Fecha de Entrega (*)")]
    public string FechaEntrega { get; set; }

    /// <summary>
    /// In h:mm tt the hour is on a 12-hour clock without a leading zero, minutes take two digits
    /// and tt is the culture's AM/PM designator, so nine in the morning is 9:00 followed by that
    /// designator.
    /// </summary>
    [Required]
    [Hora("h:mm tt")]
    [Display(Name = "Hora de Entrega (*)")]
    public string HoraEntrega { get; set; }

    [Display(Name = "Tipo de Tarea (*)")]
    public Int64 TipoId { get; set; }

    /// <summary>
    /// Titulo and Descripcion are required but have no length limit, unlike the 250-character
    /// Observaciones on the cancel, finish and date-change forms.
    /// </summary>
    [Required]
    [Display(Name = "Título (*)")]
    public string Titulo { get; set; }

    [Required]
    [Display(Name = "Descripción (*)")]
    public string Descripcion { get; set; }

    /// <summary>
    /// An unchecked or absent value binds as false; PresupuestoId is nullable, so null means no
    /// budget was picked.
    /// </summary>
    [Display(Name = "Aprobar presupuesto cliente")]
    public bool AprobarPresupuestoCliente { get; set; }

    [Display(Name = "Presupuesto")]
    public Int64? PresupuestoId { get; set; }
    public List<SelectListItem> ListaPresupuestos { get; set; }

    public List<FileP> ListaArchivos { get; set; }
  }

  /// <summary>
  /// Values for the task-creation email; every member is a string, so dates, times and the link
  /// must be formatted before being set.
  /// </summary>
  public class CrearTareaEmail
  {
    public string OrdenTrabajoCodigo { get; set; }
    public string Numero { get; set; }
    public string Titulo { get; set; }
    public string Descripcion { get; set; }
    public string FechaEntrega { get; set; }
    public string HoraEntrega { get; set; }
    public string Empresa { get; set; }
    public string Cliente { get; set; }
    public string Producto { get; set; }
    public string EnviadoPor { get; set; }
    public string FechaHora { get; set; }
    public string Link { get; set; }
  }

  /// <summary>
  /// Values for the client-approval email. PresupuestoId is a string here, unlike the Int64? budget
  /// id on the task forms.
  /// </summary>
  public class AprobacionClienteEmailViewModel
  {
    public string PresupuestoId { get; set; }
    public string VersionInterna { get; set; }
    public string VersionExterna { get; set; }
    public string PresupuestoTipo { get; set; }
    public string Empresa { get; set; }
    public string Cliente { get; set; }
    public string Producto { get; set; }
    public string OrdenTrabajo { get; set; }
    public string AprobadoPor { get; set; }
    public string CorreoPersonal { get; set; }
    public string CorreoEmpresarial { get; set; }
    public string FechaHora { get; set; }
    public string Link { get; set; }
  }

  /// <summary>
  /// TareaPendienteViewModel, TareaContestadaViewModel and TareaAsignadaViewModel have identical
  /// members but no shared base type, so a field added to one must be added to the others by hand.
  /// Unlike TareaViewModel they carry OrdenTrabajo as text plus Descripcion, and have no action
  /// flags.
  /// </summary>
  public class TareaPendienteViewModel
  {
    public Int64 Id { get; set; }
    public string OrdenTrabajo { get; set; }
    public string Numero { get; set; }
    public string Tipo { get; set; }
    public string Titulo { get; set; }
    public string Descripcion { get; set; }
    public string DepartamentoTrafico { get; set; }
    public string EnviadaPor { get; set; }
    public string FechaEntrega { get; set; }
    public string HoraEntrega { get; set; }
    public string FechaHoraCreacion { get; set; }
    public string Estado { get; set; }
    public int TotalArchivos { get; set; }
    public List<TareaUsuarioViewModel> Usuarios { get; set; }
  }

  public class TareaContestadaViewModel
  {
    public Int64 Id { get; set; }
    public string OrdenTrabajo { get; set; }
    public string Numero { get; set; }
    public string Tipo { get; set; }
    public string Titulo { get; set; }
    public string Descripcion { get; set; }
    public string DepartamentoTrafico { get; set; }
    public string EnviadaPor { get; set; }
    public string FechaEntrega { get; set; }
    public string HoraEntrega { get; set; }
    public string FechaHoraCreacion { get; set; }
    public string Estado { get; set; }
    public int TotalArchivos { get; set; }
    public List<TareaUsuarioViewModel> Usuarios { get; set; }
  }

  public class TareaAsignadaViewModel
  {
    public Int64 Id { get; set; }
    public string OrdenTrabajo { get; set; }
    public string Numero { get; set; }
    public string Tipo { get; set; }
    public string Titulo { get; set; }
    public string Descripcion { get; set; }
    public string DepartamentoTrafico { get; set; }
    public string EnviadaPor { get; set; }
    public string FechaEntrega { get; set; }
    public string HoraEntrega { get; set; }
    public string FechaHoraCreacion { get; set; }
    public string Estado { get; set; }
    public int TotalArchivos { get; set; }
    public List<TareaUsuarioViewModel> Usuarios { get; set; }
  }

  /// <summary>
  /// Detail of one task, with cancellation and finishing timestamps and notes beside the base
  /// fields.
  /// </summary>
  public class TareaConsultarViewModel
  {
    /// <summary>
    /// Only Usuarios is created; Archivos and PiezasArte stay null until assigned, so a view
    /// iterating them needs them set first.
    /// </summary>
    public TareaConsultarViewModel()
    {
      Usuarios = new List<TareaUsuarioViewModel>();
    }

    public Int64 Id { get; set; }

    [Display(Name = "Orden de trabajo")]
    public string OrdenTrabajo { get; set; }

    [Display(Name = "Tipo")]
    public string TipoTarea { get; set; }

    [Display(Name = "Número")]
    public string Numero { get; set; }

    [Display(Name = "Título")]
    public string Titulo { get; set; }

    [Display(Name = "Descripción")]
    public string Descripcion { get; set; }

    [Display(Name = "Departamento de tráfico")]
    public string DepartamentoTrafico { get; set; }

    /// <summary>
    /// Nullable: null when no client-approved budget is linked; only the id is held, not its name.
    /// </summary>
    [Display(Name = "Presupuesto aprobado por el cliente")]
    public Int64? PresupuestoId { get; set; }

    [Display(Name = "Enviada por")]
    public string EnviadaPor { get; set; }
    public Int64 EnviadaPorId { get; set; }

    [Display(Name = "Fecha de entrega")]
    public string FechaEntrega { get; set; }

    [Display(Name = "Hora de entrega")]
    public string HoraEntrega { get; set; }

    [Display(Name = "Fecha y hora de creación")]
    public string FechaHoraCreacion { get; set; }

    [Display(Name = "Estado")]
    public string Estado { get; set; }

    public Int64 EstadoId { get; set; }

    // usuarios
    public List<TareaUsuarioViewModel> Usuarios { get; set; }


    // archivos
    [Display(Name = "Archivo(s)")]
    public List<TareaArchivoViewModel> Archivos { get; set; }
    /// <summary>
    /// Stored on its own, not derived from Archivos, so it is not updated when that list changes.
    /// </summary>
    public int ArchivosCount { get; set; }

    // piezas de arte
    [Display(Name = "Pieza(s) de arte")]
    public List<TareaPiezaArteViewModel> PiezasArte { get; set; }

    // cancelar    
    [Display(Name = "Fecha y hora cancelación")]
    public string FechaHoraCancelacion { get; set; }

    [Display(Name = "Observaciones cancelación")]
    public string ObservacionesCancelacion { get; set; }

    // finalizar
    [Display(Name = "Fecha y hora finalización")]
    public string FechaHoraFinalizacion { get; set; }

    [Display(Name = "Observaciones finalización")]
    public string ObservacionesFinalizacion { get; set; }


    // variables de verificación de acción
    public bool Editar { get; set; }
    public bool Responder { get; set; }
    public bool Finalizar { get; set; }
  }
  /// <summary>
  /// Form for answering a task: it repeats the create-form fields and adds the task's own Id and
  /// Numero plus art-piece selection.
  /// </summary>
  public class TareaResponderViewModel
  {
    /// <summary>
    /// Creates the option, file and ListaPiezasArte lists; PiezasArte, ListaResponsables and
    /// ListaAsignados are left null.
    /// </summary>
    public TareaResponderViewModel()
    {
      ListaDepartamentosTrafico = new List<SelectListItem>();
      ListaPresupuestos = new List<SelectListItem>();
      ListaArchivos = new List<FileP>();
      ListaTiposPiezasArte = new List<SelectListItem>();
      ListaPiezasArte = new List<TareaPiezaArteViewModel>();
    }

    public Int64 Id { get; set; }
    public string Numero { get; set; }
    public Int64 OrdenTrabajoId { get; set; }

    [Display(Name = "Departamento (*)")]
    public Int64 DepartamentoTraficoId { get; set; }
    public List<SelectListItem> ListaDepartamentosTrafico { get; set; }

    [Display(Name = "Director(es) (*)")]
    public List<Int64> ListaResponsables { get; set; }

    [Display(Name = "Asignado(s) (*)")]
    public List<Int64> ListaAsignados { get; set; }

    /// <summary>
    /// Same rules as on the create form: required, with day/month/year date and 12-hour time
    /// formats.
    /// </summary>
    [Required]
    [Fecha("dd/MM/yyyy")]
    [Display(Name = "Fecha de Entrega (*)")]
    public string FechaEntrega { get; set; }

    [Required]
    [Hora("h:mm tt")]
    [Display(Name = "Hora de Entrega (*)")]
    public string HoraEntrega { get; set; }

    [Display(Name = "Tipo de Tarea (*)")]
    public Int64 TipoId { get; set; }

    [Required]
    [Display(Name = "Título (*)")]
    public string Titulo { get; set; }

    [Required]
    [Display(Name = "Descripción (*)")]
    public string Descripcion { get; set; }

    [Display(Name = "Aprobar presupuesto cliente")]
    public bool AprobarPresupuestoCliente { get; set; }

    [Display(Name = "Presupuesto")]
    public Int64? PresupuestoId { get; set; }
    public List<SelectListItem> ListaPresupuestos { get; set; }

    public List<FileP> ListaArchivos { get; set; }

    /// <summary>
    /// Two lists of this type exist: ListaPiezasArte is pre-created, PiezasArte below is not, and
    /// writing to one does not fill the other.
    /// </summary>
    public List<TareaPiezaArteViewModel> ListaPiezasArte { get; set; }

    /// <summary>
    /// PiezaArteId and CantidadPiezaArte are both nullable, a type picked from ListaTiposPiezasArte
    /// and a count; either may post back empty as null.
    /// </summary>
    [Display(Name = "Pieza de arte")]
    public Int64? PiezaArteId { get; set; }
    public List<SelectListItem> ListaTiposPiezasArte { get; set; }


    [Display(Name = "Cantidad")]
    public int? CantidadPiezaArte { get; set; }

    [Display(Name = "Pieza(s) de arte")]
    public List<TareaPiezaArteViewModel> PiezasArte { get; set; }
  }

  /// <summary>
  /// One art-piece line. Cantidad is a non-nullable int, so a null CantidadPiezaArte from the
  /// answer form must be handled before it is copied here.
  /// </summary>
  public class TareaPiezaArteViewModel
  {
    public string PiezaArte { get; set; }
    public Int64 PiezaArteId { get; set; }
    public int Cantidad { get; set; }
  }

  /// <summary>
  /// Cancellation form: the task fields are shown for context and Observaciones is the input. With
  /// no constructor, Usuarios, Archivos and PiezasArte are null until assigned.
  /// </summary>
  public class TareaCancelarViewModel
  {
    public Int64 Id { get; set; }

    [Display(Name = "Orden de trabajo")]
    public string OrdenTrabajo { get; set; }

    [Display(Name = "Tipo")]
    public string TipoTarea { get; set; }

    [Display(Name = "Número")]
    public string Numero { get; set; }

    [Display(Name = "Título")]
    public string Titulo { get; set; }

    [Display(Name = "Descripción")]
    public string Descripcion { get; set; }

    [Display(Name = "Departamento de tráfico")]
    public string DepartamentoTrafico { get; set; }

    [Display(Name = "Presupuesto aprobado por el cliente")]
    public Int64? PresupuestoId { get; set; }

    [Display(Name = "Enviada por")]
    public string EnviadaPor { get; set; }
    public Int64 EnviadaPorId { get; set; }

    [Display(Name = "Fecha prometida")]
    public string FechaEntrega { get; set; }

    [Display(Name = "Hora de Entrega")]
    public string HoraEntrega { get; set; }

    [Display(Name = "Fecha Creación")]
    public string FechaHoraCreacion { get; set; }

    [Display(Name = "Estado")]
    public string Estado { get; set; }

    public Int64 EstadoId { get; set; }

    // variables de verificación de acción
    public bool Editar { get; set; }
    public bool Responder { get; set; }
    public bool Finalizar { get; set; }

    // Usuarios
    public List<TareaUsuarioViewModel> Usuarios { get; set; }

    // Archivos
    [Display(Name = "Archivo(s)")]
    public List<TareaArchivoViewModel> Archivos { get; set; }
    public int ArchivosCount { get; set; }

    // piezas de arte
    [Display(Name = "Pieza(s) de arte")]
    public List<TareaPiezaArteViewModel> PiezasArte { get; set; }

    /// <summary>
    /// Required and at most 250 characters: a 251-character note fails StringLength, and an empty
    /// or whitespace-only one fails Required.
    /// </summary>
    [Required]
    [StringLength(250)]
    [Display(Name = "Observaciones")]
    public string Observaciones { get; set; }
  }

  /// <summary>
  /// Finishing form with the same members as TareaCancelarViewModel in a different order; it too
  /// leaves every list null.
  /// </summary>
  public class TareaFinalizarViewModel
  {
    public Int64 Id { get; set; }

    [Display(Name = "Orden de trabajo")]
    public string OrdenTrabajo { get; set; }

    [Display(Name = "Tipo")]
    public string TipoTarea { get; set; }

    [Display(Name = "Número")]
    public string Numero { get; set; }

    [Display(Name = "Título")]
    public string Titulo { get; set; }

    [Display(Name = "Descripción")]
    public string Descripcion { get; set; }

    [Display(Name = "Departamento de tráfico")]
    public string DepartamentoTrafico { get; set; }

    [Display(Name = "Presupuesto aprobado por el cliente")]
    public Int64? PresupuestoId { get; set; }

    [Display(Name = "Enviada por")]
    public string EnviadaPor { get; set; }
    public Int64 EnviadaPorId { get; set; }

    [Display(Name = "Fecha prometida")]
    public string FechaEntrega { get; set; }

    [Display(Name = "Hora de Entrega")]
    public string HoraEntrega { get; set; }

    [Display(Name = "Fecha Creación")]
    public string FechaHoraCreacion { get; set; }

    [Display(Name = "Estado")]
    public string Estado { get; set; }

    public Int64 EstadoId { get; set; }

    // variables de verificación de acción
    public bool Editar { get; set; }
    public bool Responder { get; set; }
    public bool Finalizar { get; set; }

    // Archivos
    public int ArchivosCount { get; set; }
    public List<TareaUsuarioViewModel> Usuarios { get; set; }

    [Display(Name = "Archivo(s)")]
    public List<TareaArchivoViewModel> Archivos { get; set; }

    // piezas de arte
    [Display(Name = "Pieza(s) de arte")]
    public List<TareaPiezaArteViewModel> PiezasArte { get; set; }

    [Required]
    [StringLength(250)]
    [Display(Name = "Observaciones")]
    public string Observaciones { get; set; }
  }

  /// <summary>
  /// Form to change a task's delivery date and time: it shows the current FechaEntrega and
  /// HoraEntrega as text and takes FechaEntregaNueva, HoraEntregaNueva and a required note.
  /// </summary>
  public class TareaEditarFechaHoraEntregaViewModel
  {
    public TareaEditarFechaHoraEntregaViewModel()
    {
      // Only the department list is created; the id lists and the display lists stay null.
      ListaDepartamentosTrafico = new List<SelectListItem>();
    }

    // departamento nuevo solicitado
    public Int64 OrdenTrabajoId { get; set; }

    [Display(Name = "Departamento")]
    public Int64? DepartamentoTraficoId { get; set; }
    public List<SelectListItem> ListaDepartamentosTrafico { get; set; }

    [Display(Name = "Director(es) (*)")]
    public List<Int64> ListaResponsables { get; set; }

    [Display(Name = "Asignado(s) (*)")]
    public List<Int64> ListaAsignados { get; set; }

    public Int64 Id { get; set; }

    [Display(Name = "Orden de trabajo")]
    public string OrdenTrabajo { get; set; }

    [Display(Name = "Tipo")]
    public string TipoTarea { get; set; }

    [Display(Name = "Número")]
    public string Numero { get; set; }

    [Display(Name = "Título")]
    public string Titulo { get; set; }

    [Display(Name = "Descripción")]
    public string Descripcion { get; set; }

    [Display(Name = "Departamento de tráfico")]
    public string DepartamentoTrafico { get; set; }

    [Display(Name = "Presupuesto aprobado por el cliente")]
    public Int64? PresupuestoId { get; set; }

    [Display(Name = "Enviada por")]
    public string EnviadaPor { get; set; }
    public Int64 EnviadaPorId { get; set; }

    [Display(Name = "Fecha prometida")]
    public string FechaEntrega { get; set; }

    [Display(Name = "Hora de Entrega")]
    public string HoraEntrega { get; set; }

    [Display(Name = "Fecha Creación")]
    public string FechaHoraCreacion { get; set; }

    [Display(Name = "Estado")]
    public string Estado { get; set; }

    public Int64 EstadoId { get; set; }

    // variables de verificación de acción
    public bool Editar { get; set; }
    public bool Responder { get; set; }
    public bool Finalizar { get; set; }

    // usuarios
    public List<TareaUsuarioViewModel> Usuarios { get; set; }

    // archivos
    [Display(Name = "Archivo(s)")]
    public List<TareaArchivoViewModel> Archivos { get; set; }
    public int ArchivosCount { get; set; }

    // piezas de arte
    [Display(Name = "Pieza(s) de arte")]
    public List<TareaPiezaArteViewModel> PiezasArte { get; set; }

    /// <summary>
    /// The new values follow the same required date and 12-hour time formats as on creation; the
    /// current values above carry no validation attributes.
    /// </summary>
    [Required]
    [Fecha("dd/MM/yyyy")]
    [Display(Name = "Fecha de entrega nueva (*)")]
    public string FechaEntregaNueva { get; set; }

    [Required]
    [Hora("h:mm tt")]
    [Display(Name = "Hora de entrega nueva (*)")]
    public string HoraEntregaNueva { get; set; }
    
    /// <summary>
    /// Same required note of at most 250 characters as on cancellation.
    /// </summary>
    [Required]
    [StringLength(250)]
    [Display(Name = "Observaciones")]
    public string Observaciones { get; set; }
  }

  /// <summary>
  /// One delivery-date change: old and new date and time as separate strings, with the modifier's
  /// name and the change timestamp.
  /// </summary>
  public class TareaListarCambiosFechaHoraEntregaViewModel
  {
    public Int64 TareaId { get; set; }
    public string Numero { get; set; }
    public string FechaAntigua { get; set; }
    public string HoraAntigua { get; set; }
    public string FechaNueva { get; set; }
    public string HoraNueva { get; set; }
    public string Observaciones { get; set; }
    public string NombreModificador { get; set; }
    public string FechaHoraModificacion { get; set; }
  }
  /// <summary>
  /// A history row where the change moment is split into FechaCambio and HoraCambio, while the
  /// previous and new values are single strings with no separate time.
  /// </summary>
  public class HistorialFechaViewModel
  {
    public string RealizadoPor { get; set; }
    public string FechaCambio { get; set; }
    public string HoraCambio { get; set; }
    public string FechaAnterior { get; set; }
    public string NuevaFecha { get; set; }
    public string Observaciones { get; set; }
  }
  public class PresupuestosViewModel
  {
    public Int64 Id { get; set; }
    public string Nombre { get; set; }
  }

  public class ListarTareaStatusClienteViewModel
  {
    public Int64 TareaId { get; set; }
    public string Numero { get; set; }
  }

  /// <summary>
  /// A client status entry whose members, including the delivery date and creation timestamp, are
  /// all strings.
  /// </summary>
  public class TareaStatusClienteViewModel
  {
    public string StatusCliente { get; set; }
    public string Observaciones { get; set; }
    public string FechaEntrega { get; set; }
    public string NombreCreador { get; set; }
    public string FechaHoraCreacion { get; set; }
  }
}
