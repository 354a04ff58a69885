using PPE.Utils;

namespace BL.General
{
    /// <summary>
    /// Tipos de presupuesto (cotización, cargo agencia, presupuesto).
    /// </summary>
    public class TipoPresupuestoBl : BaseBl
    {
        public TipoPresupuestoBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM TipoPresupuesto ORDER BY Id");
    }
}
