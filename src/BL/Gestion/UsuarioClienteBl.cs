/*
 * Assigns clients' products to users, where each UsuarioCliente row links one user, one client and
 * one product. The option queries for the current user take its id from the session given to the
 * constructor, then from Sesion.GetId(), and finally fall back to 0. The client option list uses
 * DISTINCT because a user holds one row per product, so a client with three assigned products
 * would otherwise appear three times. Crear inserts the chosen products in one transaction and
 * checks that each one belongs to the client.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Linq;

namespace BL.Gestion
{
    /// <summary>
    /// Clientes (y productos) de los usuarios.
    /// </summary>
    public class UsuarioClienteBl : BaseBl
    {
        public UsuarioClienteBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Clientes activos de la empresa asignados al usuario de la sesión.</summary>
        public Transaction ListarOpcionesPorEmpresa<T>(long empresaId) =>
            ConsultarLista<T>(@"SELECT DISTINCT CAST(c.Id AS text) AS Value, c.NombreComercial AS Text
                FROM UsuarioCliente uc JOIN Cliente c ON c.Id = uc.ClienteId JOIN EmpresaCliente ec ON ec.ClienteId = c.Id AND ec.EmpresaId = @empresaId
                WHERE uc.UsuarioId = @usuario AND uc.Estado AND c.Estado AND ec.Estado ORDER BY 2", new { empresaId, usuario = _sesion?.Id ?? Sesion.GetId() ?? 0 });

        /// <summary>
        /// Lists one row per user-product link, with the user, client and product names joined in.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT uc.Id, " + UsuarioEmpresaBl.ColumnasUsuario + @", c.NombreComercial AS Cliente, c.Nit, cp.Nombre AS Producto,
                CASE WHEN uc.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
                FROM UsuarioCliente uc JOIN Usuario u ON u.Id = uc.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                JOIN Cliente c ON c.Id = uc.ClienteId JOIN ClienteProducto cp ON cp.Id = uc.ProductoId");

        /// <summary>Clientes activos de las empresas activas del usuario id.</summary>
        public Transaction ListarClientes<T>(long id, RequestDT request) =>
            Paginar<T>(request, @"SELECT c.Id, c.NombreComercial AS Cliente, c.Nit FROM Cliente c WHERE c.Estado AND EXISTS (SELECT 1 FROM EmpresaCliente ec
                JOIN UsuarioEmpresa ue ON ue.EmpresaId = ec.EmpresaId WHERE ec.ClienteId = c.Id AND ec.Estado AND ue.UsuarioId = @id AND ue.Estado)", new { id });

        /// <summary>Productos activos del cliente id.</summary>
        public Transaction ListarProductos<T>(long id, RequestDT request) =>
            Paginar<T>(request, "SELECT Id, Nombre AS Producto FROM ClienteProducto WHERE ClienteId = @id AND Estado", new { id });

        /// <summary>Productos activos del cliente (de la empresa) asignados al usuario de la sesión.</summary>
        public Transaction ListarOpcionesProductoPorEmpresaYCliente<T>(long empresaId, long clienteId) =>
            ConsultarLista<T>(@"SELECT CAST(cp.Id AS text) AS Value, cp.Nombre AS Text FROM UsuarioCliente uc JOIN ClienteProducto cp ON cp.Id = uc.ProductoId
                WHERE uc.UsuarioId = @usuario AND uc.ClienteId = @clienteId AND uc.Estado AND cp.Estado
                AND EXISTS (SELECT 1 FROM EmpresaCliente ec WHERE ec.EmpresaId = @empresaId AND ec.ClienteId = @clienteId AND ec.Estado) ORDER BY 2",
                new { empresaId, clienteId, usuario = _sesion?.Id ?? Sesion.GetId() ?? 0 });

        public Transaction Crear(CrearUsuarioClienteViewModel model) =>
            Ejecutar(c =>
            {
                using (var tx = c.BeginTransaction())
                {
                    // The INSERT ... SELECT copies a row only when product @p belongs to
                    // @ClienteId, so a foreign product adds 0 rows. Dapper sums the affected rows
                    // across all parameter objects. For Productos [3, 4, 8] where 8 belongs to
                    // another client, the total is 2 < 3: the method returns before Commit, and
                    // disposing tx rolls back the two inserts. Productos must not be null.
                    if (c.Execute(@"INSERT INTO UsuarioCliente (UsuarioId, ClienteId, ProductoId) SELECT @UsuarioId, ClienteId, Id FROM ClienteProducto
                        WHERE Id = @p AND ClienteId = @ClienteId", model.Productos.Select(p => new { model.UsuarioId, model.ClienteId, p }), tx) < model.Productos.Count)
                        return new Transaction { Message = "Alguno de los productos no es del cliente." };
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Productos del cliente asignados correctamente." };
                }
            }, "Alguno de los productos ya está asignado al usuario.");

        /// <summary>
        /// Only Estado changes; the user, client and product of the link stay fixed.
        /// </summary>
        public Transaction Editar(EditarUsuarioClienteViewModel model) =>
            Guardar("UPDATE UsuarioCliente SET Estado = @Estado WHERE Id = @Id", model, "Estado del cliente del usuario actualizado correctamente.");
    }
}
