/*
 * Reads and updates the single HorarioLaboral row, Id = 1.
 */
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;

namespace BL.Parametrizacion
{
    /// <summary>
    /// El horario laboral es un único registro de configuración.
    /// </summary>
    public class HorarioLaboralBl : BaseBl
    {
        public HorarioLaboralBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Consultar<T>() =>
            ConsultarUno<T>("SELECT Dias, TotalDias, TotalHoras, BloqueoHorasHombre FROM HorarioLaboral WHERE Id = 1", null);

        /// <summary>
        /// Dias is stored from ListaDiasSerialize. IndicadorCorporativoBl.HorasHorario reads it by
        /// trimming [] and splitting on commas into ISO weekday numbers (1 = Monday … 7 = Sunday),
        /// so the stored text must keep that shape.
        /// </summary>
        public Transaction Editar(HorarioLaboralViewModel model) =>
            Guardar("UPDATE HorarioLaboral SET Dias = @Dias, TotalDias = @TotalDias, TotalHoras = @TotalHoras, BloqueoHorasHombre = @BloqueoHorasHombre WHERE Id = 1",
                new { Dias = model.ListaDiasSerialize, model.TotalDias, model.TotalHoras, model.BloqueoHorasHombre }, "Horario laboral editado correctamente.");
    }
}
