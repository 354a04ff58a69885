/*
 * Models for linking users to clients and their products. There is a list row with the user's name
 * parts, client, Nit and product, a create form with one user, one client and several product
 * values, an edit form for Estado, and small option rows for clients and products.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class UsuarioClienteViewModel
    {
        public long Id { get; set; }
        public string UserName { get; set; }
        public string PrimerNombre { get; set; }
        public string SegundoNombre { get; set; }
        public string PrimerApellido { get; set; }
        public string SegundoApellido { get; set; }
        public string Nombre
        {
            // A null name part becomes empty: A, null, B, C gives "A  B C".
            get { return $"{PrimerNombre} {SegundoNombre} {PrimerApellido} {SegundoApellido}"; }
        }
        public string Documento { get; set; }
        public string Cliente { get; set; }
        public string Nit { get; set; }
        public string Producto { get; set; }
        public string Estado { get; set; }
    }

    public class CrearUsuarioClienteViewModel
    {
        [Required]
        [Display(Name = "Usuario (*)")]
        public long UsuarioId { get; set; }

        [Required]
        [Display(Name = "Cliente (*)")]
        public long ClienteId { get; set; }

        /// <summary>
        /// Only a null list fails Required; an empty list of products passes.
        /// </summary>
        [Required]
        [Display(Name = "Productos (*)")]
        public List<long> Productos { get; set; }
    }

    public class EditarUsuarioClienteViewModel
    {
        public long Id { get; set; }
        public bool Estado { get; set; }
    }

    /// <summary>
    /// Option row pairing an Id with the client's name and Nit as text.
    /// </summary>
    public class ListarClienteViewModel
    {
        public long Id { get; set; }
        public string Cliente { get; set; }
        public string Nit { get; set; }
    }

    public class ListarProductoViewModel
    {
        public long Id { get; set; }
        public string Producto { get; set; }
    }
}
