/*
 * Read-only view of one client of a company, with each field given a display label and every value
 * as text except the two ids and the Autoretenedores flag.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class VerEmpresaClientesViewModel
    {
        /// <summary>
        /// Id is the client record's id and EmpresaId is the owning company's id, and these are the
        /// only two fields without a display label.
        /// </summary>
        public long Id { get; set; }
        public long EmpresaId { get; set; }
        /// <summary>
        /// Several labels end in a space, such as "Nombre Comercial ", and that space appears
        /// wherever the label is rendered.
        /// </summary>
        [Display(Name = "Nombre Comercial ")]
        public string NombreComercial { get; set; }
        [Display(Name = "Nombre Legal ")]
        public string NombreLegal { get; set; }
        [Display(Name = "Nit")]
        public string Nit { get; set; }
        [Display(Name = "Fecha aniversario")]
        public string FechaAniversario { get; set; }
        [Display(Name = "Pais ")]
        public string Pais { get; set; }
        [Display(Name = "Ciudad ")]
        public string Ciudad { get; set; }
        [Display(Name = "Departamento ")]
        public string Departamento { get; set; }
        [Display(Name = "Teléfono ")]
        public string Telefono { get; set; }
        [Display(Name = "Dirección")]
        public string Direccion { get; set; }
        [Display(Name = "Correo de contacto")]
        public string CorreoContacto { get; set; }
        [Display(Name = "Correo del Gerente")]
        public string CorreoGerente { get; set; }
        [Display(Name = "Autoretenedores ")]
        public bool Autoretenedores { get; set; }
        [Display(Name = "Tipo de regimen ")]
        public string Regimen { get; set; }
    }
}
