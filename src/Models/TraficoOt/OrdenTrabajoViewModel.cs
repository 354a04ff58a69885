/*
 * One row of the work-order list: names and timestamps as display text, plus EmpresaId, EstadoId,
 * the int Bloqueo, and PresupuestoID, a list of ids that stays null unless assigned.
 */
using System.Collections.Generic;

namespace SelraVia.Areas.Trafico.Models
{
    public class OrdenTrabajoViewModel
    {
        public long Id { get; set; }
        public string Codigo { get; set; }
        public string Referencia { get; set; }
        public string Empresa { get; set; }
        public string UnidadNegocio { get; set; }
        public long EmpresaId { get; set; }
        public string Cliente { get; set; }
        public string Producto { get; set; }
        public string NombreDirector { get; set; }
        public string NombreEjecutivo { get; set; }
        public string FechaHoraCreacion { get; set; }
        public string Estado { get; set; }
        public long EstadoId { get; set; }
        public List<long> PresupuestoID { get; set; }
        public int Bloqueo { get; set; }

    }
}
