/*
 * Models for sending invoice documents to users and viewing what was sent: listing rows for
 * pending and historical documents, a filter form for advances by purchase order, and the posted
 * selection of documents and users. The history row repeats every field of the pending row and
 * adds status, note, receiving user and the date and time sent.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Models
{
    public class ListarDocumentoViewModel
    {
        public long DocumentoId { get; set; }
        public string Tipo { get; set; }
        public string Numero { get; set; }
        public string Fecha { get; set; }
        public string Hora { get; set; }
        public string Radicado { get; set; }
        /// <summary>
        /// The purchase order id is text here, while the filter and send models hold it as long, so
        /// comparing them needs a conversion.
        /// </summary>
        public string OrdenCompraId { get; set; }
        public string OrdenTrabajo { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }

    }

    public class ListarAnticipoEnvioDocumentoViewModel
    {
        /// <summary>
        /// Both option lists start empty so a view can render the dropdowns before they are filled;
        /// the selected TipoFiltro and EstadoAnticipo are nullable, so null can stand for no
        /// choice.
        /// </summary>
        public ListarAnticipoEnvioDocumentoViewModel()
        {
            ListaTipoFiltro = new List<SelectListItem>();
            ListaEstado = new List<SelectListItem>();
        }

        public long OrdenCompraId { get; set; }
        public long? TipoFiltro { get; set; }
        public List<SelectListItem> ListaTipoFiltro { get; set; }
        public long? EstadoAnticipo { get; set; }
        public List<SelectListItem> ListaEstado { get; set; }

    }

    public class EnviarDocumentoViewModel
    {
        /// <summary>
        /// Both lists start empty, so code reading them before any item is added loops over nothing
        /// instead of hitting null.
        /// </summary>
        public EnviarDocumentoViewModel()
        {
            ListaDocumento = new List<Documento>();
            ListaUsuario = new List<long>();
        }
        public List<Documento> ListaDocumento { get; set; }
        /// <summary>
        /// Each selected document is identified by its invoice id together with its purchase order
        /// id; ListaUsuario holds plain user ids.
        /// </summary>
        public class Documento
        {
            public long FacturaId { get; set; }
            public long OrdenCompraId { get; set; }
        }

        public List<long> ListaUsuario { get; set; }
        public bool CheckTodo { get; set; }
    }

    public class ListarHistoricoDocumentoViewModel
    {
        public long DocumentoId { get; set; }
        public string Tipo { get; set; }
        public string Numero { get; set; }
        public string Fecha { get; set; }
        public string Hora { get; set; }
        public string Radicado { get; set; }
        public string Estado { get; set; }
        public string Observacion { get; set; }
        public string UsuarioRecibe { get; set; }
        public string FechaEnviada { get; set; }
        public string HoraEnviada { get; set; }
        public string OrdenCompraId { get; set; }
        public string OrdenTrabajo { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }

    }

}
