/*
 * Models for a user's permissions: a list row with the permission name and status text, a create
 * form that pairs a user id with one permission id and its options, and an edit form that sets a
 * link's status.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class UsuarioPermisoViewModel
    {
        public long Id { get; set; }

        public string Nombre { get; set; }

        public string Estado { get; set; }
    }

    public class CrearUsuarioPermisoViewModel
    {
        public CrearUsuarioPermisoViewModel()
        {
            // Created empty so the permission dropdown renders before its options are loaded.
            ListaPermisos = new List<SelectListItem>();
        }

        [Required]
        public long UsuarioId { get; set; }

        [Required]
        [Display(Name = "Permiso (*)")]
        public long PermisoId { get; set; }
        public List<SelectListItem> ListaPermisos { get; set; }
    }

    public class EditarUsuarioPermisoViewModel
    {
        public long Id { get; set; }

        public bool Estado { get; set; }
    }
}
