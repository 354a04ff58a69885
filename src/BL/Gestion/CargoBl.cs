using PPE.Utils;

namespace BL.Gestion
{
    public class CargoBl : BaseBl
    {
        public CargoBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM Cargo WHERE Estado ORDER BY Nombre");
    }
}
