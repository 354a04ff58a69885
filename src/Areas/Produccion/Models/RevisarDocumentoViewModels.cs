/*
 * Models for the document review screens: rows for the pending list, the history list and a list
 * that also exposes FacturaId, plus the payloads for approving or rejecting documents. Approve and
 * reject each wrap a list of invoice and purchase-order id pairs together with a CheckTodo flag,
 * and rejection adds an observation per document. Listing rows hold dates, times and OrdenCompraId
 * as strings, while the approve and reject payloads hold OrdenCompraId as a long.
 */
using System.Collections.Generic;

namespace SelraVia.Areas.Produccion.Models
{
    public class ListarRevisarDocumentoViewModel
    {
        public long DocumentoId { get; set; }
        public string Tipo { get; set; }
        public string Numero { get; set; }
        public string Fecha { get; set; }
        public string Hora { get; set; }
        public string Radicado { get; set; }
        public string OrdenCompraId { get; set; }
        public string OrdenTrabajo { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
    }

    public class AprobarDocumentoViewModel
    {
        /// <summary>
        /// The list starts empty rather than null, so code that enumerates ListaDocumento right
        /// after construction needs no null check.
        /// </summary>
        public AprobarDocumentoViewModel()
        {
            ListaDocumento = new List<Documento>();
        }

        public List<Documento> ListaDocumento { get; set; }
        public bool CheckTodo { get; set; }

        /// <summary>
        /// This nested Documento is a different type from the one inside RechazarDocumentoViewModel
        /// despite the shared name, so the two cannot be used in place of each other.
        /// </summary>
        public class Documento
        {
            public long FacturaId { get; set; }
            public long OrdenCompraId { get; set; }
        }
    }

    public class RechazarDocumentoViewModel
    {
        public RechazarDocumentoViewModel()
        {
            ListaDocumento = new List<Documento>();
        }

        public List<Documento> ListaDocumento { get; set; }
        public bool CheckTodo { get; set; }

        public class Documento
        {
            public long FacturaId { get; set; }
            public long OrdenCompraId { get; set; }
            /// <summary>
            /// The observation is per document, so each rejected item can carry its own text.
            /// </summary>
            public string Observacion { get; set; }
        }
    }

    public class ListarHistoricoDocumentoRevisadoViewModel
    {
        public long DocumentoId { get; set; }
        public string Tipo { get; set; }
        public string Numero { get; set; }
        public string Fecha { get; set; }
        public string Hora { get; set; }
        public string Radicado { get; set; }
        public string OrdenCompraId { get; set; }
        public string OrdenTrabajo { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
        public string Estado { get; set; }
        public string Observacion { get; set; }
        public string FechaRevision { get; set; }
        public string HoraRevision { get; set; }
    }

    public class ListarTodoRevisarDocumentoViewModel
    {
        public long DocumentoId { get; set; }
        public long FacturaId { get; set; }
        public string Tipo { get; set; }
        public string Numero { get; set; }
        public string Fecha { get; set; }
        public string Hora { get; set; }
        public string Radicado { get; set; }
        public string OrdenCompraId { get; set; }
        public string OrdenTrabajo { get; set; }
        public string Empresa { get; set; }
        public string Cliente { get; set; }
    }
}
