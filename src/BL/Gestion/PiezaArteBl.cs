using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>Tipos de piezas de arte que se entregan en las tareas de tráfico.</summary>
    public class PiezaArteBl : BaseBl
    {
        public PiezaArteBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM PiezaArte WHERE Estado ORDER BY Nombre");
    }
}
