/*
 * One row of the budget list for a work order, with consecutives, state, reference, product and
 * the modification time as a string tagged with the dd/MM/yyyy Fecha pattern.
 */
using SelraVia.Helpers;

namespace SelraVia.Areas.Produccion.Models
{
    public class ListarPresupuestoPorOtViewModel
    {
        public long Id { get; set; }
        public string ConsecutivoInterno { get; set; }
        public string ConsecutivoExterno { get; set; }
        [Fecha("dd/MM/yyyy")]
        public string FechaHoraModificacion { get; set; }
        public string EstadoPresupuesto { get; set; }
        public string Referencia { get; set; }
        public string Producto { get; set; }
        public string Ot { get; set; }
    }
}
