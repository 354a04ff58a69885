using PPE.Utils;

namespace BL.General
{
    /// <summary>
    /// Datos generales del sistema.
    /// </summary>
    public class GeneralBl : BaseBl
    {
        /// <summary>
        /// The session is optional; without one, null is passed to the base class.
        /// </summary>
        public GeneralBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>La fecha de hoy (dd/MM/yyyy) según la base de datos.</summary>
        public Transaction ConsultarFechaActual() =>
            ConsultarUno<string>("SELECT to_char(current_date, 'DD/MM/YYYY')", null);
    }
}
