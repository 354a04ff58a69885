using PPE.Utils;

namespace BL.Trafico
{
    /// <summary>
    /// Razones para cerrar (tipo 0) o abrir (tipo 1) una orden de trabajo.
    /// </summary>
    public class OrdenTrabajoRazonesBl : BaseBl
    {
        public OrdenTrabajoRazonesBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpcionesPorTipo<T>(long tipo) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM OrdenTrabajoRazon WHERE Tipo = @tipo AND Estado ORDER BY Nombre", new { tipo });
    }
}
