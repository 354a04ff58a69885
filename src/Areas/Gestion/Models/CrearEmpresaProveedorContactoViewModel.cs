/*
 * Collects the fields for a new provider contact. It has dropdown sources for the provider and the
 * birth month, and free lists of phone and mobile numbers. Two computed properties flatten those
 * lists into comma-separated strings. They have no setter, so a value posted under those names is
 * not bound here.
 */
namespace SelraVia.Areas.Gestion.Models {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using System.ComponentModel.DataAnnotations;

    public class CrearEmpresaProveedorContactoViewModel {
        public CrearEmpresaProveedorContactoViewModel() {
            // Empty dropdown sources let a view enumerate them before the controller fills them.
            this.ListaProveedor = new List<SelectListItem>();
            this.ListaMes = new List<SelectListItem>();
        }

        [Display(Name = "Seleccione el Proveedor (*)")]
        public long ProveedorId { get; set; }
        public long EmpresaId { get; set; }
        public IEnumerable<SelectListItem> ListaProveedor { get; set; }
        [Display(Name = "Ingrese primer nombre (*)")]
        public string PrimerNombre { get; set; }

        [Display(Name = "Ingrese segundo nombre (*)")]
        public string SegundoNombre { get; set; }

        [Display(Name = "Ingrese primer apellido (*)")]
        public string PrimerApellido { get; set; }

        [Display(Name = "Ingrese segundo apellido (*)")]
        public string SegundoApellido { get; set; }

        [Display(Name = "Ingrese Cargo  (*)")]
        public string Cargo { get; set; }

        [Display(Name = "Ingrese Area  (*)")]
        public string Areas { get; set; }

        [Display(Name = "Ingrese Email  (*)")]
        public string Email { get; set; }

        [Display(Name = "Seleccione el Mes de Cumpleaños (*)")]
        public long MesId { get; set; }
        public IEnumerable<SelectListItem> ListaMes { get; set; }

        /// <summary>
        /// The Range check is inclusive, 1 through 31, and is applied without regard to MesId.
        /// </summary>
        [Display(Name = "Ingrese el día de Cumpleaños (*)")]
        [Range(typeof(decimal), "1", "31")]
        public decimal Dia { get; set; }

        [Display(Name = "Telefonos")]
        public List<String> ListaTelefonos { get; set; }

        /// <summary>
        /// Joins the numbers with commas and no spaces, so ["3001", "3102"] gives "3001,3102". A
        /// null or empty list gives null, not an empty string.
        /// </summary>
        public String Telefonos {
            get {
                if (ListaTelefonos != null && ListaTelefonos.Count > 0) {
                    return string.Join(",", ListaTelefonos.ToArray());
                } else {
                    return null;
                }
            }
        }

        [Display(Name = "Celulares")]
        public List<String> ListaCelulares { get; set; }

        /// <summary>
        /// Uses the same joining rule as Telefonos, applied to ListaCelulares.
        /// </summary>
        public String Celulares {
            get {
                if (ListaCelulares != null && ListaCelulares.Count > 0) {
                    return string.Join(",", ListaCelulares.ToArray());
                } else {
                    return null;
                }
            }
        }
    }
}
