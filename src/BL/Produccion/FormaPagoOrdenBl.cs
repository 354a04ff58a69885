using PPE.Utils;

namespace BL.Produccion
{
    /// <summary>
    /// Formas de pago de las órdenes de compra y de producción.
    /// </summary>
    public class FormaPagoOrdenBl : BaseBl
    {
        public FormaPagoOrdenBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ConsultarListaFormaPagoOrden<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM FormaPagoOrden WHERE Estado ORDER BY Id");
    }
}
