/*
 * Defines the form and display models for client records. The create and edit forms validate
 * names, tax number, location choices, phones, address, founding date and e-mails. A read-only
 * detail model shows a client, and small models switch a client's state, pick a company for
 * negotiations and list active clients with a product count. Location dropdowns travel with the
 * selected ids, and the companies linked to a client travel as a list of Empresa items, each with
 * its own dropdown. The framework's model validation reads the attributes when a form is bound,
 * and the create and edit forms differ in length limits and e-mail checks.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;
using SelraVia.Areas.Gestion.Models.Validaciones;
using SelraVia.Helpers;

namespace SelraVia.Areas.Gestion.Models
{
    public class CrearClienteViewModel
    {
        [Required]
        [StringLength(100)]
        [Display(Name = "Nombre Legal (*)")]
        public string NombreLegal { get; set; }

        [Required]
        [StringLength(100)]
        [Display(Name = "Nombre Comercial (*)")]
        public string NombreComercial { get; set; }

        /// <summary>
        /// The pattern accepts exactly nine digits, a hyphen and one digit, e.g. 123456789-0, which
        /// is 11 characters. Any value matching it therefore also meets the 11 to 20 length bounds.
        /// A null value passes the pattern and is caught by Required.
        /// </summary>
        [Required]
        [StringLength(20, MinimumLength = 11)]
        [RegularExpression(@"^\d{9}-\d$", ErrorMessage = "El campo Nit debe tener el formato XXXXXXXX-X")]
        [Display(Name = "Nit (*)")]
        public string Nit { get; set; }

        /// <summary>
        /// Required never rejects a long, since it always holds a value. An unselected dropdown
        /// that posts 0 still passes, so this attribute alone does not rule out a zero id.
        /// </summary>
        [Required]
        [Display(Name = "Pais (*)")]
        public long PaisId { get; set; }
        public List<SelectListItem> ListaPaises { get; set; }

        [Required]
        [Display(Name = "Departamento (*)")]
        public long DepartamentoId { get; set; }
        public List<SelectListItem> ListaDepartamentos { get; set; }

        [Required]
        [Display(Name = "Ciudad (*)")]
        public long CiudadId { get; set; }
        public List<SelectListItem> ListaCiudades { get; set; }

        [Required]
        [StringLength(100)]
        [Display(Name = "Telefono(s) (*)")]
        public string Telefonos { get; set; }

        [Required]
        [StringLength(100)]
        [Display(Name = "Dirección (*)")]
        public string Direccion { get; set; }

        /// <summary>
        /// The date stays a string, and the Fecha attribute is given the pattern dd/MM/yyyy, e.g.
        /// 05/03/2010. Code reading the property has to parse the text itself.
        /// </summary>
        [Required]
        [Display(Name = "Fecha de constitución")]
        [Fecha("dd/MM/yyyy")]
        public string FechaAniversario { get; set; }

        /// <summary>
        /// DataType only hints the input type to views, while EmailAddress does the format check.
        /// With Required added, an empty value is rejected.
        /// </summary>
        [Required]
        [DataType(DataType.EmailAddress)]
        [StringLength(100)]
        [EmailAddress]
        [Display(Name = "Correo de contacto")]
        public string CorreoContacto { get; set; }

        [Required]
        [DataType(DataType.EmailAddress)]
        [StringLength(100)]
        [EmailAddress]
        [Display(Name = "Correo del gerente")]
        public string CorreoGerente { get; set; }

        /// <summary>
        /// Unlike the dropdown lists, this list is not created by the constructor, so it is null
        /// until assigned.
        /// </summary>
        public List<Empresa> Empresas { get; set; }

        public CrearClienteViewModel()
        {
            // The chained assignment makes all three properties refer to one list instance. Items
            // added through one appear in the other two until a property is given its own list.
            ListaDepartamentos = ListaCiudades = ListaPaises = new List<SelectListItem>();
        }
    }

    /// <summary>
    /// One linked company, holding the chosen company id, its name, the identifier for this client
    /// and the companies to pick from.
    /// </summary>
    public class Empresa
    {
        public long EmpresaId { get; set; }
        public string Nombre { get; set; }
        public string Identificador { get; set; }

        /// <summary>
        /// Lista para guardar las empresas existentes en BD
        /// </summary>
        public List<SelectListItem> ListaEmpresas { get; set; }

        public Empresa()
        {
            ListaEmpresas = new List<SelectListItem>();
        }
    }

    /// <summary>
    /// A read-only view of a client, where location values are names rather than ids. Only Nit
    /// carries validation, adding NitValidator on top of the same pattern and length rules the
    /// create form uses.
    /// </summary>
    public class VerClienteViewModel
    {
        public long Id { get; set; }

        [Display(Name = "Nombre Comercial")]
        public string NombreComercial { get; set; }

        [Display(Name = "Nombre Legal")]
        public string NombreLegal { get; set; }

        [Required]
        [StringLength(20, MinimumLength = 11)]
        [RegularExpression(@"^\d{9}-\d$", ErrorMessage = "El campo Nit debe tener el formato XXXXXXXX-X")]
        [NitValidator]
        [Display(Name = "Nit (*)")]
        public string Nit { get; set; }

        [Display(Name = "Pais")]
        public string Pais { get; set; }

        [Display(Name = "Departamento")]
        public string Departamento { get; set; }

        [Display(Name = "Ciudad")]
        public string Ciudad { get; set; }

        [Display(Name = "Teléfono(s)")]
        public string Telefonos { get; set; }

        [Display(Name = "Dirección(es)")]
        public string Direccion { get; set; }

        [Display(Name = "Fecha de aniversario")]
        [Fecha("dd/MM/yyyy")]
        public string FechaAniversario { get; set; }

        [Display(Name = "Correo de contacto")]
        public string CorreoContacto { get; set; }

        [Display(Name = "Correo del gerente")]
        public string CorreoGerente { get; set; }
    }

    /// <summary>
    /// Mirrors the create form with the record Id added. Its names are limited to 45 characters
    /// instead of 100, and its e-mails are only required, with no format or length attribute.
    /// </summary>
    public class EditarClienteViewModel
    {
        public long Id { get; set; }

        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre Legal (*)")]
        public string NombreLegal { get; set; }

        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre Comercial (*)")]
        public string NombreComercial { get; set; }

        [Required]
        [StringLength(20, MinimumLength = 11)]
        [RegularExpression(@"^\d{9}-\d$", ErrorMessage = "El campo Nit debe tener el formato XXXXXXXX-X")]
        [Display(Name = "Nit (*)")]
        public string Nit { get; set; }

        [Required]
        [Display(Name = "Pais (*)")]
        public long PaisId { get; set; }
        public List<SelectListItem> ListaPaises { get; set; }

        [Required]
        [Display(Name = "Departamento (*)")]
        public long DepartamentoId { get; set; }
        public List<SelectListItem> ListaDepartamentos { get; set; }

        [Required]
        [Display(Name = "Ciudad (*)")]
        public long CiudadId { get; set; }
        public List<SelectListItem> ListaCiudades { get; set; }

        [Required]
        [StringLength(100)]
        [Display(Name = "Telefono(s) (*)")]
        public string Telefonos { get; set; }

        [Required]
        [StringLength(100)]
        [Display(Name = "Dirección (*)")]
        public string Direccion { get; set; }

        [Required]
        [Display(Name = "Fecha de constitución")]
        [Fecha("dd/MM/yyyy")]
        public string FechaAniversario { get; set; }

        [Required]
        [Display(Name = "Correo de contacto")]
        public string CorreoContacto { get; set; }

        [Required]
        [Display(Name = "Correo del gerente")]
        public string CorreoGerente { get; set; }

        public List<Empresa> Empresas { get; set; }

        public EditarClienteViewModel()
        {
            // Uses the same single shared list for all three dropdowns as the create form, with
            // the same effect on added items.
            ListaDepartamentos = ListaCiudades = ListaPaises = new List<SelectListItem>();
        }
    }

    public class CambiarEstadoClienteViewModel
    {
        public long Id { get; set; }
        public bool Estado { get; set; }
    }

    public class NegociacionesEmpresaClienteViewModel
    {
        public long EmpresaId { get; set; }
    }

    /// <summary>
    /// A row for the active-clients list, giving the id, the name and the number of products.
    /// </summary>
    public class ClienteActivoViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public int CantidadProductos { get; set; }
    }
}
