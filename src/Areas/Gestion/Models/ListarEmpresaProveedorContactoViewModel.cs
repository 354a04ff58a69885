/*
 * Models for a company's supplier contacts. The list model holds the company header data (id,
 * commercial name, logo) and a supplier dropdown. The detail model adds the contact's name parts,
 * position, area, phones and email, and builds a full name from the four name parts.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class ListarEmpresaProveedorContactoViewModel
    {
        public long EmpresaId { get; set; }
        public string NombreComercial { get; set; }
        public string LogoPath { get; set; }

        [Display(Name = "Proveedor (*)")]
        public long ProveedorId { set; get; }
        /// <summary>
        /// The constructor does not create this list, so it is null until it is assigned.
        /// </summary>
        public List<SelectListItem> ListaProveedores { set; get; }
    }

    public class VerEmpresaProveedorContactoViewModel
    {
        public long EmpresaId { get; set; }
        [Display(Name = "Proveedor (*)")]
        public long ProveedorId { set; get; }
        public IEnumerable<SelectListItem> ListaProveedores { get; set; }

        public string Proveedor { set; get; }
        public string PrimerNombre { set; get; }
        public string SegundoNombre { set; get; }
        public string PrimerApellido { set; get; }
        public string SegundoApellido { set; get; }
        /// <summary>
        /// Joins the four parts with single spaces and trims only the ends. Null parts format as
        /// empty, so "Ana", null, "Gómez", "Ruiz" gives "Ana  Gómez Ruiz", with a double space
        /// inside.
        /// </summary>
        public string Nombre => string.Format("{0} {1} {2} {3}", PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido).Trim();
        public string Cargos { set; get; }
        public string Area { set; get; }
        public string Telefonos { set; get; }
        public string Celulares { set; get; }
        public string Correo { set; get; }
        public long Id { set; get; }

        /// <summary>
        /// Starts ListaProveedores as an empty list so a view can enumerate it before it is filled.
        /// </summary>
        public VerEmpresaProveedorContactoViewModel()
        {
            ListaProveedores = new List<SelectListItem>();
        }
    }
}
