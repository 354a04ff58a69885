using PPE.Utils;

namespace BL.Gestion
{
    public class AreaBl : BaseBl
    {
        public AreaBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpciones<T>(long unidadNegocioId) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM Area WHERE Estado AND UnidadNegocioId = @unidadNegocioId ORDER BY Nombre", new { unidadNegocioId });
    }
}
