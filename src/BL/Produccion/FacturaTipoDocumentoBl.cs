using PPE.Utils;

namespace BL.Produccion
{
    /// <summary>Tipos de documento de las facturas de proveedor (factura, cuenta de cobro, ...).</summary>
    public class FacturaTipoDocumentoBl : BaseBl
    {
        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM FacturaTipoDocumento WHERE Estado ORDER BY Id");
    }
}
