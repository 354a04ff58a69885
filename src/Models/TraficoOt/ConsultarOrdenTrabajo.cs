/*
 * Read-only view of a single work order, with every field as display text under the labels given
 * by Display.
 */
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Models
{
    public class ConsultarOrdenTrabajoViewModel
    {

        public long OrdenTrabajoId { get; set; }

        [Display(Name = "Código")]
        public string Codigo { get; set; }

        [Display(Name = "Estado")]
        public string Estado { get; set; }

        [Display(Name = "Empresa")]
        public string Empresa { get; set; }

        [Display(Name = "Cliente")]
        public string Cliente { get; set; }


        [Display(Name = "Producto")]
        public string Producto { get; set; }

        [Display(Name = "Profesional cliente")]
        public string ProfesionalCliente { get; set; }

        [Display(Name = "Director")]
        public string NombreDirector { get; set; }

        [Display(Name = "Ejecutivo")]
        public string NombreEjecutivo { get; set; }

        [Display(Name = "Productor ejecutivo")]
        public string NombreProductorEjecutivo { get; set; }

        [Display(Name = "Referencia")]
        public string Referencia { get; set; }

        [Display(Name = "Descripción")]
        public string Descripcion { get; set; }

        /// <summary>
        /// The creation time arrives as a preformatted string, so this model holds no date value to
        /// sort or compare.
        /// </summary>
        [Display(Name = "Fecha y hora de creación")]
        public string FechaHoraCreacion { get; set; }

        [Display(Name = "Persona que creo la orden de trabajo")]
        public string NombreCreador { get; set; }

        [Display(Name = "SubProducto")]
        public string SubProducto { get; set; }

        /// <summary>
        /// Bloqueo is an int rather than a flag type, and this model gives its values no labels;
        /// OrdenTrabajoViewModel carries the same int for list rows.
        /// </summary>
        public int Bloqueo { get; set; }
        

    }
}
