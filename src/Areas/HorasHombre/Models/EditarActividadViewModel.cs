/*
 * Holds the fields of the form that edits a logged activity: company, record and activity types, a
 * date with start and end times, notes, and optional client, work order and budget choices, along
 * with the dropdown lists that feed them. Validation is declared through attributes: Required on
 * the two type ids, the Fecha and Hora format attributes on the date and times, and a
 * 249-character limit on the notes.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

using SelraVia.Helpers;
using BL.HorasHombre;
using BL.Parametrizacion;

namespace SelraVia.Areas.HorasHombre.Models
{
    public class EditarActividadViewModel
    {
        #region PROPIEDADES

        public EditarActividadViewModel() {
            // The chained assignment gives all six list properties the same List instance, so
            // items added through one appear in all six until a property is given its own list.
            ListaEmpresas = ListaTiposActividades = ListaAniosOt =
            ListaEstadosOt = ListaHorasInicio = ListaHorasFin = new List<SelectListItem>();
        }

        public long Id { get; set; }

        [Display(Name = "Empresa (*)")]
        public long EmpresaId { get; set; }
        public List<SelectListItem> ListaEmpresas { get; set; }

        [Required]
        [Display(Name = "Tipo de Registro (*)")]
        public long TipoRegistroId { get; set; }        

        [Required]
        [Display(Name = "Tipo de Actividad (*)")]
        public long TipoActividadId { get; set; }
        public List<SelectListItem> ListaTiposActividades { get; set; }

        /// <summary>
        /// The date is kept as a string in the day/month/year pattern named by the Fecha attribute.
        /// </summary>
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha (*)")]
        public string Fecha { get; set; }

        [Hora("h:mm tt")]
        [Display(Name = "Hora Inicio (*) ")]
        public string HoraInicio { get; set; }
        public List<SelectListItem> ListaHorasInicio { get; set; }

        [Hora("h:mm tt")]
        [Display(Name = "Hora Fin (*) ")]
        public string HoraFin { get; set; }
        public List<SelectListItem> ListaHorasFin { get; set; }


        [StringLength(249)]
        [Display(Name = "Observaciones")]
        public string Observaciones { get; set; }

        public string Cliente { get; set; }

        [Display(Name = "Cliente (*)")]
        public long? ClienteId { get; set; }

        [Display(Name = "Órdenes de Trabajo")]
        public long? OtId { get; set; }

        public string Ot { get; set; }

        [Display(Name = "Año")]
        public long? AnioOt { get; set; }
        public List<SelectListItem> ListaAniosOt { get; set; }

        [Display(Name = "Estado")]
        public long? EstadoOtId { get; set; }
        public List<SelectListItem> ListaEstadosOt { get; set; }

        [Display(Name = "Presupuesto")]
        public long? PresupuestoId { get; set; }
        #endregion
    }
}
