using PPE.Utils;

namespace BL.General
{
    /// <summary>Status que el cliente da a una tarea de tráfico.</summary>
    public class TareaStatusClienteBl : BaseBl
    {
        public TareaStatusClienteBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM TareaStatusCliente WHERE Estado ORDER BY Nombre");
    }
}
