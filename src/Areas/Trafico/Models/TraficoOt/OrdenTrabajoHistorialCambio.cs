/*
 * One row of a work order's change history: the changed fields, observations, and who modified the
 * order and when, with the timestamp already formatted as text.
 */
namespace SelraVia.Areas.Trafico.Models
{
    public class OrdenTrabajoHistorialCambioViewModel
    {
        public string Referencia { get; set; }

        public string Descripcion { get; set; }

        public string NombreDirector { get; set; }

        public string NombreEjecutivo { get; set; }

        public string NombreProductorEjecutivo { get; set; }

        public string Observaciones { get; set; }

        public string NombreModificador { get; set; }

        public string FechaHoraModificacion { get; set; }

    }

   
}
