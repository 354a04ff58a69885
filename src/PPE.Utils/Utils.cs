using Newtonsoft.Json;
using System.Collections.Generic;

namespace PPE.Utils
{
    /// <summary>
    /// Listas guardadas como texto JSON (p. ej. las opciones de una pregunta de brief).
    /// </summary>
    public static class Utils
    {
        public static string SerializeJsonFromList<T>(List<T> lista) => JsonConvert.SerializeObject(lista);

        public static List<T> DeserializeJsonToList<T>(string json) =>
            string.IsNullOrEmpty(json) ? new List<T>() : JsonConvert.DeserializeObject<List<T>>(json);
    }
}
