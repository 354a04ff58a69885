/*
 * Works on client contacts stored in ClienteContacto and scoped by EmpresaId. It reuses the
 * listing SQL, edit SQL and lookup of ClienteContactoBl, and adds the company filter, the insert
 * and the state toggle here.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Contactos de los clientes de una empresa (tabla ClienteContacto con su EmpresaId).
    /// </summary>
    public class EmpresaClienteContactoBl : BaseBl
    {
        public EmpresaClienteContactoBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Listar<T>(long empresaId, RequestDT request, long? clienteId) =>
            Paginar<T>(request, ClienteContactoBl.Listado + " WHERE cc.EmpresaId = @empresaId AND (CAST(@clienteId AS bigint) IS NULL OR cc.ClienteId = @clienteId)",
                new { empresaId, clienteId });

        public Transaction Crear(CrearEmpresaClienteContactoViewModel model) =>
            Guardar(@"INSERT INTO ClienteContacto (EmpresaId, ClienteId, PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido, Cargo, Correo, Celular, Telefono, Mes, Dia)
                VALUES (@EmpresaId, @ClienteId, @PrimerNombre, @SegundoNombre, @PrimerApellido, @SegundoApellido, @Cargo, @Correo, @Celular, @Telefono, @Mes, @Dia)",
                model, "Contacto creado correctamente.");

        /// <summary>
        /// Runs on a new ClienteContactoBl created without this instance's session.
        /// </summary>
        public Transaction Consultar<T>(long id) => new ClienteContactoBl().Consultar<T>(id);

        public Transaction Editar(EditarEmpresaClienteContactoViewModel model) =>
            Guardar(ClienteContactoBl.Edicion, model, "Contacto editado correctamente.");

        public Transaction CambiarEstado(CambiarEstadoEmpresaClienteContactoViewModel model) =>
            Guardar("UPDATE ClienteContacto SET Estado = @Estado WHERE Id = @Id", model,
                model.Estado ? "Contacto activado correctamente." : "Contacto inactivado correctamente.");

        /// <summary>
        /// concat_ws skips null parts, so a contact with no surname shows just the first name, with
        /// no trailing space.
        /// </summary>
        public Transaction ListarOpciones<T>(long empresaId, long clienteId) =>
            ConsultarLista<T>(@"SELECT CAST(Id AS text) AS Value, concat_ws(' ', PrimerNombre, PrimerApellido) AS Text FROM ClienteContacto
                WHERE Estado AND EmpresaId = @empresaId AND ClienteId = @clienteId ORDER BY 2", new { empresaId, clienteId });
    }
}
