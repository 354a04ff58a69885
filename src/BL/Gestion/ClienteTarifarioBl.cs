/*
 * Keeps a client's rates, each of which belongs to a ClienteGrupoTarifario group. Each method runs
 * a single statement through the inherited helpers.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Tarifas de un cliente, cada una en un grupo tarifario de clientes.
    /// </summary>
    public class ClienteTarifarioBl : BaseBl
    {
        /// <summary>
        /// Text passed to Guardar by Crear and Editar, the two statements that write Nombre.
        /// </summary>
        private const string Duplicado = "Ya existe una tarifa con ese nombre para el cliente.";

        public ClienteTarifarioBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The inner join to ClienteGrupoTarifario supplies the group name, and rates in either
        /// state are listed.
        /// </summary>
        public Transaction Listar<T>(long clienteId, RequestDT request) =>
            Paginar<T>(request, @"SELECT t.Id, t.ClienteId, t.Nombre, t.Tarifa, g.Nombre AS GrupoTarifario, t.Estado
                FROM ClienteTarifario t JOIN ClienteGrupoTarifario g ON g.Id = t.GrupoTarifarioId WHERE t.ClienteId = @clienteId", new { clienteId });

        /// <summary>
        /// ClienteId comes from the argument rather than from the model.
        /// </summary>
        public Transaction Crear<T>(long clienteId, CrearClienteTarifarioViewModel model) =>
            Guardar("INSERT INTO ClienteTarifario (ClienteId, Nombre, Tarifa, GrupoTarifarioId) VALUES (@clienteId, @Nombre, @Tarifa, @GrupoTarifarioId)",
                new { clienteId, model.Nombre, model.Tarifa, model.GrupoTarifarioId }, "Tarifa creada correctamente.", Duplicado);

        /// <summary>
        /// The UPDATE runs through ConsultarUno with RETURNING Id, so the result is the updated
        /// row's Id and no row comes back for an unknown id.
        /// </summary>
        public Transaction CambiarEstadoClienteTarifarioPorId<T>(long id, bool estado) =>
            ConsultarUno<T>("UPDATE ClienteTarifario SET Estado = @estado WHERE Id = @id RETURNING Id", new { id, estado });

        public Transaction ConsultarClienteTarifarioPorId<T>(long id) =>
            ConsultarUno<T>("SELECT Id, ClienteId, Nombre, Tarifa, GrupoTarifarioId FROM ClienteTarifario WHERE Id = @id", new { id });

        /// <summary>
        /// Reuses the create view model, whose Id selects the row; ClienteId is never changed.
        /// </summary>
        public Transaction Editar(CrearClienteTarifarioViewModel model) =>
            Guardar("UPDATE ClienteTarifario SET Nombre = @Nombre, Tarifa = @Tarifa, GrupoTarifarioId = @GrupoTarifarioId WHERE Id = @Id",
                new { model.Id, model.Nombre, model.Tarifa, model.GrupoTarifarioId }, "Tarifa editada correctamente.", Duplicado);
    }
}
