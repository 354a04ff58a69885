/*
 * View models for contacts at a company's bank. There is a list context, a display row that builds
 * a full name, and create and edit forms. The forms take phone and mobile numbers as string lists
 * and expose them joined with commas. The edit form can also split a comma-separated string back
 * into its lists, so stored text and form lists convert in both directions.
 */
using DataAnnotationsExtensions;
using SelraVia.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// Identifies the company and bank whose contacts are listed, plus the bank logo for the page
    /// header.
    /// </summary>
    public class ListarEmpresaBancoContactoViewModel
    {
        public long EmpresaId { get; set; }
        public long BancoId { get; set; }
        public ArchivoModel LogoModel { get; set; }
    }

    public class EmpresaBancoContactoViewModel
    {
        public long Id { get; set; }
        public string PrimerNombre { get; set; }
        public string SegundoNombre { get; set; }
        public string PrimerApellido { get; set; }
        public string SegundoApellido { get; set; }
        /// <summary>
        /// Joins the four name parts with single spaces and trims only the ends. Missing parts
        /// leave inner gaps: "A", null, "C", null gives "A  C " and then "A  C", with a double
        /// space inside.
        /// </summary>
        public string Nombre
        {
            get { return string.Format("{0} {1} {2} {3}",PrimerNombre,SegundoNombre,PrimerApellido, SegundoApellido).Trim(); }

        }
        public string Area { get; set; }
        public string Cargo { get; set; }
        public string Telefonos { get; set; }
        public string Celulares { get; set; }
        public string Correo { get; set; }
        public string FechaNacimiento { get; set; }
    }

    public class CrearEmpresaBancoContactoViewModel
    {
        [Required]
        public long EmpresaId { get; set; }
        [Required]
        public long BancoId { get; set; }
        [Required]
        [MaxLength(45)]
        [Display(Name = "Primer Nombre(*)")]
        public string PrimerNombre { get; set; }
        [MaxLength(45)]
        [Display(Name = "Segundo Nombre")]
        public string SegundoNombre { get; set; }
        [Required]
        [MaxLength(45)]
        [Display(Name = "Primer Apellido(*)")]
        public string PrimerApellido { get; set; }
        [MaxLength(45)]
        [Display(Name = "Segundo Apellido")]
        public string SegundoApellido { get; set; }
        [Required]
        [MaxLength(45)]
        [Display(Name = "Area(*)")]
        public string Area { get; set; }
        [Required]
        [MaxLength(45)]
        [Display(Name = "Cargo(*)")]
        public string Cargo { get; set; }
        /// <summary>
        /// EmailAddress and MaxLength both accept null, and there is no Required attribute, so the
        /// address may be left empty.
        /// </summary>
        [EmailAddress]
        [MaxLength(100)]
        [Display(Name = "Email(*)")]
        public string Correo { get; set; }
        /// <summary>
        /// FechaNacimiento is a non-nullable DateTime, so an empty post cannot bind to a value.
        /// DataType.Date asks the view for a date editor, and the display format shows the value as
        /// day/month/year, also in edit mode.
        /// </summary>
        [Display(Name = "Fecha Nacimiento(*)")]
        [DataType(DataType.Date)]
        [DisplayFormat(DataFormatString = "{0:dd/MM/yyyy}", ApplyFormatInEditMode = true)]
        public DateTime FechaNacimiento { get; set; }
        [Display(Name= "Telefonos")]
        public List<String> ListaTelefonos { get; set; }
        /// <summary>
        /// Read-only join of the list. ["3001","3002"] gives "3001,3002", and a null or empty list
        /// gives null, never "".
        /// </summary>
        public String Telefonos {
            get {

                return this.ListaTelefonos != null && this.ListaTelefonos.Count > 0 ? string.Join(",", this.ListaTelefonos.ToArray()) : null;
            }
        }
        [Display(Name = "Celulares")]
        public List<String> ListaCelulares { get; set; }
        public String Celulares
        {
            get
            {
                // Same rule as Telefonos: comma-joined when the list has items, null otherwise.
                return this.ListaCelulares != null && this.ListaCelulares.Count > 0 ? string.Join(",", this.ListaCelulares.ToArray()) : null;
            }
        }
        public ArchivoModel LogoModel { get; set; }
    }
    /// <summary>
    /// Mirrors the create form, adds the contact id, and makes the joined phone strings writable so
    /// stored values can fill the lists.
    /// </summary>
    public class EditarEmpresaBancoContactoViewModel
    {
        [Required]
        public long Id { get; set; }
        [Required]
        public long EmpresaId { get; set; }
        [Required]
        public long BancoId { get; set; }
        [Required]
        [MaxLength(45)]
        [Display(Name = "Primer Nombre(*)")]
        public string PrimerNombre { get; set; }
        [MaxLength(45)]
        [Display(Name = "Segundo Nombre")]
        public string SegundoNombre { get; set; }
        [Required]
        [MaxLength(45)]
        [Display(Name = "Primer Apellido(*)")]
        public string PrimerApellido { get; set; }
        [MaxLength(45)]
        [Display(Name = "Segundo Apellido")]
        public string SegundoApellido { get; set; }
        [Required]
        [MaxLength(45)]
        [Display(Name = "Area(*)")]
        public string Area { get; set; }
        [Required]
        [MaxLength(45)]
        [Display(Name = "Cargo(*)")]
        public string Cargo { get; set; }
        [EmailAddress]
        [MaxLength(100)]
        [Display(Name = "Email(*)")]
        public string Correo { get; set; }
        /// <summary>
        /// The Date attribute from DataAnnotationsExtensions checks that the value reads as a date.
        /// The create form uses DataType instead, which affects only rendering.
        /// </summary>
        [Display(Name = "Fecha Nacimiento(*)")]
        [Date()]
        [DisplayFormat(DataFormatString = "{0:dd/MM/yyyy}", ApplyFormatInEditMode = true)]
        public DateTime FechaNacimiento { get; set; }
        [Display(Name = "Telefonos")]
        public List<String> ListaTelefonos { get; set; }
        public String Telefonos
        {
            get
            {

                return this.ListaTelefonos != null && this.ListaTelefonos.Count > 0 ? string.Join(",", this.ListaTelefonos.ToArray()) : null;
            }
            set
            {
                // Splits on every comma, and null becomes an empty list. "3001,3002" gives two
                // entries and joins back the same way. An empty string gives a list with one empty
                // entry, so the getter then returns "" rather than null.
                this.ListaTelefonos = value != null ? value.Split(',').ToList() : new List<string>();
            }
        }
        [Display(Name = "Celulares")]
        public List<String> ListaCelulares { get; set; }
        public String Celulares
        {
            get
            {
                return this.ListaCelulares != null && this.ListaCelulares.Count > 0 ? string.Join(",", this.ListaCelulares.ToArray()) : null;
            }
            set
            {
                // Same split rule as Telefonos. A value containing no comma becomes a single-entry
                // list.
                this.ListaCelulares = value != null ? value.Split(',').ToList() : new List<string>();
            }
        }
        public ArchivoModel LogoModel { get; set; }
    }
}
