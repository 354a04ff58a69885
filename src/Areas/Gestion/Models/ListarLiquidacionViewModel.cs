/*
 * Holds the header and filters of the Liquidacion list page: the company id, name and logo path,
 * plus business unit and document type selections. The constructor creates both option lists
 * empty, so neither is null right after construction.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class ListarLiquidacionViewModel
    {
        public ListarLiquidacionViewModel()
        {                  
            ListaTiposDocumento = new List<SelectListItem>();
            UnidadesNegocio = new List<SelectListItem>();
        }

        public long EmpresaId { get; set; }
        public string NombreComercial { get; set; }
        public string LogoPath { get; set; }

        [Display(Name = "Unidad de negocio")]
        public long UnidadNegocioId { get; set; }
        public List<SelectListItem> UnidadesNegocio { get; set; }

        [Display(Name = "Tipo de documento")]
        public long TipoDocumentoId { get; set; }
        public List<SelectListItem> ListaTiposDocumento { get; set; }

    }
}
