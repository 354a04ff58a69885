using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;
using SelraVia.Helpers;

namespace SelraVia.Areas.Trafico.Models
{
    /// <summary>
    /// ViewModel para listado de Solicitudes.
    /// </summary>
    public class TraficoPendienteViewModel
    {
        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public TraficoPendienteViewModel()
        {
            // The chained assignment creates one list and stores that same instance in all three
            // properties. Until one of them is reassigned, an item added through ListaDeptos also
            // appears in ListaGrupos and ListaEstados, and the other way round. Assigning a new
            // list to a property separates only that property from the shared instance.
            ListaDeptos = ListaGrupos = ListaEstados = new List<SelectListItem>();
        }

        /// <summary>
        /// Id del grupo
        /// </summary>
        [Display(Name = "Grupo:")]
        public int[] GrupoId { get; set; }


        /// <summary>
        /// Options for the group select. GrupoId is an int array, so this list can back a
        /// multi-select, while GruposId holds a single group as a long. The two are separate
        /// properties and neither is derived from the other here.
        /// </summary>
        public List<SelectListItem> ListaGrupos { get; set; }
        
        /// <summary>
        /// Id del grupo
        /// </summary>
        [Display(Name = "Grupo: (*)")]
        public long GruposId { get; set; }

        /// <summary>
        /// Id del Departamento
        /// </summary>
        [Required]
        [Display(Name = "Departamento: (*)")]
        public long DeptoId { get; set; }
        /// <summary>
        /// Lista de departamentos
        /// </summary>
        public List<SelectListItem> ListaDeptos { get; set; }
        
        /// <summary>
        /// Id del estado
        /// </summary>
        [Required]
        [Display(Name = "Estado: (*)")]
        public long EstadoId { get; set; }
        /// <summary>
        /// Lista de estados
        /// </summary>
        public List<SelectListItem> ListaEstados { get; set; }
        /// <summary>
        /// Fecha de entrega
        /// </summary>
        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de Entrega; (*)")]
        public string FechaEntrega { get; set; }
        /// <summary>
        /// Título
        /// </summary>
        [Required]
        [Display(Name = "Título: (*)")]
        public string Titulo { get; set; }
        /// <summary>
        /// Nullable, so when no user is bound or assigned the value is null, not 0. Code reading it
        /// meets HasValue false in that case.
        /// </summary>
        public long? UsuarioId { get; set; }
        /// <summary>
        /// Id de la solicitud
        /// </summary>
        public long? IdSolicitud { get; set; }
    }

    /// <summary>
    /// ViewModel para Crear Contacto
    /// </summary>
    public class TraficoPendienteCrearContactoViewModel
    {
        /// <summary>
        /// Id de la solicitud
        /// </summary>
        public long IdSolicitud { get; set; }
        /// <summary>
        /// Primer nombre
        /// </summary>
        [Required]
        [Display(Name = "Primer nombre (*)")]
        [StringLength(100, MinimumLength = 3)]
        public string PrimerNombre { get; set; }
        /// <summary>
        /// Segundo nombre
        /// </summary>
        [Display(Name = "Segundo nombre (*)")]
        [StringLength(100, MinimumLength = 3)]
        public string SegundoNombre { get; set; }
        /// <summary>
        /// Primer apellido
        /// </summary>
        [Required]
        [Display(Name = "Primer apellido (*)")]
        [StringLength(100, MinimumLength = 3)]
        public string PrimerApellido { get; set; }
        /// <summary>
        /// Segundo apellido
        /// </summary>
        [Display(Name = "Segundo apellido (*)")]
        [StringLength(100, MinimumLength = 3)]
        public string SegundoApellido { get; set; }

        /// <summary>
        /// Cargo
        /// </summary>
        [Required]
        [Display(Name = "Cargo")]
        [StringLength(100, MinimumLength = 2)]
        public string Cargo { get; set; }

        /// <summary>
        /// Correo eléctronico
        /// </summary>
        [Required]
        [EmailAddress]
        [Display(Name = "Correo eléctronico (*)")]
        [StringLength(100, MinimumLength = 5)]
        public string CorreoElectronico { get; set; }

        /// <summary>
        /// Teléfono
        /// </summary>
        [Display(Name = "Teléfono")]
        [StringLength(15, MinimumLength = 7)]
        [RegularExpression(@"^[0-9]+([.])?([0-9]+)?$", ErrorMessage = "El campo Teléfono debe ser númerico")]
        public string Telefono { get; set; }
        /// <summary>
        /// Celular
        /// </summary>
        [Display(Name = "Celular")]
        [StringLength(15, MinimumLength = 10)]
        [RegularExpression(@"^[0-9]+([.])?([0-9]+)?$", ErrorMessage = "El campo Celular debe ser númerico")]
        public string Celular { get; set; }
        
        /// <summary>
        /// Fecha de cumpleaños
        /// </summary>
        [Display(Name = "Fecha de cumpleaños (*)")]
        public string FechaCumpleanos { get; set; }
    }

    /// <summary>
    /// ViewModel para listado de búsqueda de contacto.
    /// </summary>
    public class TraficoPendienteBuscarContactoViewModel
    {
        /// <summary>
        /// Id del contacto
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Nombre del contacto
        /// </summary>
        public string NombreCompleto { get; set; }
    }

    /// <summary>
    /// ViewModel para realizar el lsitado de todas las solucitudes asignadas.
    /// </summary>
    public class ListarContactoPendientesViewModel
    {
        /// <summary>
        /// Nombre del responsable o de la persona que hizo el status
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Valor del estado de la solicitud
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// ViewModel para listado de todas las solucitudes asignadas.
    /// </summary>
    public class ListaSolicitudViewModel
    {
        /// <summary>
        /// Lista de responsables
        /// </summary>
        public List<TraficoPendienteReponsableViewModel> Responsables { get; set; }
        /// <summary>
        /// Lista de contactos
        /// </summary>
        public List<TraficoPendienteReponsableViewModel> Contactos { get; set; }

        /// <summary>
        /// Id de la solicitud
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// Título de la solicitud
        /// </summary>
        public string Titulo { get; set; }
        /// <summary>
        /// Departamento de la solicitud
        /// </summary>
        public string Departamento { get; set; }
        /// <summary>
        /// Grupo de la solicitud
        /// </summary>
        public string Grupo { get; set; }
        /// <summary>
        /// Fecha de creación de la solicitud
        /// </summary>
        public string FechaCreacion { get; set; }
        /// <summary>
        /// Nombre del estado de la solicitud
        /// </summary>
        public string Estado { get; set; }
        /// <summary>
        /// Fecha de entrega de la solicitud
        /// </summary>
        public string FechaEntrega { get; set; }
        /// <summary>
        /// Id del estado de la solicitud
        /// </summary>
        public long EstadoId { get; set; }
        /// <summary>
        /// Observación - motivo de la solicitud
        /// </summary>
        public string Observacion { get; set; }
        /// <summary>
        /// Status de la solicitud
        /// </summary>
        public string Status { get; set; } 
    }

    /// <summary>
    /// ViewModel para realizar el lsitado de todas las solucitudes asignadas.
    /// </summary>
    public class TraficoPendienteReponsableViewModel
    {
        /// <summary>
        /// Nombre del responsable o de la persona que hizo el status
        /// </summary>
        public string Nombre { get; set; } 
    }


    /// <summary>
    /// ViewModel para la creación de status
    /// </summary>
    public class TraficoPendienteCrearStatusViewModel
    {
        /// <summary>
        /// Id de la solicitud
        /// </summary>
        public long IdSolicitud { get; set; }

        /// <summary>
        /// Status
        /// </summary>
        [Required]
        [Display(Name = "Status: (*)")]
        public string Status { get; set; }
        /// <summary>
        /// Id usuario
        /// </summary>
        public long UsuarioId { get; set; }
    }

    /// <summary>
    /// ViewModel para la creación de responsables
    /// </summary>
    public class TraficoPendienteCrearResponsableViewModel
    {
        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public TraficoPendienteCrearResponsableViewModel()
        {
            // Starts empty rather than null so the responsible-person select can be rendered
            // before options are assigned.
            Nombre = new List<SelectListItem>();
        }

        /// <summary>
        /// Id de la solicitud
        /// </summary>
        public long IdSolicitud { get; set; }
        
        /// <summary>
        /// Nombre del responsable
        /// </summary>
        [Required]
        [Display(Name = "Nombre: (*)")]
        public long UsuarioId { get; set; }
        /// <summary>
        /// Options only. The selected value posts into UsuarioId, which carries the Required rule
        /// and the "Nombre" label. The name Nombre therefore refers to this option list, not to a
        /// name string.
        /// </summary>
        public IEnumerable<SelectListItem> Nombre { get; set; }

    }

    /// <summary>
    /// ViewModel para listar los status
    /// </summary>
    public class TraficoPendienteHistoricoStatusViewModel
    {
        /// <summary>
        /// Id de la solicitud
        /// </summary>
        public long SolicitudId { get; set; }
        /// <summary>
        /// Empleado
        /// </summary>
        public string Empleado { get; set; }
        /// <summary>
        /// Fecha creación del status
        /// </summary>
        public string FechaCreacion { get; set; }
        /// <summary>
        /// Status
        /// </summary>
        public string Status { get; set; }
    }

    

    /// <summary>
    /// ViewModel para la creación de observación
    /// </summary>
    public class TraficoPendienteCrearObservacionViewModel
    {
        /// <summary>
        /// Id de la solicitud
        /// </summary>
        public long IdSolicitud { get; set; }
        
        /// <summary>
        /// Observación
        /// </summary>
        [Required]
        [Display(Name = "Observación: (*)")]
        public string Observacion { get; set; }
        
        /// <summary>
        /// Id usuario
        /// </summary>
        public long UsuarioId { get; set; }

    }

    /// <summary>
    /// ViewModel para listar las observaciones
    /// </summary>
    public class TraficoPendienteHistoricoObservacionViewModel
    {
        /// <summary>
        /// Id de la solicitud
        /// </summary>
        public long SolicitudId { get; set; }
        /// <summary>
        /// Empleado
        /// </summary>
        public string Empleado { get; set; }
        /// <summary>
        /// Fecha creación de la observación
        /// </summary>
        public string FechaCreacion { get; set; }
        /// <summary>
        /// Observación
        /// </summary>
        public string Observacion { get; set; }
    }

}
