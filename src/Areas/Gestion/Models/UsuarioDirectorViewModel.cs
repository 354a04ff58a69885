/*
 * Models linking a user to a director user. There is a list row with both people's name parts,
 * documents and state, a create form holding the two user selections, and an edit form that sets
 * Estado by Id.
 */
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class UsuarioDirectorViewModel
    {
        public long Id { get; set; }
        public string UserName { get; set; }
        public string PrimerNombre { get; set; }
        public string SegundoNombre { get; set; }
        public string PrimerApellido { get; set; }
        public string SegundoApellido { get; set; }
        /// <summary>
        /// Joins the name parts with single spaces. A null part becomes empty, so a null
        /// SegundoNombre leaves two spaces between the first name and the first surname.
        /// </summary>
        public string Nombre
        {
            get { return string.Format("{0} {1} {2} {3}", PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido); }
        }
        public string Documento { get; set; }
        public string UserNameDirector { get; set; }
        public string PrimerNombreDirector { get; set; }
        public string SegundoNombreDirector { get; set; }
        public string PrimerApellidoDirector { get; set; }
        public string SegundoApellidoDirector { get; set; }
        /// <summary>
        /// Builds the director's full name the same way from the Director fields.
        /// </summary>
        public string NombreDirector
        {
            get
            {
                return string.Format("{0} {1} {2} {3}", PrimerNombreDirector, SegundoNombreDirector, PrimerApellidoDirector, SegundoApellidoDirector);
            }
        }
        public string DocumentoDirector { get; set; }
        public string Estado { get; set; }
    }

    public class CrearUsuarioDirectorViewModel
    {
        [Required]
        [Display(Name = "Usuario (*)")]
        public long UsuarioId { get; set; }

        /// <summary>
        /// Both values are non-nullable longs, so Required cannot treat 0 as missing.
        /// </summary>
        [Required]
        [Display(Name = "Usuario Director (*)")]
        public long UsuarioDirectorId { get; set; }
    }

    public class EditarUsuarioDirectorViewModel
    {
        public long Id { get; set; }
        public bool Estado { get; set; }
    }
}
