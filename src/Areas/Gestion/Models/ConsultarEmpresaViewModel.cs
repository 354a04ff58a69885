/*
 * A read-only view of a company in which every value is already text or a flag. Country,
 * department, city and compensation fund arrive as names, not ids, unlike the create and edit
 * models in this folder. The Display attributes supply the labels shown beside each value. Only
 * the two lists need setup, and the constructor does it.
 */
namespace SelraVia.Areas.Gestion.Models {
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    public class ConsultarEmpresaViewModel {
        /// <summary>
        /// Starts both lists empty, so a company with no directors or social networks gives an
        /// empty list rather than null.
        /// </summary>
        public ConsultarEmpresaViewModel() {
            this.Directores = new List<string>();
            this.RedesSociales = new List<RedSocialEmpresaViewModel>();
        }

        public long Id { get; set; }

        [Display(Name = "Nombre Comercial")]
        public string NombreComercial { get; set; }

        [Display(Name = "Razón Social")]
        public string RazonSocial { get; set; }

        [Display(Name = "Nit")]
        public string Nit { get; set; }

        [Display(Name = "Dirección")]
        public string Direccion { get; set; }

        [Display(Name = "Teléfono")]
        public string Telefono { get; set; }

        [Display(Name = "Correo")]
        public string Correo { get; set; }

        [Display(Name = "Pais")]
        public string Pais { get; set; }

        [Display(Name = "Departamento")]
        public string Departamento { get; set; }

        [Display(Name = "Ciudad")]
        public string Ciudad { get; set; }

        [Display(Name = "Nota Legal General/Presupuestos")]
        public string NotaLegalGeneral { get; set; }

        [Display(Name = "Nota Legal Orden de Producción")]
        public string NotaLegalOP { get; set; }

        [Display(Name = "Nota Legal Orden de Compra")]
        public string NotaLegalOC { get; set; }

        [Display(Name = "Caja de Compensación")]
        public string CajaCompensacion { get; set; }

        [Display(Name = "Aplica Volumen")]
        public bool Volumen { get; set; }

        [Display(Name = "Logo")]
        public string LogoPath { get; set; }

        /// <summary>
        /// The date arrives as preformatted text, so no date parsing happens in this model.
        /// </summary>
        [Display(Name = "Fecha de constitución")]
        public string FechaAniversario { get; set; }

        [Display(Name = "Estado")]
        public string EstadoTexto { get; set; }

        [Display(Name = "Representante legal")]
        public string RepresentanteLegal { get; set; }

        [Display(Name = "Representante legal suplente")]
        public string SuplenteRepresentanteLegal { get; set; }

        /// <summary>
        /// Holds director names, not ids; the create and edit models keep ids in a List&lt;long&gt;
        /// instead.
        /// </summary>
        [Display(Name = "Director(es)")]
        public List<string> Directores { get; set; }

        [Display(Name = "Redes sociales")]
        public List<RedSocialEmpresaViewModel> RedesSociales { get; set; }
    }
}
