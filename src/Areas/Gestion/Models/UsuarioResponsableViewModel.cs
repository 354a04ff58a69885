/*
 * Models for users responsible for traffic departments. The list row holds name parts, document,
 * department and state, and the create form takes one user and several department values.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class UsuarioResponsableViewModel
    {
        public long Id { get; set; }
        public string UserName { get; set; }
        public string PrimerNombre { get; set; }
        public string SegundoNombre { get; set; }
        public string PrimerApellido { get; set; }
        public string SegundoApellido { get; set; }
        public string Nombre
        {
            // Interpolation writes a null part as empty, so a missing part leaves two adjacent
            // spaces.
            get { return $"{PrimerNombre} {SegundoNombre} {PrimerApellido} {SegundoApellido}"; }
        }
        public string Documento { get; set; }
        public string DepartamentoTrafico { get; set; }
        public string Estado { get; set; }
    }

    public class CrearUsuarioResponsableViewModel
    {
        [Required]
        [Display(Name = "Usuario (*)")]
        public long UsuarioId { get; set; }

        /// <summary>
        /// Required rejects only a null list. An empty list passes, because RequiredAttribute does
        /// not check the count.
        /// </summary>
        [Required]
        [Display(Name = "Departamentos de Tráfico (*)")]
        public List<long> DepartamentosTrafico { get; set; }
    }
}
