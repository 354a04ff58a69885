/*
 * Holds shared lookup values for the Gestion area: two enums with fixed numeric codes and static
 * option lists for drop-downs. The lists' string Values use the same codes as text.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion
{
    public class GestionCustom
    {
        /// <summary>
        /// The numbers are explicit, so each member keeps its code regardless of declaration order.
        /// ListaComisionesTipos repeats them as the strings "1" to "3" with matching Text.
        /// </summary>
        public enum ComisionTipo
        {
            Dividida = 1,
            Multiplicada = 2,
            Cero = 3,
        }

        /// <summary>
        /// Explicit codes 1 to 7, fixed by assignment rather than by declaration order.
        /// </summary>
        public enum JerarquiaAprobacionTipo
        {
            Cotizacion = 1,
            PresupuestoInterno = 2,
            CancelacionPresupuesto = 3,
            Legalizacion = 4,
            FacturaProveedor = 5,
            CierrePresupuesto = 6,
            Anticipos = 7,
        }
        /// <summary>
        /// Each list is a single static instance shared by every caller, so a change to an item,
        /// such as setting Selected, is seen everywhere it is used. Here the first option has Value
        /// "0" and the second "1".
        /// </summary>
        public static List<SelectListItem> ListaPosicionesRentabilidad = new List<SelectListItem>
        {
            new SelectListItem{Text="Por Debajo e Igual", Value="0"},
            new SelectListItem{Text="Por Encima", Value="1"},
        };

        public static List<SelectListItem> ListaComisionesTipos = new List<SelectListItem>
        {
            new SelectListItem{Text="Dividida", Value="1"},
            new SelectListItem{Text="Multiplicada", Value="2"},
            new SelectListItem{Text="Cero", Value="3"},
        };

        /// <summary>
        /// Month numbers 1 to 12 as string Values, with Spanish month names as Text.
        /// </summary>
        public static List<SelectListItem> ListaMeses = new List<SelectListItem>
        {
            new SelectListItem{Value="1", Text="Enero"},
            new SelectListItem{Value="2", Text="Febrero"},
            new SelectListItem{Value="3", Text="Marzo"},
            new SelectListItem{Value="4", Text="Abril"},
            new SelectListItem{Value="5", Text="Mayo"},
            new SelectListItem{Value="6", Text="Junio"},
            new SelectListItem{Value="7", Text="Julio"},
            new SelectListItem{Value="8", Text="Agosto"},
            new SelectListItem{Value="9", Text="Septiembre"},
            new SelectListItem{Value="10", Text="Octubre"},
            new SelectListItem{Value="11", Text="Noviembre"},
            new SelectListItem{Value="12", Text="Diciembre"}
        };
    }
}
