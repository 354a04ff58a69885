/*
 * Reads and writes a company's bank products (accounts) in the EmpresaBancoProducto table: a paged
 * listing, a lookup by Id, insert, update and a state toggle. Each method only builds its SQL and
 * parameters and hands them to the BaseBl helpers Paginar, ConsultarUno or Guardar, which run them
 * and return the outcome as a Transaction.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Productos (cuentas) de una empresa en un banco.
    /// </summary>
    public class EmpresaBancoProductoBl : BaseBl
    {
        /// <summary>
        /// Crear and Editar both pass this text to Guardar, so an insert and an update on the same
        /// account number report the same message.
        /// </summary>
        private const string Duplicado = "Ya existe un producto con ese número de cuenta en el banco.";

        public EmpresaBancoProductoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The inner join with TipoProductoBanco leaves out any product whose TipoId has no
        /// matching type row.
        /// </summary>
        public Transaction ConsultarProductos<T>(long empresaId, long bancoId, RequestDT request) =>
            Paginar<T>(request, @"SELECT p.Id, p.NumeroCuenta, p.Nombre, t.Nombre AS Tipo, p.Estado FROM EmpresaBancoProducto p
                JOIN TipoProductoBanco t ON t.Id = p.TipoId WHERE p.EmpresaId = @empresaId AND p.BancoId = @bancoId", new { empresaId, bancoId });

        public Transaction ConsultarPorId<T>(long id) =>
            ConsultarUno<T>("SELECT Id, EmpresaId, BancoId, NumeroCuenta, Nombre, TipoId FROM EmpresaBancoProducto WHERE Id = @id", new { id });

        public Transaction Crear(CrearEmpresaBancoProductoViewModel model) =>
            Guardar(@"INSERT INTO EmpresaBancoProducto (EmpresaId, BancoId, NumeroCuenta, Nombre, TipoId)
                VALUES (@EmpresaId, @BancoId, @NumeroCuenta, @Nombre, @TipoId)", model, "Producto creado correctamente.", Duplicado);

        public Transaction Editar(EditarEmpresaBancoProductoViewModel model) =>
            Guardar("UPDATE EmpresaBancoProducto SET NumeroCuenta = @NumeroCuenta, Nombre = @Nombre, TipoId = @TipoId WHERE Id = @Id",
                model, "Producto editado correctamente.", Duplicado);

        public Transaction CambiarEstado(long id, bool estado) =>
            Guardar("UPDATE EmpresaBancoProducto SET Estado = @estado WHERE Id = @id", new { id, estado },
                estado ? "Producto activado correctamente." : "Producto inactivado correctamente.");
    }
}
