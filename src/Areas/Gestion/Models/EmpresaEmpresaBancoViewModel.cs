/*
 * View models for a company's banks: a bank entry with its trade name and logo, a list wrapper
 * used for a bank listing, and a lighter item for a menu.
 */
using SelraVia.Helpers;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class BancoViewModel
    {
        public long Id { get; set; }
        public string NombreComercial { get; set; }
        /// <summary>
        /// The logo is kept both as a plain id and as an ArchivoModel.
        /// </summary>
        public long LogoId { get; set; }
        public ArchivoModel LogoModel { get; set; }
    }
    public class ListarBancoViewModel
    {
        /// <summary>
        /// The whole bank listing travels as this one wrapped list.
        /// </summary>
        public List<BancoViewModel> ListaBancos { get; set; }
    }

    /// <summary>
    /// Menu entries carry only the id, trade name and logo model, without the separate LogoId.
    /// </summary>
    public class MenuBancoViewModel
    {
        public long Id { get; set; }
        public string NombreComercial { get; set; }
        public ArchivoModel LogoModel { get; set; }
    }
}
