/*
 * Holds the TiposRegistro enumeration, whose two members have the explicit values 1 and 2.
 */
using System.Web;

namespace SelraVia.Areas.HorasHombre
{
    public class HorasHombreCustom
    {
        public enum TiposRegistro
        {
            Agencia = 1,
            Cliente = 2
        }

        public HorasHombreCustom()
        {
        }
    }
}
