/*
 * Keeps the EmpleadoNovedad rows of one employee, each with a TipoNovedadEmpleado type, notes and
 * a start and end date. Dates travel as DD/MM/YYYY text: to_char formats them on read and to_date
 * parses the same pattern on write. Form strings must therefore give day, month and year in that
 * order.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    public class EmpleadoNovedadBl : BaseBl
    {
        public EmpleadoNovedadBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Listar<T>(long empleadoId, RequestDT request) =>
            Paginar<T>(request, @"SELECT n.Id, n.EmpleadoId, t.Nombre AS Novedad, n.Observaciones, to_char(n.FechaInicial, 'DD/MM/YYYY') AS FechaInicial,
                to_char(n.FechaFinal, 'DD/MM/YYYY') AS FechaFinal, CASE WHEN n.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
                FROM EmpleadoNovedad n JOIN TipoNovedadEmpleado t ON t.Id = n.TipoNovedadEmpleadoId WHERE n.EmpleadoId = @empleadoId", new { empleadoId });

        /// <summary>
        /// Matching on both Id and EmpleadoId returns nothing when the row belongs to another
        /// employee. TipoNovedadEmpleadoId is aliased as NovedadId to match the view model.
        /// </summary>
        public Transaction Consultar<T>(EditarEmpleadoNovedadViewModel model) =>
            ConsultarUno<T>(@"SELECT Id, EmpleadoId, Estado, TipoNovedadEmpleadoId AS NovedadId, Observaciones, to_char(FechaInicial, 'DD/MM/YYYY') AS FechaInicial,
                to_char(FechaFinal, 'DD/MM/YYYY') AS FechaFinal FROM EmpleadoNovedad WHERE Id = @Id AND EmpleadoId = @EmpleadoId", new { model.Id, model.EmpleadoId });

        public Transaction Crear(CrearEmpleadoNovedadViewModel model) =>
            Guardar(@"INSERT INTO EmpleadoNovedad (EmpleadoId, TipoNovedadEmpleadoId, Observaciones, FechaInicial, FechaFinal)
                VALUES (@EmpleadoId, @NovedadId, @Observaciones, to_date(@FechaInicial, 'DD/MM/YYYY'), to_date(@FechaFinal, 'DD/MM/YYYY'))",
                new { model.EmpleadoId, model.NovedadId, model.Observaciones, model.FechaInicial, model.FechaFinal }, "Novedad creada correctamente.");

        /// <summary>
        /// The same Id and EmpleadoId pair guards the update, so an Id from another employee
        /// changes no row. EmpleadoId itself is never rewritten.
        /// </summary>
        public Transaction Editar(EditarEmpleadoNovedadViewModel model) =>
            Guardar(@"UPDATE EmpleadoNovedad SET TipoNovedadEmpleadoId = @NovedadId, Observaciones = @Observaciones, FechaInicial = to_date(@FechaInicial, 'DD/MM/YYYY'),
                FechaFinal = to_date(@FechaFinal, 'DD/MM/YYYY'), Estado = @Estado WHERE Id = @Id AND EmpleadoId = @EmpleadoId",
                new { model.Id, model.EmpleadoId, model.NovedadId, model.Observaciones, model.FechaInicial, model.FechaFinal, model.Estado }, "Novedad editada correctamente.");

        /// <summary>
        /// Unlike Consultar and Editar, deletion matches on Id alone.
        /// </summary>
        public Transaction Eliminar(long id) =>
            Guardar("DELETE FROM EmpleadoNovedad WHERE Id = @id", new { id }, "Novedad eliminada correctamente.");
    }
}
