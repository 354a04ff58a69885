/*
 * Form data for creating an administrative request: a department and a request type picked from
 * dropdown lists, a proposed response date as text, a title, a description, the responsible people
 * and attached files.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;


namespace SelraVia.Areas.Trafico.Models
{
    public class TraficoAdministrativoViewModel
    {
        public TraficoAdministrativoViewModel()
        {
            // The chained assignment gives ListaDeptos and ListaSolicitudes the same list object,
            // so an item added to one also shows in the other until either property is reassigned.
            this.ListaDeptos = this.ListaSolicitudes = new List<SelectListItem>();
            this.ListaArchivos = new List<Helpers.FileP>();
            
        }

        [Required]
        [Display(Name = "Departamento: (*)")]
        public long DeptoId { get; set; }
        public List<SelectListItem> ListaDeptos { get; set; }



        [Required]
        [Display(Name = "Fecha propuesta para dar respuesta: (*)")]
        public string FechaTrabajo { get; set; }

        [Required]
        [Display(Name = "Título: (*)")]
        public string Titulo { get; set; }

        /// <summary>
        /// Responsable has no Required attribute, unlike the other labelled fields, so an empty
        /// value passes the data-annotation check.
        /// </summary>
        [Display(Name = "Responsables departamento: (*)")]
        public string Responsable { get; set; }

        [Required]
        [Display(Name = "Descripción: (*)")]
        public string Observacion { get; set; }

        [Required]
        [Display(Name = "Tipo de solicitud: (*)")]
        public long TipoRequerimiento { get; set; }
        public List<SelectListItem> ListaSolicitudes { get; set; }

        public List<Helpers.FileP> ListaArchivos { get; set; }
        /// <summary>
        /// UsuarioId is nullable, so a model bound without a user id keeps null instead of 0.
        /// </summary>
        public long? UsuarioId { get; set; }



    }
}
