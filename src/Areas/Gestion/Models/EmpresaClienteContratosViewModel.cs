using System.Web;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// One row per contract in a listing; none of its fields is validated.
    /// </summary>
    public class EmpresaClienteContratosViewModel
    {
        /// <summary>
        /// Identificador del documeno
        /// </summary>
        public long DocumentoId { get; set; }

        /// <summary>
        /// Identificador del contrato
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Nit del cliente
        /// </summary>
        public string Nit { get; set; }

        /// <summary>
        /// Identificador de empresa
        /// </summary>
        public long EmpresaId { get; set; }

        /// <summary>
        /// Nombre del cliente
        /// </summary>
        public string Cliente { get; set; }

        /// <summary>
        /// Nombre del contrato
        /// </summary>
        public string NombreContrato { get; set; }

        /// <summary>
        /// The dates are held as text already formatted for display; nothing here parses them.
        /// </summary>
        public string FechaContrato { get; set; }
        public string FechaFirma { get; set; }
        public string FechaTerminacion { get; set; }

    }
}
