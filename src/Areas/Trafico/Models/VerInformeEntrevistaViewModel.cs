/*
 * Carries an interview report for reading: the work order code, meeting type, report type, date
 * and times, department and city with both ids and names, the topics, attendees, commitments and
 * an attached file path. The small row classes here for commitments and for agency and client
 * attendees are also used by the report version creation model. The general information is cleaned
 * of markup when it is set, the same way as in the creation model.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using System.Web;

namespace SelraVia.Areas.Trafico.Models
{
    public class VerInformeEntrevistaViewModel
    {
        public long OtId { get; set; }
        [Display(Name = "Código OT:")]
        public string CodigoOt { get; set; }
        [Display(Name = "Titulo:")]
        public string Titulo { get; set; }

        public long InformeId { get; set; }

        [Display(Name = "Tipo de reunión:")]
        public long TipoReunionId { get; set; }

        [Display(Name = "Tipo de reunión:")]
        public string TipoReunionNombre { get; set; }

        [Display(Name = "Tipo de informe:")]
        public long TipoInformeId { get; set; }


        [Display(Name = "Tipo de informe:")]
        public string TipoInformeNombre { get; set; }

        [Display(Name = "Fecha de reunión:")]
        public string FechaReunion { get; set; }

        [Display(Name = "Hora de inicio:")]
        public string HoraInicio { get; set; }

        [Display(Name = "Hora de finalización:")]
        public string HoraFin { get; set; }

        [Display(Name = "Departamento:")]
        public long DeptoId { get; set; }

        [Display(Name = "Departamento:")]
        public string DeptoNombre { get; set; }

        [Display(Name = "Ciudad:")]
        public long CiudadId { get; set; }

        [Display(Name = "Ciudad:")]
        public string CiudadNombre { get; set; }
        [Display(Name = "Información general de la reunión:")]
        private string _informaciongeneral;
        [Display(Name = "Lugar de reunión:")]
        public string LugarReunion { get; set; }

        public string InformacionGeneral
        {
            get
            {
                return _informaciongeneral;
            }
            set
            {
                // Entities are decoded before tags are removed, so "&lt;p&gt;Texto&lt;/p&gt;" is
                // stored as "Texto", and null is kept as null.
                _informaciongeneral = value == null ? null : Regex.Replace(HttpUtility.HtmlDecode(value), @"<.*?>", string.Empty);
            }
        }

        [Display(Name = "Fecha de creación:")]
        public string FechaHoraCreacion { get; set; }

        [Display(Name = "Motivo:")]
        public string Motivo { get; set; }

        public List<string> ListaTemas { get; set; }
        public List<AsitentesAgenciaModel> ListaAsistentes { get; set; }
        public List<AsitentesClienteModel> ListaClientes { get; set; }

        public List<CompromisosAgencias> ListaCompromisosAgencia { get; set; }
        public List<CompromisosAgencias> ListaCompromisosCliente { get; set; }
        /// <summary>
        /// Path of the file attached to the report, stored as a string.
        /// </summary>
        public string ArchivoPath { get; set; }

    }

    /// <summary>
    /// One commitment row, used for both agency and client commitments, holding an id, a person's
    /// name, a date string and a description.
    /// </summary>
    public class CompromisosAgencias {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Fecha { get; set; }
        public string Descripcion { get; set; }
    }
    public class AsitentesAgenciaModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// Copia flags an attendee who receives a copy.
        /// </summary>
        public bool Copia { get; set; }
    }

    public class AsitentesClienteModel
    {
        /// <summary>
        /// Client attendees are identified by email and name, with no id.
        /// </summary>
        public string Correo { get; set; }
        public string Nombre { get; set; }
        public bool Copia { get; set; }
    }
}
