/*
 * Carries the work-schedule form. The working days travel as a JSON array of integers, read from
 * Dias and written from ListaDias. The form also holds days per week, hours per day and the
 * BloqueoHorasHombre flag.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class HorarioLaboralViewModel
    {
        public string Dias { get; set; }

        public List<int> DiasDeserialize
        {
            get
            {
                // Null or empty Dias yields an empty list; otherwise text such as "[1,3,5]"
                // becomes the list 1, 3, 5.
                if (string.IsNullOrEmpty(Dias))
                {
                    return new List<int>();
                }
                System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();

                return js.Deserialize<List<int>>(Dias);
            }
        }

        public List<int> ListaDias { get; set; }
        public string ListaDiasSerialize
        {
            get
            {
                // Json.NET writes a null ListaDias as the text null and the list 1, 2 as "[1,2]".
                string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(ListaDias);
                return jsonString;
            }
        }

        /// <summary>
        /// Inclusive bounds: 1 through 7 days pass, 0 or 8 fail.
        /// </summary>
        [Range(typeof(int), "1", "7")]
        [Display(Name = "Total días a la semana")]
        public int TotalDias { get; set; }

        [Range(typeof(float), "1", "24")]
        [Display(Name = "Total horas al día")]
        public float TotalHoras { get; set; }

        [Display(Name = "Habilitar bloqueo para registro de horas hombre")]
        public bool BloqueoHorasHombre { get; set; }
    }
}
