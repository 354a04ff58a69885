/*
 * Models for client contacts: a filter with an optional agency and a client dropdown, and a row
 * with the contact's details. Month and day are held as text, and the client and agency appear by
 * name.
 */
using SelraVia.Helpers;
using PPE.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class ListarEmpresaClienteContactoViewModel
    {
        /// <summary>
        /// Only ListaClientes is created here; ListaEmpresas stays null until assigned.
        /// </summary>
        public ListarEmpresaClienteContactoViewModel()
        {
            this.ListaClientes = new List<SelectListItem>();
        }

        /// <summary>
        /// Nullable, so the filter can post with no agency selected and bind null rather than 0.
        /// </summary>
        [Display(Name="Agencia: ")]
        public long? EmpresaId { get; set; }
        public List<SelectListItem> ListaEmpresas {get; set;}
        [Display(Name="Cliente (*)")]
        public Int64 ClienteId {get; set;}
        public List<SelectListItem> ListaClientes { get; set; }
    }

    public class EmpresaClienteContactoViewModel
    {
        public Int64 Id {get; set;}
        public String NombreCompleto {get; set;}
        public String Cargo {get; set;}
        public String Correo {get; set;}
        public String Celular { get; set; }
        public String Telefono { get; set; }
        public String Mes { get; set; }
        public String Dia {get; set;}
        public Boolean Estado { get; set; }
        public String Cliente {get; set;}
        public String Empresa {get; set;}
    }
}
