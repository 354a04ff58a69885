/*
 * Keeps client products in one table that refers to itself: a row with ProductoId null is a
 * product, and a row whose ProductoId points to another row is one of its subproducts. Listing
 * joins the table to itself to show the parent's name, and the option list keeps only active
 * top-level rows. In Listar, 0 turns either filter off, and a productoId matches both that row and
 * its children. For example, 7 returns product 7 and every row with ProductoId 7.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Productos de los clientes y sus subproductos (ProductoId nombra el producto del que cuelgan).
    /// </summary>
    public class ClienteProductoBl : BaseBl
    {
        /// <summary>
        /// Text passed to Guardar by Crear and Editar, the two statements that write Nombre.
        /// </summary>
        private const string Duplicado = "El cliente ya tiene un producto con ese nombre.";

        public ClienteProductoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Productos y subproductos, del cliente y del producto pedidos (0: todos).</summary>
        public Transaction Listar<T>(long clienteId, long productoId, RequestDT request) =>
            Paginar<T>(request, @"SELECT cp.Id, c.NombreComercial AS Cliente, COALESCE(pa.Nombre, cp.Nombre) AS Producto,
                CASE WHEN pa.Id IS NULL THEN NULL ELSE cp.Nombre END AS SubProducto, CAST(cp.Fee AS text) AS Fee, cp.Estado
                FROM ClienteProducto cp JOIN Cliente c ON c.Id = cp.ClienteId LEFT JOIN ClienteProducto pa ON pa.Id = cp.ProductoId
                WHERE (@clienteId = 0 OR cp.ClienteId = @clienteId) AND (@productoId = 0 OR @productoId IN (cp.Id, cp.ProductoId))", new { clienteId, productoId });

        /// <summary>
        /// ProductoId is taken from the model as sent, and it alone decides whether the new row is
        /// a product or a subproduct.
        /// </summary>
        public Transaction Crear(CrearClienteProductoViewModel model) =>
            Guardar("INSERT INTO ClienteProducto (ClienteId, ProductoId, Nombre, Fee) VALUES (@ClienteId, @ProductoId, @Nombre, @Fee)",
                new { model.ClienteId, model.ProductoId, model.Nombre, model.Fee }, "Producto creado correctamente.", Duplicado);

        /// <summary>
        /// Producto is the parent's name, null for a top-level product, and Fee comes back as text.
        /// </summary>
        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>(@"SELECT cp.Id, cp.ClienteId, c.NombreComercial AS Cliente, pa.Nombre AS Producto, cp.Nombre, CAST(cp.Fee AS text) AS Fee
                FROM ClienteProducto cp JOIN Cliente c ON c.Id = cp.ClienteId LEFT JOIN ClienteProducto pa ON pa.Id = cp.ProductoId WHERE cp.Id = @id", new { id });

        /// <summary>
        /// Only Nombre and Fee change; the client and the parent stay as they are. A null or blank
        /// Fee is sent as '', which NULLIF turns into NULL, so the fee is cleared; "12.5" is cast
        /// to double precision.
        /// </summary>
        public Transaction Editar(EditarClienteProductoViewModel model) =>
            Guardar("UPDATE ClienteProducto SET Nombre = @Nombre, Fee = CAST(NULLIF(@Fee, '') AS double precision) WHERE Id = @Id",
                new { model.Id, model.Nombre, Fee = model.Fee ?? "" }, "Producto editado correctamente.", Duplicado);

        /// <summary>
        /// The message follows the requested Estado; subproducts of the row are left unchanged.
        /// </summary>
        public Transaction CambiarEstado(CambiarEstadoClienteProductoViewModel model) =>
            Guardar("UPDATE ClienteProducto SET Estado = @Estado WHERE Id = @Id", new { model.Id, model.Estado },
                model.Estado ? "Producto activado correctamente." : "Producto inactivado correctamente.");

        /// <summary>Productos activos del cliente (sin los subproductos).</summary>
        public Transaction ListarOpcionesPorCliente<T>(long id) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM ClienteProducto WHERE ClienteId = @id AND ProductoId IS NULL AND Estado ORDER BY Nombre", new { id });
    }
}
