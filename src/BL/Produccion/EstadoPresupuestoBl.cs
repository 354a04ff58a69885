/*
 * Supplies every budget state as value/text pairs for a selector, ordered by Id, with the Id sent
 * as text.
 */
using PPE.Utils;

namespace BL.Produccion
{
    /// <summary>
    /// Estados de un presupuesto (ProduccionCustom.EstadoPresupuesto).
    /// </summary>
    public class EstadoPresupuestoBl : BaseBl
    {
        public EstadoPresupuestoBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM EstadoPresupuesto ORDER BY Id");
    }
}
