/*
 * Declares the models for client traffic requests: the filter and create form with group,
 * department, state and title, the form for a new request contact, and the rows and forms for
 * responsibles, status updates and observations with their history. Each form model carries the
 * request id it belongs to, and most also hold the acting user's id. Data annotations set required
 * fields, length ranges and numeric patterns for phone numbers.
 */
using PPE.Utils;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Models
{
    public class TraficoClienteViewModel
	{
		public TraficoClienteViewModel()
		{
			// The chained assignment stores one single list in all three properties, so adding a
			// department item also makes it appear among groups and states until a property is
			// given its own list.
			ListaDeptos = ListaGrupos = ListaEstados = new List<SelectListItem>();
		}

		[Display(Name = "Grupo:")]
		public int[] GrupoId { get; set; }
		public List<SelectListItem> ListaGrupos { get; set; }

		[Display(Name = "Grupo: (*)")]
		public long GruposId { get; set; }

		[Required]
		[Display(Name = "Departamento: (*)")]
		public long DeptoId { get; set; }
		public List<SelectListItem> ListaDeptos { get; set; }

		[Required]
		[Display(Name = "Estado: (*)")]
		public long EstadoId { get; set; }
		public List<SelectListItem> ListaEstados { get; set; }

		[Required]
		[Display(Name = "Título: (*)")]
		public string Titulo { get; set; }
		public long? UsuarioId { get; set; }
        public long? IdSolicitud { set; get; }
    }

    public class TraficoClienteCrearContactoViewModel
    {
        public long IdSolicitud { get; set; }

        [Required]
		[Display(Name = "Primer nombre (*)")]
		[StringLength(100, MinimumLength = 3)]
		public string PrimerNombre { get; set; }

		/// <summary>
		/// Not required, but StringLength rejects a non-empty value outside 3 to 100 characters;
		/// "Al" fails while null or empty passes.
		/// </summary>
		[Display(Name = "Segundo nombre (*)")]
		[StringLength(100, MinimumLength = 3)]
		public string SegundoNombre { get; set; }

		[Required]
		[Display(Name = "Primer apellido (*)")]
		[StringLength(100, MinimumLength = 3)]
		public string PrimerApellido { get; set; }

		[Display(Name = "Segundo apellido (*)")]
		[StringLength(100, MinimumLength = 3)]
		public string SegundoApellido { get; set; }

		[Required]
		[Display(Name = "Cargo")]
		[StringLength(100, MinimumLength = 2)]
		public string Cargo { get; set; }

		[Required]
		[EmailAddress]
		[Display(Name = "Correo eléctronico (*)")]
		[StringLength(100, MinimumLength = 5)]
		public string CorreoElectronico { get; set; }

		/// <summary>
		/// Digits with at most one dot followed by more digits, 7 to 15 characters in total:
		/// "6012345" and "601.2345" pass, but "601-2345" fails the pattern.
		/// </summary>
		[Display(Name = "Teléfono")]
		[StringLength(15, MinimumLength = 7)]
		[RegularExpression("^[0-9]+([.])?([0-9]+)?$", ErrorMessage = "El campo Teléfono debe ser númerico")]
		public string Telefono { get; set; }

		[Display(Name = "Celular")]
		[StringLength(15, MinimumLength = 10)]
		[RegularExpression("^[0-9]+([.])?([0-9]+)?$", ErrorMessage = "El campo Celular debe ser númerico")]
		public string Celular { get; set; }

		[Display(Name = "Fecha de cumpleaños (*)")]
		public string FechaCumpleanos { get; set; }
	}

	public class TraficoClienteBuscarContactoViewModel
	{
		public string Id { get; set; }
		public string NombreCompleto { get; set; }
	}

	public class ListarContactoViewModel
	{
		public string Text { get; set; }
		public string Value { get; set; }
	}

	/// <summary>
	/// One row of the request list, with its responsibles and contacts kept as lists of names.
	/// </summary>
	public class ListaSolicitudesViewModel
    {
        public List<TraficoClienteReponsableViewModel> Responsables { get; set; }
        public List<TraficoClienteReponsableViewModel> Contactos { get; set; }

        public long Id { get; set; }
        public string Titulo { get; set; }
        public string Departamento { get; set; }
        public string Grupo { get; set; }
        public string FechaCreacion { get; set; }
        public string Estado { get; set; }
        public long EstadoId { get; set; }
        public string Observacion { get; set; }
        public string Status { get; set; }

	}

	public class TraficoClienteReponsableViewModel
    {
		public string Nombre { get; set; }
	}

	public class TraficoClienteCrearStatusViewModel 
	{
		public long IdSolicitud { get; set; }

		[Required]
		[Display(Name = "Status: (*)")]
		public string Status { get; set; }
		public long UsuarioId { get; set; }
    }

	public class TraficoClienteCrearResponsableViewModel
	{
		/// <summary>
		/// Starts the user dropdown empty so the view never gets a null list.
		/// </summary>
		public TraficoClienteCrearResponsableViewModel()
		{
			Nombre = new List<SelectListItem>();
		}

		public long IdSolicitud { get; set; }

		[Required]
		[Display(Name = "Nombre: (*)")]
		public long UsuarioId { get; set; }
		public IEnumerable<SelectListItem> Nombre { get; set; }
	}

	/// <summary>
	/// A history entry of a status change: who made it, when and the text.
	/// </summary>
	public class TraficoClienteHistoricoStatusViewModel
	{

		public long SolicitudId { get; set; }
        public string Empleado { get; set; }
        public string FechaCreacion { get; set; }
        public string Status { get; set; }
    }

	public class TraficoClienteCrearObservacionViewModel
	{
		public long IdSolicitud { get; set; }

		[Required]
		[Display(Name = "Observación: (*)")]
		public string Observacion { get; set; }
		public long UsuarioId { get; set; }
	}
	/// <summary>
	/// The observation history mirrors the status history, holding the observation text instead.
	/// </summary>
	public class TraficoClienteHistoricoObservacionViewModel
	{

		public long SolicitudId { get; set; }
		public string Empleado { get; set; }
		public string FechaCreacion { get; set; }
		public string Observacion { get; set; }
	}
}
