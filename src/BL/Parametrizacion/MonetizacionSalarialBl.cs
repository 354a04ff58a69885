/*
 * Salary values that hold over a date range, each with its resolution. Columnas shows both dates
 * as DD/MM/YYYY, and Crear and Editar read them back with to_date in that same format, so text
 * round-trips unchanged. Listar passes Paginar a new request built from only the caller's search
 * text, with length 0. Start and order are dropped, and a null request is tolerated through ?.
 */
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;

namespace BL.Parametrizacion
{
    public class MonetizacionSalarialBl : BaseBl
    {
        /// <summary>
        /// Shared by Listar and ConsultarPorId. A change to the date format must also be made in
        /// the to_date calls below.
        /// </summary>
        private const string Columnas = "Id, to_char(FechaInicial, 'DD/MM/YYYY') AS FechaInicial, to_char(FechaFinal, 'DD/MM/YYYY') AS FechaFinal, Valor, Resolucion";

        public MonetizacionSalarialBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Todos los registros que cumplen la búsqueda (el controlador cuenta las filas).
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(new RequestDT { search = request?.search, length = 0 },
                "SELECT " + Columnas + ", CASE WHEN Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado FROM MonetizacionSalarial");

        public Transaction ConsultarPorId<T>(long id) =>
            ConsultarUno<T>("SELECT " + Columnas + ", Estado FROM MonetizacionSalarial WHERE Id = @id", new { id });

        /// <summary>
        /// The whole model is bound, so its property names must match the @ parameters.
        /// FechaInicial and FechaFinal must be DD/MM/YYYY text.
        /// </summary>
        public Transaction Crear(RegistroMonetizacionSalarialViewModel model) =>
            Guardar(@"INSERT INTO MonetizacionSalarial (FechaInicial, FechaFinal, Valor, Resolucion, Estado)
                VALUES (to_date(@FechaInicial, 'DD/MM/YYYY'), to_date(@FechaFinal, 'DD/MM/YYYY'), @Valor, @Resolucion, @Estado)",
                model, "Monetización salarial creada correctamente.");

        /// <summary>
        /// Also writes Estado. The row is chosen by the model's Id.
        /// </summary>
        public Transaction Editar(RegistroMonetizacionSalarialViewModel model) =>
            Guardar(@"UPDATE MonetizacionSalarial SET FechaInicial = to_date(@FechaInicial, 'DD/MM/YYYY'), FechaFinal = to_date(@FechaFinal, 'DD/MM/YYYY'),
                Valor = @Valor, Resolucion = @Resolucion, Estado = @Estado WHERE Id = @Id",
                model, "Monetización salarial editada correctamente.");
    }
}
