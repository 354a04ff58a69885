/*
 * Form model for writing a meeting report tied to a work order. Nested classes describe the
 * repeated rows the form posts back: agency attendees, client contacts with a copy flag,
 * commitments owed by agency users or by named client people, and company attendees. The
 * constructor creates only the dropdown lists and the default-user list. The attendee, client,
 * topic and commitment lists stay null until they are assigned or bound from a post. Dates and
 * times are strings, and the Fecha and Hora attributes receive the pattern each one must follow.
 */
using SelraVia.Helpers;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Models
{
    public class CrearInformeEntrevistaViewModel
    {
        public class UsuarioPorDefecto
        {
            public long Id { get; set; }
            public string Nombre { get; set; }
        }

        public class AsistenteAgencia
        {
            public long Id { get; set; }
            public string Nombre { get; set; }
        }

        public class Clientes
        {
            public string Nombre { get; set; }
            public string Email { get; set; }
            public bool Copia { get; set; }
        }
        /// <summary>
        /// An agency commitment points to a user by id, whereas a client commitment names its
        /// person as free text.
        /// </summary>
        public class CompromisoAgencia
        {
            public long UsuarioId { get; set; }
            public string Fecha { get; set; }
            public string Descripcion { get; set; }
        }
        public class CompromisoCliente
        {
            public string Nombre { get; set; }
            public string Fecha { get; set; }
            public string Descripcion { get; set; }
        }

        public class AsistenteEmpresaInformeReunionViewModel
        {
            public long UsuarioId { get; set; }
            public string Nombre { get; set; }
        }

        public CrearInformeEntrevistaViewModel()
        {
            ListaTipoReunion = new List<SelectListItem>();
            ListaTipoInforme = new List<SelectListItem>();
            ListaUsuarioPorDefecto = new List<UsuarioPorDefecto>();
            ListaUsuarios = new List<SelectListItem>();
            ListaDepartamentos = new List<SelectListItem>();
            ListaCiudades = new List<SelectListItem>();
        }

        public long OtId { get; set; }

        [Display(Name = "Orden de trabajo")]
        public string CodigoOt { get; set; }

        [Display(Name = "Descripción compromiso:")]
        public string DescripcionCompromisoCliente { get; set; }

        [Display(Name = "Descripción compromiso")]
        public string DescripcionCompromiso { get; set; }

        /// <summary>
        /// Nullable, so leaving the person dropdown empty binds to null instead of producing a
        /// missing-value error.
        /// </summary>
        [Display(Name = "Persona")]
        public long? UsuarioCompromisoAgenciaId { get; set; }
        public List<SelectListItem> ListaUsuarios { get; set; }

        [Display(Name = "Fecha de compromiso")]
        public string FechaCompromiso { get; set; }

        [Display(Name = "Fecha de compromiso cliente")]
        public string FechaCompromisoCliente { get; set; }


        public List<UsuarioPorDefecto> ListaUsuarioPorDefecto { get; set; }

        [Display(Name = "Tipo de reunión")]
        public long TipoReunionId { get; set; }
        public List<SelectListItem> ListaTipoReunion { get; set; }

        [Display(Name = "Tipo de informe")]
        public long InformeId { get; set; }
        public List<SelectListItem> ListaTipoInforme { get; set; }
        [Required]
        [Display(Name = "Título")]
        public string Titulo { get; set; }
        /// <summary>
        /// The pattern passed to Fecha puts the day before the month, with a four-digit year.
        /// </summary>
        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de reunión")]
        public string Fecha { get; set; }
        [Required]
        [Display(Name = "Lugar de la reunión")]
        public string Lugar { get; set; }
        /// <summary>
        /// h:mm tt is a 12-hour clock with an AM/PM designator, for example 9:30 AM; HoraFin uses
        /// the same pattern.
        /// </summary>
        [Required]
        [Hora("h:mm tt")]
        [Display(Name = "Hora de inicio")]
        public string HoraInicio { get; set; }
        [Required]
        [Hora("h:mm tt")]
        [Display(Name = "Hora de finalización")]
        public string HoraFin { get; set; }
        /// <summary>
        /// AllowHtml lets this field accept markup that MVC request validation would otherwise
        /// reject, so its value can hold raw HTML as posted.
        /// </summary>
        [Required]
        [AllowHtml]
        [Display(Name = "Información General")]
        public string Descripcion { get; set; }
        [Display(Name = "Nota")]
        public string Nota { get; set; }

        /// <summary>
        /// Three attendee lists share one row type, and the constructor creates none of them.
        /// </summary>
        public List<AsistenteAgencia> ListaAsistentesAgencia { get; set; }
        public List<AsistenteAgencia> ListaAsistentesAgenciaCopia { get; set; }
        public List<AsistenteAgencia> ListaAsistentesAgenciaPorDefecto { get; set; }
        public FileP File { get; set; }
        /// <summary>
        /// Plain address strings, kept apart from the structured ListaClientes rows that carry the
        /// copy flag.
        /// </summary>
        public List<string> ListaClientesCorreo { get; set; }
        public List<Clientes> ListaClientes { get; set; }
        public List<string> ListaTemas { get; set; }
        public List<CompromisoAgencia> ListaCompromisosAgencia { get; set; }
        public List<CompromisoCliente> ListaCompromisosCliente { get; set; }

        /// <summary>
        /// Required on a non-nullable long: an empty dropdown value cannot bind to long, so
        /// ModelState becomes invalid instead of the field silently becoming 0; CiudadId behaves
        /// the same way.
        /// </summary>
        [Required]
        [Display(Name = "Departamento")]
        public long DepartamentoId { get; set; }
        public List<SelectListItem> ListaDepartamentos { get; set; }
        [Required]
        [Display(Name = "Ciudad")]
        public long CiudadId { get; set; }
        public List<SelectListItem> ListaCiudades { get; set; }

        /// <summary>
        /// Company attendees carry a user id and a name, like AsistenteAgencia, but the key is
        /// named UsuarioId.
        /// </summary>
        public List<AsistenteEmpresaInformeReunionViewModel> ListaAsistentesEmpresa { get; set; }
    }
}
