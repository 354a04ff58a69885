/*
 * Reads and writes SalarioIntegral rows through the BaseBl helpers. Listar and ConsultarSalario
 * turn the Periodo date into a year (Anio) and DD/MM/YYYY text. Crear and Editar parse the model's
 * DD/MM/YYYY Periodo text back into a date. Both writes hand Guardar the same duplicate message.
 */
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;

namespace BL.Parametrizacion
{
    public class SalarioIntegralBl : BaseBl
    {
        /// <summary>
        /// Passed to Guardar as the duplicate message for both the insert and the update.
        /// </summary>
        private const string Duplicado = "Ya existe un salario integral para ese periodo.";

        public SalarioIntegralBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Todos los registros que cumplen la búsqueda (el controlador cuenta las filas).
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(new RequestDT { search = request?.search, length = 0 }, @"SELECT Id, to_char(Periodo, 'YYYY') AS Anio, to_char(Periodo, 'DD/MM/YYYY') AS Periodo, Valor,
                CASE WHEN Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado FROM SalarioIntegral");

        /// <summary>
        /// Estado comes back as the raw boolean here, while Listar shows it as Activo/Inactivo
        /// text.
        /// </summary>
        public Transaction ConsultarSalario<T>(long id) =>
            ConsultarUno<T>("SELECT Id, to_char(Periodo, 'YYYY') AS Anio, to_char(Periodo, 'DD/MM/YYYY') AS Periodo, Valor, Estado FROM SalarioIntegral WHERE Id = @id", new { id });

        /// <summary>
        /// Periodo must be DD/MM/YYYY text, or to_date fails in the database; Estado is taken from
        /// the model.
        /// </summary>
        public Transaction Crear(RegistroSalarioIntegralViewModel model) =>
            Guardar("INSERT INTO SalarioIntegral (Periodo, Valor, Estado) VALUES (to_date(@Periodo, 'DD/MM/YYYY'), @Valor, @Estado)",
                model, "Salario integral creado correctamente.", Duplicado);

        public Transaction Editar(RegistroSalarioIntegralViewModel model) =>
            Guardar("UPDATE SalarioIntegral SET Periodo = to_date(@Periodo, 'DD/MM/YYYY'), Valor = @Valor, Estado = @Estado WHERE Id = @Id",
                model, "Salario integral editado correctamente.", Duplicado);
    }
}
