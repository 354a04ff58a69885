/*
 * JerarquiaAprobacionListarViewModel carries only a type id. JerarquiaAprobacionViewModel is a
 * flat row of names, a status text and a Rentabilidad value.
 */
namespace SelraVia.Areas.Gestion.Models {
    using System.Web;
    using System.Web.Mvc;
    using System.ComponentModel.DataAnnotations;
    using SelraVia.Helpers;

    public class JerarquiaAprobacionListarViewModel {
        public long JerarquiaAprobacionTipoId { get; set; }
    }

    public class JerarquiaAprobacionViewModel {
        public long Id { get; set; }
        public string Empresa { get; set; }
        public string CentroCostos { get; set; }
        public string Cliente { get; set; }
        /// <summary>
        /// Rentabilidad is a single-precision float, not a decimal.
        /// </summary>
        public float Rentabilidad { get; set; }
        public string Estado { get; set; }
    }
}
