/*
 * Holds what a form needs to create a new version of an interview report: the work order and
 * report identifiers, meeting details, location, topics, attendees and commitments. Select lists
 * feed the dropdowns, and the nested classes describe the rows of the version being built, such as
 * agency attendees, clients with email and copy flag, and commitments for the agency or the
 * client. Validation attributes require the title, department, city and reason. The
 * general-information text is cleaned of markup as soon as it is assigned.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;
using SelraVia.Helpers;
using System.Text.RegularExpressions;

namespace SelraVia.Areas.Trafico.Models
{
    public class CrearVersionInformeEntrevistaViewModel
    {
        /// <summary>
        /// Only the city list, the default-user list and the user list start empty, and every other
        /// list stays null until something assigns it.
        /// </summary>
        public CrearVersionInformeEntrevistaViewModel()
        {
            ListaCiudades = new List<SelectListItem>();
            ListaUsuarioPorDefectoVersion = new List<UsuarioPorDefecto>();
            ListaUsuarios = new List<SelectListItem>();
        }

        /// <summary>
        /// Dates and times in this model are kept as strings, so any format checking happens
        /// elsewhere.
        /// </summary>
        public long OtId { get; set; }
        [Display(Name = "Código OT:")]
        public string CodigoOt { get; set; }
        [Required]
        [Display(Name = "Titulo:")]
        public string Titulo { get; set; }

        public long InformeId { get; set; }

        [Display(Name = "Tipo de reunión:")]
        public long TipoReunionId { get; set; }

        public string TipoReunionNombre { get; set; }

        [Display(Name = "Tipo de informe:")]
        public long TipoInformeId { get; set; }

        public string TipoInformeNombre { get; set; }

        [Display(Name = "Fecha de reunión:")]
        public string FechaReunion { get; set; }

        [Display(Name = "Hora de inicio:")]
        public string HoraInicio { get; set; }

        [Display(Name = "Hora de finalización:")]
        public string HoraFin { get; set; }

        [Required]
        [Display(Name = "Departamento:")]
        public long DeptoId { get; set; }

        public string DeptoNombre { get; set; }

        [Required]
        [Display(Name = "Ciudad:")]
        public long CiudadId { get; set; }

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
                // Decodes HTML entities first and then removes anything shaped like a tag, so
                // encoded markup is stripped too: "&lt;b&gt;Hola&lt;/b&gt; &amp; más" decodes to
                // "<b>Hola</b> & más" and ends as "Hola & más". Because the pattern's dot does not
                // match newlines, a tag split across lines is left in place, and null stays null.
                _informaciongeneral = value == null ? null : Regex.Replace(HttpUtility.HtmlDecode(value), @"<.*?>", string.Empty);
            }
        }

        [Display(Name = "Fecha de creación:")]
        public string FechaHoraCreacion { get; set; }

        [Required]
        [Display(Name = "Motivo:")]
        public string Motivo { get; set; }

        /// <summary>
        /// These lists reuse the attendee and commitment types declared with the report viewing
        /// model, and both commitment lists share one row type.
        /// </summary>
        public List<string> ListaTemas { get; set; }
        public List<AsitentesAgenciaModel> ListaAsistentes { get; set; }
        public List<AsitentesClienteModel> ListaClientes { get; set; }
        public List<CompromisosAgencias> ListaCompromisosAgencia { get; set; }
        public List<CompromisosAgencias> ListaCompromisosCliente { get; set; }

        //1. LISTAS
        public IEnumerable<SelectListItem> ListaTipoReunion { get; set; }
        public IEnumerable<SelectListItem> ListaTipoInforme { get; set; }
        public IEnumerable<SelectListItem> ListaDepartamentos { get; set; }
        public IEnumerable<SelectListItem> ListaCiudades { get; set; }
        public string Nota { get; set; }
        //2. COMPROMISOS CON AGENCIA
        [Display(Name = "Persona:")]
        public long? UsuariosId { get; set; }


        [Display(Name = "Fecha:")]
        public string FechaCompromiso { get; set; }

        //3. COMPROMISOS CLIENTE
        [Display(Name = "Fecha:")]
        public string FechaCompromisoCliente { get; set; }

        [Display(Name = "Descripción compromiso:")]
        public string DescripcionCompromisoCliente { get; set; }
        [Display(Name = "Descripción compromiso:")]
        public string DescripcionCompromiso { get; set; }

        public IEnumerable<SelectListItem> ListaUsuarios { get; set; }

        /// <summary>
        /// Id and name pairs for the users preset on a new version, starting as an empty list.
        /// </summary>
        public List<UsuarioPorDefecto> ListaUsuarioPorDefectoVersion { get; set; }

        public class UsuarioPorDefecto
        {
            public long Id { get; set; }
            public string Nombre { get; set; }
        }

        public FileP File { get; set; }

        /// <summary>
        /// From here on the lists describe the version itself and use the nested types below rather
        /// than the shared ones above.
        /// </summary>
        public List<string> ListaClientesCorreo { get; set; }
        public List<AsistentesAgencia> ListaAsistentesAgenciaCopia { get; set; }
        public List<AsistentesAgencia> ListaAsistentesAgencia { get; set; }
        public List<Clientes> ListaClientesVersion { get; set; }
        public List<string> ListaTemasVersion { get; set; }

        public class AsistentesAgencia
        {
            public long id { get; set; }
            public string nombre { get; set; }
        }

        public class Clientes
        {
            public string nombre { get; set; }
            public string email { get; set; }
            /// <summary>
            /// Marks whether this client is sent a copy.
            /// </summary>
            public bool copia { get; set; }
        }
        public List<CompromisosAgencia> ListaCompromisosAgenciaVersion { get; set; }
        public List<CompromisosCliente> ListaCompromisosClienteVersion { get; set; }

        public class CompromisosAgencia
        {
            /// <summary>
            /// An agency commitment points to a user by id, while a client commitment below names
            /// its person only as text.
            /// </summary>
            public long Usuarioid { get; set; }
            public string fecha { get; set; }
            public string descripcion { get; set; }
        }

        public class CompromisosCliente
        {
            public string nombre { get; set; }
            public string fecha { get; set; }
            public string descripcion { get; set; }
        }
    }
}
