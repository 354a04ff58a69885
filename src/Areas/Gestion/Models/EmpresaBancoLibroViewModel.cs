/*
 * Models for a company's bank ledger: a list filter with a product-type dropdown, a CuentaAhorro
 * row, create models for CuentaCorriente and CuentaAhorro entries, and matching delete models.
 * Only the filter declares validation. The create and delete models bind whatever values are
 * posted, each carrying EmpresaId and BancoId to identify the company-bank pair.
 */
using SelraVia.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class ListarEmpresaBancoLibroViewModel
    {
        public ListarEmpresaBancoLibroViewModel()
        {
            this.ListaTiposProductos = new List<SelectListItem>();
        }

        /// <summary>
        /// A posted 0 still satisfies Required on this Int64.
        /// </summary>
        [Required]
        public Int64 TipoId { get; set; }
        public IEnumerable<SelectListItem> ListaTiposProductos {get; set;}
        public Int64 EmpresaId {get; set;}
        public Int64 BancoId {get; set;}
    }

    public class ListarCuentaAhorroEmpresaBancoLibroViewModel
    {
        public Int64 Id {get; set;}
        public String AFavorDe {get; set;}
        public Double Valor {get; set;}
        public String Tipo {get; set;}
        public String RetiradoPor {get; set;}
        /// <summary>
        /// The row is display-ready: the withdrawal date is already a string, and TipoId sits
        /// beside the Tipo text.
        /// </summary>
        public String FechaRetiro {get; set;}
        public Int64 TipoId {get; set;}
    }

    public class CrearCuentaCorrienteEmpresaBancoLibroViewModel
    {
        public Int64 EmpresaId {get; set;}
        public Int64 BancoId {get; set;}
        public String Transferencia {get; set;}
        public String Motivo {get; set;}
        public Double Valor {get; set;}
    }

    public class CrearCuentaAhorroEmpresaBancoLibroViewModel
    {
        public Int64 EmpresaId {get; set;}
        public Int64 BancoId {get; set;}
        public String AFavorDe { get; set; }
        public Int64 Marca { get; set; }
        public Double Valor { get; set; }
    }

    /// <summary>
    /// Delete models carry the entry Id together with the EmpresaId and BancoId it belongs to.
    /// </summary>
    public class EliminarCuentaCorrienteEmpresaBancoLibroViewModel
    {
        public Int64 Id {get; set;}
        public Int64 EmpresaId {get; set;}
        public Int64 BancoId {get; set;}
    }

    public class EliminarCuentaAhorroEmpresaBancoLibroViewModel
    {
        public Int64 Id {get; set;}
        public Int64 EmpresaId {get; set;}
        public Int64 BancoId {get; set;}
    }
}
