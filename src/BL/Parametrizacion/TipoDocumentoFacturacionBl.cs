/*
 * Billing document types through the BaseBl helpers. Listar pages the rows and shows Estado as
 * Activo/Inactivo text, while ConsultarPorId returns the raw boolean for the edit form. Crear and
 * Editar write Nombre and Sigla, and both give Guardar the same duplicate message.
 */
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models.TipoDocumentoFacturacion;

namespace BL.Parametrizacion
{
    public class TipoDocumentoFacturacionBl : BaseBl
    {
        /// <summary>
        /// Shared duplicate message; whether the clash is on Nombre, Sigla or both depends on the
        /// table's constraints.
        /// </summary>
        private const string Duplicado = "Ya existe un tipo de documento de facturación con ese nombre.";

        public TipoDocumentoFacturacionBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The request is passed through as is, so paging and search follow the caller.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT Id, Nombre, Sigla, CASE WHEN Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado FROM TipoDocumentoFacturacion");

        public Transaction ConsultarPorId<T>(long id) =>
            ConsultarUno<T>("SELECT Id, Nombre, Sigla, Estado FROM TipoDocumentoFacturacion WHERE Id = @id", new { id });

        /// <summary>
        /// Estado is not inserted, so a new row takes the column's database default.
        /// </summary>
        public Transaction Crear(RegistroTipoDocumentoFacturacionViewModel model) =>
            Guardar("INSERT INTO TipoDocumentoFacturacion (Nombre, Sigla) VALUES (@Nombre, @Sigla)", model, "Tipo de documento de facturación creado correctamente.", Duplicado);

        /// <summary>
        /// Unlike the insert, the update also writes Estado from the model.
        /// </summary>
        public Transaction Editar(RegistroTipoDocumentoFacturacionViewModel model) =>
            Guardar("UPDATE TipoDocumentoFacturacion SET Nombre = @Nombre, Sigla = @Sigla, Estado = @Estado WHERE Id = @Id", model, "Tipo de documento de facturación editado correctamente.", Duplicado);
    }
}
