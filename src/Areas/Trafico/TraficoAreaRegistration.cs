/*
 * Registers the Trafico area's default route and holds the area's shared dropdown options and
 * enums. The route maps Trafico/{controller}/{action}/{id} with Index as the default action, so
 * "Trafico/Tarea" opens Tarea's Index. The static lists give the values for the state, task-type
 * and assignment filters, and their values match the numbers of the enums below, so a selected "2"
 * can be cast to Cerrada, Contestada or Asignado. The lists are static fields, so every request
 * shares the same item instances.
 */
using PPE.Utils;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.UI.WebControls;
using static SelraVia.Areas.Trafico.TraficoCustom;

namespace SelraVia.Areas.Trafico
{
	public class TraficoAreaRegistration : AreaRegistration
	{
		public override string AreaName
		{
			get
			{
				// Must match the area name that controllers and links use to reach these routes.
				return "Trafico";
			}
		}

		public override void RegisterArea(AreaRegistrationContext context)
		{
			context.MapRoute(
				"Trafico_default",
				"Trafico/{controller}/{action}/{id}",
				new { action = "Index", id = UrlParameter.Optional }
			);
		}
	}

	public class TraficoCustom
	{		
			public static List<SelectListItem> ListaOrdenTrabajoEstados = new List<SelectListItem> {
				new SelectListItem { Text = "Abierta", Value = "1" },
				new SelectListItem { Text = "Cerrada", Value = "2" },
			};

			/// <summary>
			/// The same states plus Trasladada, matching EstadoOrdenTrabajo value 3.
			/// </summary>
			public static List<SelectListItem> ListaOrdenTrabajoEstadosConEstadoTrasladada = new List<SelectListItem> {
				new SelectListItem { Text = "Abierta", Value = "1" },
				new SelectListItem { Text = "Cerrada", Value = "2" },
				new SelectListItem { Text = "Trasladada", Value = "3" },
			};

			/// <summary>
			/// Values 1 to 4 follow the EstadoTarea enum in order.
			/// </summary>
			public static List<SelectListItem> ListaTareaEstados = new List<SelectListItem> {
				new SelectListItem { Text = "Sin responder", Value = "1" },
				new SelectListItem { Text = "Contestada", Value = "2" },
				new SelectListItem { Text = "Finalizada", Value = "3" },
				new SelectListItem { Text = "Cancelada", Value = "4" },
			};

			public static List<SelectListItem> ListaTareaTiposCreacion = new List<SelectListItem> {
				new SelectListItem { Text = "Creadas por mí", Value = "1" },
				new SelectListItem { Text = "Creadas por otros", Value = "2" },
			};

			//aux tipo de asignacion tarea
			public enum TipoAsignacionTarea
			{
				Responsable = 1,
				/// <summary>
				/// Implicitly 2, matching the "Asignado" list item.
				/// </summary>
				Asignado
			}

			public static List<SelectListItem> ListaTareasTiposAsignacion = new List<SelectListItem>
			{
				new SelectListItem { Value = "1", Text = "Responsable" },
				new SelectListItem { Value = "2", Text = "Asignado" }
			};


			public static List<SelectListItem> ListaOrdenesTrabajoTipoCreacion = new List<SelectListItem>
			{
				new SelectListItem { Value = "1", Text = "Creadas por mí", Selected = true },
				new SelectListItem { Value = "2", Text = "Creadas por otros" }
			};

			public enum EstadoOrdenTrabajo
			{			
				Abierta=1,
				Cerrada,
				Trasladada
			}

			public enum OrdenTrabajoTipoRazon
			{
				/// <summary>
				/// Unlike the other enums, this one starts at zero.
				/// </summary>
				Cerrar=0,
				Abrir=1
			}

			public enum EstadoTarea
			{
				SinResponder=1,
				Contestada,
				Finalizada,
				Cancelada
			}

	}
}
