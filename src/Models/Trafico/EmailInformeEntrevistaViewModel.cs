/*
 * Data for the email sent for a meeting report. Header fields are preformatted text, and attendees
 * and clients are plain strings. Commitments carry a display Nombre even for agency ones, whereas
 * the creation form stores an agency user id. The constructor creates only the two name lists, so
 * the commitment lists stay null until assigned. The two Correo classes each hold one recipient
 * address, and the first adds a copy flag.
 */
using System.Collections.Generic;

namespace SelraVia.Areas.Trafico.Models
{
    public class CorreoInformeEntrevistaViewModel
    {
        public string Correo { get; set; }
        public bool Copia { get; set; }

    }

    public class CorreoAsistenteViewModel
    {
        public string Correo { get; set; }
    }


    public class EmailInformeEntrevistaViewModel
    {
        public string Titulo { get; set; }
        public string Cliente { get; set; }
        public string FechaReunionYLugar { get; set; }
        public string TipoReunion { get; set; }
        public string HoraInicio { get; set; }
        public string HoraFin { get; set; }
        public List<string> ListaAsistentes { get; set; }
        public List<string> ListaClientes { get; set; }
        public string Nota { get; set; }
        public string Descripcion { get; set; }
        public List<CompromisoAgencia> ListaCompromisosAgencia { get; set; }
        public List<CompromisoCliente> ListaCompromisosCliente { get; set; }
        public class CompromisoAgencia
        {
            public string Nombre { get; set; }
            public string Fecha { get; set; }
            public string Descripcion { get; set; }
        }

        public class CompromisoCliente
        {
            public string Nombre { get; set; }
            public string Fecha { get; set; }
            public string Descripcion { get; set; }
        }

        public EmailInformeEntrevistaViewModel()
        {
            ListaAsistentes = new List<string>();
            ListaClientes = new List<string>();
        }
    }
}
