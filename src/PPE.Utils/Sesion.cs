using System.Collections.Generic;
using System.Web;

namespace PPE.Utils
{
    /// <summary>
    /// Datos del usuario que inició sesión.
    /// </summary>
    public class SesionModel
    {
        public long Id { get; set; }
        public string UserName { get; set; }
        public string PrimerNombre { get; set; }
        public string PrimerApellido { get; set; }
        public string SegundoNombre { get; set; }
        public string SegundoApellido { get; set; }
        public long? EmpresaId { get; set; }
        public long? UnidadNegocioId { get; set; }
        public bool HorasHombre { get; set; }
        public List<string> Permisos { get; set; } = new List<string>();
    }

    /// <summary>
    /// Acceso a la sesión del usuario (HttpContext.Current.Session).
    /// </summary>
    public static class Sesion
    {
        private const string Clave = "SesionModel";

        public static void SetSesionModel(SesionModel model) => HttpContext.Current.Session[Clave] = model;

        public static SesionModel GetSesionModel() => HttpContext.Current?.Session?[Clave] as SesionModel;

        public static long? GetId() => GetSesionModel()?.Id;

        public static long? GetEmpresaId() => GetSesionModel()?.EmpresaId;

        public static string GetPrimerNombre() => GetSesionModel()?.PrimerNombre;

        public static string GetSegundoNombre() => GetSesionModel()?.SegundoNombre;

        public static string GetPrimerApellido() => GetSesionModel()?.PrimerApellido;

        public static string GetSegundoApellido() => GetSesionModel()?.SegundoApellido;

        public static long? GetUnidadNegocioId() => GetSesionModel()?.UnidadNegocioId;

        public static List<string> GetPermisos() => GetSesionModel()?.Permisos ?? new List<string>();

        public static bool HasPermission(string codigo) => GetPermisos().Contains(codigo);

        /// <summary>La fecha de hoy (yyyy-MM-dd), con la que se validan las horas hombre de la sesión.</summary>
        public static string GetFecha() => System.DateTime.Today.ToString("yyyy-MM-dd");

        /// <summary>Anota si el usuario tiene horas hombre pendientes por registrar.</summary>
        public static void SetHorasHombre(bool pendientes)
        {
            var sesion = GetSesionModel();
            if (sesion != null)
                sesion.HorasHombre = pendientes;
        }
    }
}
