/*
 * Keeps the pairs of traffic department and activity type used for man-hours. The paged list joins
 * both tables for their names, and single reads, inserts and updates of one pair go through the
 * BaseBl helpers.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    public class TiposActividadHoraHombreBl : BaseBl
    {
        private const string Duplicado = "El departamento de tráfico ya tiene ese tipo de actividad.";

        public TiposActividadHoraHombreBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT t.Id, d.Nombre AS DepartamentoTrafico, a.Nombre AS TipoActividad, CASE WHEN t.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado " +
                "FROM TipoActividadHoraHombre t JOIN DepartamentoTrafico d ON d.Id = t.DepartamentoTraficoId JOIN TipoActividad a ON a.Id = t.TipoActividadId");

        public Transaction ConsultarPorId<T>(long id) =>
            ConsultarUno<T>("SELECT Id, DepartamentoTraficoId, TipoActividadId AS TipoActividad, Estado FROM TipoActividadHoraHombre WHERE Id = @id", new { id });

        /// <summary>
        /// Estado is not set here, so a new pair gets the table's value for that column.
        /// </summary>
        public Transaction Crear(RegistroTiposActividadHoraHombreViewModel model) =>
            Guardar("INSERT INTO TipoActividadHoraHombre (DepartamentoTraficoId, TipoActividadId) VALUES (@DepartamentoTraficoId, @TipoActividad)", model,
                "Tipo de actividad de horas hombre creado correctamente.", Duplicado);

        public Transaction Editar(RegistroTiposActividadHoraHombreViewModel model) =>
            Guardar("UPDATE TipoActividadHoraHombre SET DepartamentoTraficoId = @DepartamentoTraficoId, TipoActividadId = @TipoActividad, Estado = @Estado WHERE Id = @Id", model,
                "Tipo de actividad de horas hombre editado correctamente.", Duplicado);
    }
}
