/*
 * Keeps a supplier's rate items through Paginar, ConsultarUno and Guardar. Each item has a unit
 * value, a rate group and an optional quantity range. The unit value travels as text and is cast
 * to bigint on write.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models.ProveedorItemTarifario;

namespace BL.Gestion
{
    /// <summary>
    /// Ítems tarifarios de un proveedor: valor unitario por grupo tarifario y rango de cantidad.
    /// </summary>
    public class ProveedorItemTarifarioBl : BaseBl
    {
        private const string Duplicado = "El proveedor ya tiene un ítem tarifario con ese nombre.";

        public ProveedorItemTarifarioBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The range is a LEFT JOIN, so items without a range still appear with a NULL
        /// RangoCantidad; the group join is inner, so an item without a group is left out.
        /// </summary>
        public Transaction Listar<T>(long id, RequestDT request) =>
            Paginar<T>(request, @"SELECT i.Id, i.Nombre, CAST(i.ValorUnitario AS text) AS ValorUnitario, g.Nombre AS GrupoTarifario, r.Nombre AS RangoCantidad, i.Estado
                FROM ProveedorItemTarifario i JOIN ProveedorGrupoTarifario g ON g.Id = i.GrupoTarifarioId LEFT JOIN TipoRangoCantidad r ON r.Id = i.RangoCantidadId
                WHERE i.ProveedorId = @id", new { id });

        /// <summary>
        /// ValorUnitario is read back as text, matching how the form sends it.
        /// </summary>
        public Transaction ConsultarPorId<T>(long id) =>
            ConsultarUno<T>(@"SELECT Id, ProveedorId, Nombre, GrupoTarifarioId, CAST(ValorUnitario AS text) AS ValorUnitario, RangoCantidadId, Estado
                FROM ProveedorItemTarifario WHERE Id = @id", new { id });

        public Transaction Crear(RegistroProveedorItemTarifarioViewModel model) =>
            Guardar(@"INSERT INTO ProveedorItemTarifario (ProveedorId, Nombre, GrupoTarifarioId, ValorUnitario, RangoCantidadId, Estado)
                VALUES (@ProveedorId, @Nombre, @GrupoTarifarioId, CAST(@ValorUnitario AS bigint), @RangoCantidadId, @Estado)", model,
                "Ítem tarifario creado correctamente.", Duplicado);

        /// <summary>
        /// The same cast applies on edit; ProveedorId is left as it was.
        /// </summary>
        public Transaction Editar(RegistroProveedorItemTarifarioViewModel model) =>
            Guardar(@"UPDATE ProveedorItemTarifario SET Nombre = @Nombre, GrupoTarifarioId = @GrupoTarifarioId, ValorUnitario = CAST(@ValorUnitario AS bigint),
                RangoCantidadId = @RangoCantidadId, Estado = @Estado WHERE Id = @Id", model, "Ítem tarifario editado correctamente.", Duplicado);

        /// <summary>
        /// Changes only Estado, and passes no duplicate message.
        /// </summary>
        public Transaction ModificarEstado(long id, bool estado) =>
            Guardar("UPDATE ProveedorItemTarifario SET Estado = @estado WHERE Id = @id", new { id, estado }, "Estado del ítem tarifario modificado correctamente.");
    }
}
