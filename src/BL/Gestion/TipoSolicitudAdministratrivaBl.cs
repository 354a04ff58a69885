/*
 * Serves the screens for administrative request types, each tied to one traffic department. It
 * builds PostgreSQL text and hands it, with its parameters, to the BaseBl helpers Paginar,
 * ConsultarUno and Guardar, which run it and wrap the outcome in a Transaction.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    public class TipoSolicitudAdministratrivaBl : BaseBl
    {
        /// <summary>
        /// Crear and Editar both hand this to Guardar next to their success text, and Guardar
        /// decides which of the two messages is returned.
        /// </summary>
        private const string Duplicado = "Ya existe un tipo de solicitud administrativa con ese nombre en el departamento de tráfico.";

        public TipoSolicitudAdministratrivaBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT t.Id, t.Nombre, d.Nombre AS DepartamentoTrafico, CASE WHEN t.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado " +
                "FROM TipoSolicitudAdministrativa t JOIN DepartamentoTrafico d ON d.Id = t.DepartamentoTraficoId");

        public Transaction ConsultarPorId<T>(long id) =>
            ConsultarUno<T>("SELECT Id, Nombre, DepartamentoTraficoId, Estado FROM TipoSolicitudAdministrativa WHERE Id = @id", new { id });

        /// <summary>
        /// Estado is left out of the insert, so a new type starts with whatever value the table
        /// gives that column.
        /// </summary>
        public Transaction Crear(RegistroTipoSolicitudAdmintrativaViewModel model) =>
            Guardar("INSERT INTO TipoSolicitudAdministrativa (Nombre, DepartamentoTraficoId) VALUES (@Nombre, @DepartamentoTraficoId)", model, "Tipo de solicitud administrativa creado correctamente.", Duplicado);

        public Transaction Editar(RegistroTipoSolicitudAdmintrativaViewModel model) =>
            Guardar("UPDATE TipoSolicitudAdministrativa SET Nombre = @Nombre, DepartamentoTraficoId = @DepartamentoTraficoId, Estado = @Estado WHERE Id = @Id", model,
                "Tipo de solicitud administrativa editado correctamente.", Duplicado);

    }
}
