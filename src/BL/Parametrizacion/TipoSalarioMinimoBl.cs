/*
 * Minimum wage per year in TipoSalarioMinimo through the BaseBl helpers. Listing shows Estado as
 * text, and Consultar returns the boolean. Creation and editing use separate view models and share
 * one duplicate message.
 */
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;

namespace BL.Parametrizacion
{
    public class TipoSalarioMinimoBl : BaseBl
    {
        /// <summary>
        /// Given to Guardar for both writes; it names the year as the clashing value.
        /// </summary>
        private const string Duplicado = "Ya existe un salario mínimo para ese año.";

        public TipoSalarioMinimoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The request is passed through unchanged, so paging and search follow the caller.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT Id, Ano, Valor, CASE WHEN Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado FROM TipoSalarioMinimo");

        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>("SELECT Id, Ano, Valor, Estado FROM TipoSalarioMinimo WHERE Id = @id", new { id });

        /// <summary>
        /// Only Ano and Valor are inserted, so Estado takes the database default.
        /// </summary>
        public Transaction Crear(CrearTipoSalarioMinimoViewModel model) =>
            Guardar("INSERT INTO TipoSalarioMinimo (Ano, Valor) VALUES (@Ano, @Valor)", model, "Salario mínimo creado correctamente.", Duplicado);

        public Transaction Editar(EditarTipoSalarioMinimoViewModel model) =>
            Guardar("UPDATE TipoSalarioMinimo SET Ano = @Ano, Valor = @Valor, Estado = @Estado WHERE Id = @Id", model, "Salario mínimo editado correctamente.", Duplicado);
    }
}
