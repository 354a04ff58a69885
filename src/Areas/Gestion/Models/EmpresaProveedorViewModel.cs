/*
 * Describes a provider with contact details, Nit, an Estado flag and its services.
 * ListaServiciosViewModel is the element type of the services list and carries only a name.
 */
namespace SelraVia.Areas.Gestion.Models {
    using System.Collections.Generic;
    using System.Web;
    using System.ComponentModel.DataAnnotations;

    public class EmpresaProveedorViewModel {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Direccion { get; set; }
        public string Telefono { get; set; }
        public string Email { get; set; }
        public string Tipo { get; set; }
        public string Nit { get; set; }
        public bool Estado { get; set; }
        /// <summary>
        /// Servicios is not created in this model, so it is null until assigned.
        /// </summary>
        public List<ListaServiciosViewModel> Servicios { get; set; }
        public long ProveedorId { get; set; }
    }

    public class ListaServiciosViewModel {
        public string Nombre { get; set; }
    }
}
