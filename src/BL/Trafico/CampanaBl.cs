/*
 * Manages campaigns, each tied to one company and one client, and the links between a campaign and
 * that client's work orders. Write operations go through Guardar or Ejecutar and return a
 * Transaction carrying a message. Validation failures return such a Transaction without touching
 * the database. Dropdown queries return Value/Text pairs with the id cast to text, while grid
 * queries go through Paginar with the caller's request.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Trafico.Models;
using System.Linq;

namespace BL.Trafico
{
    /// <summary>
    /// Campañas de un cliente en una empresa y sus órdenes de trabajo asociadas.
    /// </summary>
    public class CampanaBl : BaseBl
    {
        public CampanaBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Only active companies, ordered by trade name.
        /// </summary>
        public Transaction ConsultarEmpresas<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, NombreComercial AS Text FROM Empresa WHERE Estado ORDER BY NombreComercial");

        /// <summary>Clientes activos asociados a la empresa.</summary>
        public Transaction ListarClientes<T>(long empresaId) =>
            ConsultarLista<T>(@"SELECT CAST(c.Id AS text) AS Value, c.NombreComercial AS Text FROM EmpresaCliente ec JOIN Cliente c ON c.Id = ec.ClienteId
                WHERE ec.EmpresaId = @empresaId AND ec.Estado AND c.Estado ORDER BY 2", new { empresaId });

        /// <summary>
        /// A company id of 0, a client id of 0 or a blank name is refused before any SQL runs. The
        /// last argument to Guardar is the message for a name already used by that client.
        /// </summary>
        public Transaction CrearCampana(CrearCamapanaViewModel model) =>
            string.IsNullOrWhiteSpace(model.Nombre) || model.CrearEmpresaId == 0 || model.CrearClienteId == 0
                ? new Transaction { Message = "Debe seleccionar la empresa y el cliente, y escribir el nombre de la campaña." }
                : Guardar("INSERT INTO Campana (EmpresaId, ClienteId, Nombre) VALUES (@CrearEmpresaId, @CrearClienteId, @Nombre)", model,
                    "Campaña creada correctamente.", "Ya existe una campaña con ese nombre para el cliente.");

        /// <summary>
        /// A clienteId of 0 lists every campaign of the company; the company filter always applies.
        /// </summary>
        public Transaction ListarCampana<T>(long empresaId, long clienteId, RequestDT request) =>
            Paginar<T>(request, @"SELECT ca.Id, e.NombreComercial AS Empresa, c.NombreComercial AS Cliente, ca.Estado, ca.Nombre
                FROM Campana ca JOIN Empresa e ON e.Id = ca.EmpresaId JOIN Cliente c ON c.Id = ca.ClienteId
                WHERE ca.EmpresaId = @empresaId AND (@clienteId = 0 OR ca.ClienteId = @clienteId)", new { empresaId, clienteId });

        /// <summary>
        /// The same statement activates or deactivates the campaign; only the message depends on
        /// estado.
        /// </summary>
        public Transaction CambiarEstado(long id, bool estado) =>
            Guardar("UPDATE Campana SET Estado = @estado WHERE Id = @id", new { id, estado },
                estado ? "Campaña activada correctamente." : "Campaña inactivada correctamente.");

        /// <summary>El nuevo nombre de la campaña llega como Descripcion.</summary>
        public Transaction CambiarCampana(EditarCampana model) =>
            string.IsNullOrWhiteSpace(model.Descripcion)
                ? new Transaction { Message = "Debe escribir el nombre de la campaña." }
                : Guardar("UPDATE Campana SET Nombre = @Descripcion WHERE Id = @Id", model, "Campaña editada correctamente.", "Ya existe una campaña con ese nombre para el cliente.");

        private const string Opciones = "SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM Campana WHERE ClienteId = @clienteId AND EmpresaId = @empresaId";

        public Transaction ListarCampanas<T>(long clienteId, long empresaId) =>
            ConsultarLista<T>(Opciones + " AND Estado ORDER BY Nombre", new { clienteId, empresaId });

        /// <summary>Campañas activas (estado 1) o inactivas (otro).</summary>
        public Transaction ListarCampanasEstado<T>(long clienteId, long empresaId, long estadoId) =>
            ConsultarLista<T>(Opciones + " AND Estado = (@estadoId = 1) ORDER BY Nombre", new { clienteId, empresaId, estadoId });

        /// <summary>Órdenes de trabajo abiertas de la empresa y el cliente.</summary>
        public Transaction ListarOt<T>(long empresaId, long clienteId, RequestDT request) =>
            Paginar<T>(request, @"SELECT o.Id, o.Codigo, p.PrimerNombre || ' ' || p.PrimerApellido AS Ejecutivo, o.Referencia
                FROM OrdenTrabajo o JOIN Usuario u ON u.Id = o.EjecutivoId JOIN Persona p ON p.Id = u.PersonaId
                WHERE o.EmpresaId = @empresaId AND o.ClienteId = @clienteId AND o.EstadoId = 1", new { empresaId, clienteId });

        /// <summary>Asocia a la campaña las órdenes elegidas (las ya asociadas se dejan como están).</summary>
        public Transaction AsociarCampana(AsociarCampanaVierModel model) =>
            model.AsociarCampanaId == 0 || model.ListaOt == null || model.ListaOt.Count == 0
                ? new Transaction { Message = "Debe seleccionar la campaña y al menos una orden de trabajo." }
                : Ejecutar(c =>
                {
                    // The join keeps only chosen orders that belong to the campaign's own company
                    // and client. ON CONFLICT DO NOTHING skips pairs that would collide, so
                    // repeating a request adds nothing. The user id comes from the instance
                    // session, then from Sesion.GetId(), then falls back to 0.
                    var filas = c.Execute(@"INSERT INTO CampanaOrdenTrabajo (CampanaId, OrdenTrabajoId, UsuarioId)
                        SELECT ca.Id, o.Id, @usuario FROM Campana ca JOIN OrdenTrabajo o ON o.Id = ANY(@ots) AND o.EmpresaId = ca.EmpresaId AND o.ClienteId = ca.ClienteId
                        WHERE ca.Id = @AsociarCampanaId ON CONFLICT DO NOTHING",
                        new { model.AsociarCampanaId, ots = model.ListaOt.ToArray(), usuario = _sesion?.Id ?? Sesion.GetId() ?? 0 });
                    // filas counts only inserted rows. For example, five chosen orders of which
                    // two were already linked give 3.
                    return filas == 0
                        ? new Transaction { Message = "Las órdenes de trabajo ya estaban asociadas a la campaña." }
                        : new Transaction { State = TransactionState.Ok, Message = filas + " orden(es) de trabajo asociada(s) a la campaña." };
                });

        /// <summary>
        /// Ejecutivo is the order's executive, while Fecha and Hora come from the moment the link
        /// was created. co.Id is the id that EliminarAsociacion expects.
        /// </summary>
        public Transaction ListarAsociacion<T>(long empresaId, long clienteId, long campanaId, RequestDT request) =>
            Paginar<T>(request, @"SELECT co.Id, p.PrimerNombre || ' ' || p.PrimerApellido AS Ejecutivo, o.Codigo AS Ot, o.Referencia,
                    to_char(co.FechaCreacion, 'DD/MM/YYYY') AS Fecha, to_char(co.FechaCreacion, 'HH24:MI') AS Hora
                FROM CampanaOrdenTrabajo co JOIN Campana ca ON ca.Id = co.CampanaId JOIN OrdenTrabajo o ON o.Id = co.OrdenTrabajoId
                JOIN Usuario u ON u.Id = o.EjecutivoId JOIN Persona p ON p.Id = u.PersonaId
                WHERE ca.EmpresaId = @empresaId AND ca.ClienteId = @clienteId AND co.CampanaId = @campanaId", new { empresaId, clienteId, campanaId });

        /// <summary>
        /// Deletes a single link by its own id, leaving the campaign and the order untouched.
        /// </summary>
        public Transaction EliminarAsociacion(long id) =>
            Guardar("DELETE FROM CampanaOrdenTrabajo WHERE Id = @id", new { id }, "Asociación eliminada correctamente.");
    }
}
