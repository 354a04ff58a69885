/*
 * Models for assigning users to a user within a traffic department. There is a list row naming
 * both the user and the assigned user, a create form with one user, one department and an array of
 * assigned users, and an edit form that sets Estado by Id.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class UsuarioAsignadoViewModel
    {
        public long Id { get; set; }
        public string UserName { get; set; }
        public string PrimerNombre { get; set; }
        public string SegundoNombre { get; set; }
        public string PrimerApellido { get; set; }
        public string SegundoApellido { get; set; }
        /// <summary>
        /// Joins the four name parts with single spaces. string.Format writes a null part as empty,
        /// so a missing second name leaves a double space: A, null, B, C gives "A  B C".
        /// </summary>
        public string Nombre
        {
            get { return string.Format("{0} {1} {2} {3}", PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido); }
        }
        public string Documento { get; set; }
        public string DepartamentoTrafico { get; set; }
        public string UserNameAsignado { get; set; }
        public string PrimerNombreAsignado { get; set; }
        public string SegundoNombreAsignado { get; set; }
        public string PrimerApellidoAsignado { get; set; }
        public string SegundoApellidoAsignado { get; set; }
        /// <summary>
        /// Builds the assigned user's name the same way from the Asignado fields.
        /// </summary>
        public string NombreAsignado
        {
            get
            {
                return string.Format("{0} {1} {2} {3}", PrimerNombreAsignado, SegundoNombreAsignado, PrimerApellidoAsignado, SegundoApellidoAsignado);
            }
        }
        public string DocumentoAsignado { get; set; }
        public string Estado { get; set; }
    }

    public class CrearUsuarioAsignadoViewModel
    {
        [Required]
        [Display(Name = "Usuario (*)")]
        public long UsuarioId { get; set; }

        [Required]
        [Display(Name = "Departamento de Tráfico (*)")]
        public long DepartamentoTraficoId { get; set; }

        /// <summary>
        /// AsignadosId has no Required attribute, so it may bind as null when nothing is posted.
        /// </summary>
        public long[] AsignadosId { get; set; }
    }

    public class EditarUsuarioAsignadoViewModel
    {
        public long Id { get; set; }
        public bool Estado { get; set; }
    }
}
