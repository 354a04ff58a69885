/*
 * Describes one requirement row for a listing, with dates and times carried as display strings,
 * several status fields and the people responsible.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SelraVia.Areas.Trafico.Models
{
    public class ListaRequerimientosViewModel
    {
        public List<ReponsableViewModel> Responsables { get; set; }
        public string FechaCreacion { get; set; }
        public string HoraCreacion { get; set; }
        public string Fecha { get; set; }
        public long Id { get; set; }
        public string SolicitadoPor { get; set; }
        public string Depto { get; set; }
        public string TipoRequerimiento { get; set; }
        public string Titulo { get; set; }
        public string Descripcion { get; set; }
        public string Status { get; set; }
        public string StatusDir { get; set; }
        public string Estado { get; set; }
        public long EstadoId { get; set; }
        public long Marca { get; set; }

        /// <summary>
        /// Nested type holding only a responsible person's name; Responsables is not initialised,
        /// so it stays null until the caller assigns a list.
        /// </summary>
        public class ReponsableViewModel
        {
            public string Nombre { get; set; }

        }

    }
}
