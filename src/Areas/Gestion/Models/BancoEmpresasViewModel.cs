/*
 * Shapes bank-to-company links for listing, bulk creation and status changes. The create form
 * pairs one bank id with several company ids, so one post can name many links. The edit form
 * carries only the link id and a boolean status.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class BancoEmpresasViewModel
    {
        public long Id { get; set; }

        public long? BancoId { get; set; }

        public long? EmpresaId { get; set; }

        public string Banco { get; set; }

        public string NitBanco { get; set; }

        public string Empresa { get; set; }

        public string NitEmpresa { get; set; }

        public string Estado { get; set; }        
    }

    public class CrearBancoEmpresasViewModel
    {
        [Required]
        [Display(Name = "Banco (*)")]
        public long BancoId { get; set; }

        /// <summary>
        /// [Required] on a list rejects only null, so an empty list of company ids still passes
        /// validation.
        /// </summary>
        [Required]
        [Display(Name = "Empresas (*)")]
        public List<long> Empresas { get; set; }
    }

    public class EditarBancoEmpresasViewModel
    {
        public long Id { get; set; }
        public bool Estado { get; set; }
    }
}
