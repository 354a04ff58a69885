/*
 * Holds the view models for briefs. CrearBriefOtViewModel carries a new brief: its header fields,
 * its answers as question-id/answer pairs, attached files and an optional task.
 * CrearVersionBriefViewModel carries the same answer and task fields for a new version, plus a
 * required reason and date for the update. VerBriefViewModel and ListarInBriefViewModel carry
 * brief data for display, while PreguntaRespuestaBriefViewModel and PreguntasBriefViewModel pair
 * questions with their types, options and answers. Only the constructors' lists start non-null, so
 * views can enumerate them without checks.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;
using SelraVia.Helpers;

namespace SelraVia.Areas.Trafico.Models
{
    #region [Brief]

    public class CrearVersionBriefViewModel
    {
        /// <summary>
        /// Starts every select list and file list empty and sets existeTarea to false.
        /// ListaPreguntasRespuesta, ListaRtaBrief, ListaDirectores and ListaEjecutivos are not
        /// created here and stay null until a controller or model binding assigns them.
        /// </summary>
        public CrearVersionBriefViewModel()
        {
            ListaArchivos = new List<FileP>();
            ListaDepto = new List<SelectListItem>();
            ListaTareas = new List<SelectListItem>();
            ListaArchivosTarea = new List<FileP>(); 
            existeTarea = false;
        }

        /// <summary>
        /// Nullable, so a version can be built with no user attached.
        /// </summary>
        public long? UsuarioId { get; set; }

        public long OtId { get; set; }
        public long EmpresaId { get; set; }
        public long BriefId { get; set; }

        [Display(Name = "Código OT:")]
        public string Codigo { get; set; }
        
        public long GesBriefId { get; set; }

        [Display(Name = "Tipo de Brief:")]
        public string Nombre { get; set; }
                
        [Display(Name = "Nombre o marca:")]
        public string Producto { get; set; }

        [Display(Name = "Desarrollador:")]
        public string DesarrolladoPor { get; set; }
        
        [Display(Name = "Fecha elaboración:")]
        public string FechaCreacion { get; set; }

        [Display(Name = "Fecha entrega:")]
        public string FechaEntrega { get; set; }
        
        public List<PreguntaRespuestaBriefViewModel> ListaPreguntasRespuesta { get; set; }

        /// <summary>
        /// With [Required], model validation fails when either Observacion or FechaActualizacion is
        /// missing, so a version cannot pass validation without an update reason and date.
        /// </summary>
        [Required]
        [Display(Name = "Motivo actualización:")]
        public string Observacion { get; set; }

        [Required]
        [Display(Name = "Fecha actualización:")]
        public string FechaActualizacion { get; set; }

        /// <summary>
        /// Reuses the nested ListaBrief type of CrearBriefOtViewModel, so creating a brief and
        /// versioning one carry answers in the same question-id/answer shape.
        /// </summary>
        public List<CrearBriefOtViewModel.ListaBrief> ListaRtaBrief { get; set; }
        public List<FileP> ListaArchivos { get; set; }

        /// <summary>
        /// The flag starts false. It sits with its own task file list and the task fields below it
        /// (department, task type, date, hour, title and description).
        /// </summary>
        public bool existeTarea { get; set; }
        public List<FileP> ListaArchivosTarea { get; set; }

        [Display(Name = "Seleccione un Departamento:")]
        public long DeptoId { get; set; }

        public IEnumerable<SelectListItem> ListaDepto { get; set; }

        public long Id { get; set; }

        [Display(Name = "Seleccione el Tipo de Tarea:")]
        public long TareaId { get; set; }

        public IEnumerable<SelectListItem> ListaTareas { get; set; }

        /// <summary>
        /// Date and hour are separate strings with no format attribute, so any parsing or checking
        /// happens where they are consumed.
        /// </summary>
        [Display(Name = "Fecha de Entrega:")]
        public string Fecha { get; set; }

        [Display(Name = "Hora de Entrega:")]
        public string Hora { get; set; }

        [Display(Name = "Ingrese el título del Trabajo:")]
        public string Titulo { get; set; }

        [Display(Name = "Describa el Trabajo:")]
        public string Descripcion { get; set; }

        /// <summary>
        /// Directors and executives are carried as bare ids. These lists are null unless assigned.
        /// </summary>
        public List<long> ListaDirectores { get; set; }

        public List<long> ListaEjecutivos { get; set; }

        /// <summary>
        /// Nullable: null means no budget is linked.
        /// </summary>
        public long? PresupuestoId { get; set; }
    }

    public class VerBriefViewModel
    {
        public long OtId { get; set; }
        public long EmpresaId { get; set; }
        public long BriefId { get; set; }
        public string Codigo { get; set; }
        
        public string Nombre { get; set; }
        
        public string Producto { get; set; }
        
        public string DesarrolladoPor { get; set; }
        
        public string FechaCreacion { get; set; }
        
        public string FechaEntrega { get; set; }

        public List<PreguntaRespuestaBriefViewModel> ListaPreguntasRespuesta { get; set; }
    }

    /// <summary>
    /// One question of a brief with its answer. Opciones is a single string, and the type is held
    /// both as an id and as a name.
    /// </summary>
    public class PreguntaRespuestaBriefViewModel
    {
        public long BriefId { get; set; }       
        public long IdPregunta { get; set; }
        public string Pregunta { get; set; }
        public string Respuesta { get; set; }
        public long TipoPreguntaId { get; set; }
        public string TipoPregunta { get; set; }
        public string Opciones { get; set; }
    }
    #endregion

    public class BriefOtViewModel
    {
        public long OtId { get; set; }
        public long EmpresaId { get; set; }
    }

    public class CrearBriefOtViewModel
    {
        /// <summary>
        /// Same setup as the version model: select lists and file lists start empty, and
        /// existeTarea starts false.
        /// </summary>
        public CrearBriefOtViewModel()
        {
            ListaUniadesNegocio =  new List<SelectListItem>();
            ListaArchivos = new List<FileP>();
            ListaDepto = new List<SelectListItem>();
            ListaTareas = new List<SelectListItem>();
            ListaArchivosTarea = new List<FileP>();
            existeTarea = false;
        }
               
        /// <summary>
        /// The brief type is picked by id from ListaUniadesNegocio.
        /// </summary>
        [Required]
        [Display(Name = "Tipo de Brief:")]
        public long UnidadNegocioId { get; set; }
        public IEnumerable<SelectListItem> ListaUniadesNegocio { get; set; }
             
        public long OtId { get; set; }

        [Display(Name = " Producto o Marca: ")]
        public string Producto { get; set; }

        /// <summary>
        /// FechaEntrega, FechaElaboracion and DesarrolladoPor are required, while Producto is
        /// optional.
        /// </summary>
        [Display(Name = "Fecha entrega: ")]
        [Required]
        public string FechaEntrega { get; set; }

        [Required]
        [Display(Name = "Fecha elaboración: ")]
        public string FechaElaboracion { get; set; }

        [Required]
        [Display(Name = " Desarrolado por: ")]
        public string DesarrolladoPor { get; set; }

        public long? UsuarioId { get; set; }
               
        /// <summary>
        /// A single answer: the question id and its text. CrearVersionBriefViewModel also uses this
        /// type for its answers.
        /// </summary>
        public class ListaBrief
            {
                public long preguntaid { get; set; }
                public string respuesta { get; set; }
        }

        public long BriefId { get; set; }
        public long EmpresaId { get; set; }
        public List<ListaBrief> ListaRtaBrief { get; set; }
        public List<FileP> ListaArchivos { get; set; }
        
        public bool existeTarea { get; set; }

        public List<FileP> ListaArchivosTarea { get; set; }
        
        [Display(Name = "Seleccione un Departamento:")]
        public long DeptoId { get; set; }

        public IEnumerable<SelectListItem> ListaDepto { get; set; }

        public long Id { get; set; }

        [Display(Name = "Seleccione el Tipo de Tarea:")]
        public long TareaId { get; set; }

        public IEnumerable<SelectListItem> ListaTareas { get; set; }

        [Display(Name = "Fecha de Entrega:")]
        public string Fecha { get; set; }

        [Display(Name = "Hora de Entrega:")]
        public string Hora { get; set; }

        [Display(Name = "Ingrese el título del Trabajo:")]
        public string Titulo { get; set; }

        [Display(Name = "Describa el Trabajo:")]
        public string Descripcion { get; set; }

        public List<long> ListaDirectores { get; set; }

        public List<long> ListaEjecutivos { get; set; }

        public long? PresupuestoId { get; set; }
    }

    /// <summary>
    /// A question definition tied to a brief through IdBrief, carrying its type id, type name,
    /// description and options string.
    /// </summary>
    public class PreguntasBriefViewModel
    {
        public long Id { get; set; }
                
        public string Pregunta { get; set; }

        public long TipoPreguntaId { get; set; }

        public string TipoPregunta { get; set; }

        public string Descripcion { get; set; }

        public string Opciones { get; set; }

        public long IdBrief { get; set; }
    }

    /// <summary>
    /// A brief row for listing. It carries the attached file both as a path (RutaArchivo) and as a
    /// URL (UrlArchivo).
    /// </summary>
    public class ListarInBriefViewModel
    {
        public long OtId { get; set; }
        public long EmpresaId { get; set; }
        public string Producto { get; set; }
        public string DesarrolladoPor{ get; set; }
        public string FechaCreacion { get; set; }
        public string FechaEntrega { get; set; }
        public string RutaArchivo { get; set; }

        public string UrlArchivo { get; set; }

        public long BriefId { get; set; }
        }
    
}
