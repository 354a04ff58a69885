/*
 * Reads and updates the single ConfigSoftware row, Id = 1. Editar writes Empresas and Usuarios
 * back to that same row.
 */
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;

namespace BL.Parametrizacion
{
    /// <summary>
    /// La configuración del software es un único registro.
    /// </summary>
    public class ConfigSoftwareBl : BaseBl
    {
        public ConfigSoftwareBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Consultar<T>() =>
            ConsultarUno<T>("SELECT Empresas, Usuarios FROM ConfigSoftware WHERE Id = 1", null);

        /// <summary>
        /// Both values are cast to int before binding. No duplicate message is passed to Guardar
        /// here.
        /// </summary>
        public Transaction Editar(ConfigSoftwareViewModel model) =>
            Guardar("UPDATE ConfigSoftware SET Empresas = @Empresas, Usuarios = @Usuarios WHERE Id = 1",
                new { Empresas = (int)model.Empresas, Usuarios = (int)model.Usuarios }, "Configuración editada correctamente.");
    }
}
