/*
 * Groups the numeric codes of the production area in nested enums: budget type, budget state, lock
 * state, and the states of production and purchase orders. Every member has an explicit value, so
 * any int cast to or from these enums relies on those values staying put; add new members with new
 * numbers rather than renumbering.
 */
namespace SelraVia.Areas.Produccion
{
    public class ProduccionCustom
    {
        /// <summary>
        /// Cotizacion is 1, so default(TipoPresupuesto) is 0 and matches no member.
        /// </summary>
        public enum TipoPresupuesto
        {
            Cotizacion = 1,
            CargoAgencia = 2,
            Presupuesto = 3
        }
        public enum EstadoPresupuesto
        {
            InicialsinAprobar = 1,
            PendienteDeAprobacion = 2,
            PendienteDeAprobacionCliente = 3,
            Rechazado = 4,
            AprobadoPorCliente = 5,
            RechazadoPorCliente = 6,
            EnOrdenacion = 7,
            Facturado = 8,
            Pagado = 9,
            PagadoParcialmente = 10,
            PendienteDeCierre = 11,
            Cerrado = 12,
            CierreRechazado = 13,
            PendienteDeCancelacion = 14,
            Cancelado = 15,
            CancelacionRechazada = 16,
            CotizacionSinAprobar = 17,
            CotizacionPendientePorAprobar = 18,
            CotizacionAprobada = 19,
            CotizacionRechazada = 20,
            ParcialmenteFacturado = 21,
            EdicionTotal = 22
        }
        public enum EstadoPresupuestoBloqueo
        {
            /// <summary>
            /// Bloqueado is 0, so an uninitialized value of this enum reads as locked, not
            /// unlocked.
            /// </summary>
            Desbloqueado = 1,
            Bloqueado = 0
        }
        public enum EstadoPresupuestoOrdenProduccion
        {
            Registrada = 1,
            Cancelada = 2,
            Trasladada = 3
        }
        public enum EstadoPresupuestoOrdenCompra
        {
            Registrada = 1,
            Cancelada = 2,
            FacturadaPendientePorAprobar = 3,
            Facturada = 4,
            Pagada = 5
        }
    }
}
