using PPE.Utils;

namespace BL.Produccion
{
    /// <summary>Tipos de pago de los clientes (transferencia, cheque, ...).</summary>
    public class FacturaPagoClienteTipoBl : BaseBl
    {
        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM FacturaPagoClienteTipo WHERE Estado ORDER BY Nombre");
    }
}
