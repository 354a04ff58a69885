/*
 * Gathers the view models for linking products to clients. They cover a filter form for the
 * listing, a row per link, a status toggle, create and edit forms, and small projections of active
 * products and subproducts per client. The create form works with ids and a nullable numeric FEE,
 * while the list row and the edit form carry names and FEE as text.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class ListarClienteProductoViewModel
    {
        public ListarClienteProductoViewModel()
        {
            // The chained assignment creates one list and assigns it to both properties. Until
            // either property is replaced, an item added to ListaClientes also appears in
            // ListaProductos, and the reverse.
            ListaProductos = ListaClientes = new List<SelectListItem>();
        }

        [Display(Name = "Cliente")]
        public long FiltroClienteId { get; set; }
        public List<SelectListItem> ListaClientes { get; set; }

        [Display(Name = "Producto")]
        public long FiltroProductoId { get; set; }
        public List<SelectListItem> ListaProductos { get; set; }
    }

    public class ClienteProductoViewModel
    {
        public long Id { get; set; }

        public string Cliente { get; set; }

        public string Producto { get; set; }

        public string SubProducto { get; set; }

        public string Fee { get; set; }

        public bool Estado { get; set; }
    }

    public class CambiarEstadoClienteProductoViewModel
    {
        public long Id { get; set; }

        public bool Estado { get; set; }

    }

    public class CrearClienteProductoViewModel
    {
        public CrearClienteProductoViewModel()
        {
            // As in the filter form, both option properties start out pointing to the same list
            // instance.
            ListaProductos = ListaClientes = new List<SelectListItem>();
        }

        [Display(Name = "Cliente (*)")]
        public long ClienteId { get; set; }
        public List<SelectListItem> ListaClientes { get; set; }

        [Display(Name = "Producto (*)")]
        public long? ProductoId { get; set; }
        public List<SelectListItem> ListaProductos { get; set; }


        [Required]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }

        [Display(Name = "FEE")]
        public double? Fee { get; set; }
    }

    public class EditarClienteProductoViewModel
    {
        public long Id { get; set; }

        public long ClienteId { get; set; }

        [Display(Name = "Cliente")]
        public string Cliente { get; set; }

        [Display(Name = "Producto")]
        public string Producto { get; set; }

        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }

        /// <summary>
        /// Held as text, unlike the nullable double used when creating.
        /// </summary>
        [Display(Name = "FEE")]
        public string Fee { get; set; }
    }

    public class ProductoActivoPorCliente
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public int CantidadSubProductos { get; set; }
    }

    public class SubProductoActivoPorCliente
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
    }
}
