using PPE.Utils;

namespace BL.Trafico
{
    /// <summary>Solicitudes de tráfico pendientes (con fecha de entrega).</summary>
    public class TraficoPendienteBl : SolicitudTraficoBl
    {
        public TraficoPendienteBl(SesionModel sesion = null) : base(sesion, "P", true) { }
    }
}
