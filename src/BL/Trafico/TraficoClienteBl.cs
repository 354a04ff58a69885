using PPE.Utils;

namespace BL.Trafico
{
    /// <summary>Solicitudes de tráfico del cliente.</summary>
    public class TraficoClienteBl : SolicitudTraficoBl
    {
        public TraficoClienteBl(SesionModel sesion = null) : base(sesion, "C", false) { }
    }
}
