/*
 * Reservation-type catalog: a plain CatalogoBl over TipoReserva with no parent table.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoReservaBl : CatalogoBl
    {
        public TipoReservaBl(SesionModel sesion = null) : base(sesion, "TipoReserva", "un tipo de reserva") { }
    }
}
