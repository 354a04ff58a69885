using SelraVia.Helpers;
using System;
using System.Configuration;
using System.IO;
using System.Web.Hosting;

namespace BL.Gestion
{
    /// <summary>
    /// Guarda y lee los archivos de los documentos de proveedores bajo la carpeta UploadsPathBase.
    /// </summary>
    internal static class ArchivoProveedor
    {
        private static string Carpeta() =>
            HostingEnvironment.MapPath(ConfigurationManager.AppSettings["UploadsPathBase"]) ?? ConfigurationManager.AppSettings["UploadsPathBase"];

        /// <summary>Escribe el archivo en carpeta/AAAAMM/ y devuelve su ruta relativa a UploadsPathBase.</summary>
        public static string Guardar(string carpeta, ArchivoModel archivo)
        {
            var ruta = Path.Combine(carpeta, DateTime.Now.ToString("yyyyMM"), Guid.NewGuid().ToString("N") + archivo.FileType);
            var completa = Path.Combine(Carpeta(), ruta);
            Directory.CreateDirectory(Path.GetDirectoryName(completa));
            File.WriteAllBytes(completa, archivo.FileContent);
            return ruta;
        }

        public static byte[] Leer(string ruta) => File.ReadAllBytes(Path.Combine(Carpeta(), ruta));

        public static void Borrar(string ruta)
        {
            var completa = Path.Combine(Carpeta(), ruta);
            if (File.Exists(completa))
                File.Delete(completa);
        }
    }
}
