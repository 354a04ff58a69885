/*
 * Serves the pending administrative requests sent to the traffic departments of a user: a paged
 * listing with brand, company, first attachment and contact count, contact
 * create/read/update/delete, brand assignment and the company logo. The listing reuses the column
 * and table SQL text of TraficoAdministrativoBl. Status history and request creation are passed
 * straight to an instance of that class built with this session.
 */
using Dapper;
using PPE.Utils;
using System;
using System.Collections.Generic;

namespace BL.Trafico
{
    /// <summary>
    /// Solicitudes administrativas pendientes de los departamentos del usuario: status, contactos y marcas.
    /// </summary>
    public class SolicitudPendienteBl : BaseBl
    {
        private readonly TraficoAdministrativoBl _administrativo;

        public SolicitudPendienteBl(SesionModel sesion = null) : base(sesion)
        {
            // Built with the same session, so delegated calls act for the same user.
            _administrativo = new TraficoAdministrativoBl(sesion);
        }

        /// <summary>
        /// Brands as Value/Text pairs, ordered by id.
        /// </summary>
        public Transaction ConsultarMarcas<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM SolicitudMarca ORDER BY Id");

        /// <summary>Logo de la empresa (vacío si no tiene).</summary>
        public Transaction LinkLogo<T>(long empresaId) =>
            Ejecutar(c => new Transaction
            {
                State = TransactionState.Ok,
                Result = c.QueryFirstOrDefault<T>("SELECT LogoPath AS Logo FROM Empresa WHERE Id = @empresaId", new { empresaId }) ?? Activator.CreateInstance<T>()
            });

        /// <summary>
        /// Solicitudes dirigidas a los departamentos de tráfico del usuario, del estado y la marca pedidos (0: todos).
        /// </summary>
        public Transaction Listar<T>(long estadoId, long marcaId, long usuarioId, RequestDT request) =>
            Paginar<T>(request, "SELECT " + TraficoAdministrativoBl.Columnas + @", m.Nombre AS Marca, s.MarcaId, em.NombreComercial AS Empresa,
                    (SELECT a.NombreOriginal FROM SolicitudAdministrativaArchivo a WHERE a.SolicitudAdministrativaId = s.Id ORDER BY a.Id LIMIT 1) AS Archivo,
                    (SELECT a.Path FROM SolicitudAdministrativaArchivo a WHERE a.SolicitudAdministrativaId = s.Id ORDER BY a.Id LIMIT 1) AS Path,
                    (SELECT COUNT(*) FROM SolicitudAdministrativaContacto sc WHERE sc.SolicitudAdministrativaId = s.Id) AS TotalContactos" +
                TraficoAdministrativoBl.Tablas + @" JOIN SolicitudMarca m ON m.Id = s.MarcaId
                LEFT JOIN UsuarioUnidad uu ON uu.UsuarioId = us.Id AND uu.Defecto AND uu.Estado LEFT JOIN UnidadNegocio un ON un.Id = uu.UnidadNegocioId LEFT JOIN Empresa em ON em.Id = un.EmpresaId
                WHERE s.DepartamentoTraficoId IN (SELECT DepartamentoTraficoId FROM UsuarioDepartamento WHERE UsuarioId = @usuarioId AND Estado)
                  AND (@estadoId = 0 OR s.EstadoId = @estadoId) AND (@marcaId = 0 OR s.MarcaId = @marcaId)", new { estadoId, marcaId, usuarioId });

        public Transaction HistoricoStatus<T>(long solicitudId, RequestDT request) => _administrativo.HistoricoStatus<T>(solicitudId, request);

        public Transaction Crear(object model) => _administrativo.Crear(model);

        /// <summary>
        /// The model must expose IdSolicitud, Nombre, Cargo, Correo, Direccion, Fijo, Celular and
        /// UsuarioId.
        /// </summary>
        public Transaction CrearContacto(object model) =>
            Guardar(@"INSERT INTO SolicitudAdministrativaContacto (SolicitudAdministrativaId, Nombre, Cargo, Correo, Direccion, Fijo, Celular, UsuarioId)
                VALUES (@IdSolicitud, @Nombre, @Cargo, @Correo, @Direccion, @Fijo, @Celular, @UsuarioId)", model, "Contacto creado correctamente.");

        /// <summary>
        /// Aliases Id as ContactoId and Celular as Cel, the same names EditarContacto(object) binds
        /// in its UPDATE, so a row read here can be sent back as the edit model.
        /// </summary>
        private const string Contacto = @"SELECT Id AS ContactoId, SolicitudAdministrativaId AS SolicitudId, Nombre, Cargo, Correo, Direccion, Fijo, Celular AS Cel
            FROM SolicitudAdministrativaContacto";

        /// <summary>
        /// Contacts of one request, paged.
        /// </summary>
        public Transaction ListarContactos<T>(long solicitudId, RequestDT request) =>
            Paginar<T>(request, Contacto + " WHERE SolicitudAdministrativaId = @solicitudId", new { solicitudId });

        public Transaction EditarContacto<T>(long contactoId) =>
            ConsultarUno<T>(Contacto + " WHERE Id = @contactoId", new { contactoId });

        /// <summary>
        /// Matches the row on ContactoId and leaves SolicitudAdministrativaId and UsuarioId
        /// unchanged.
        /// </summary>
        public Transaction EditarContacto(object model) =>
            Guardar(@"UPDATE SolicitudAdministrativaContacto SET Nombre = @Nombre, Cargo = @Cargo, Correo = @Correo, Direccion = @Direccion, Fijo = @Fijo, Celular = @Cel
                WHERE Id = @ContactoId", model, "Contacto editado correctamente.");

        /// <summary>
        /// Removes one contact by its id.
        /// </summary>
        public Transaction EliminarContacto(long id) =>
            Guardar("DELETE FROM SolicitudAdministrativaContacto WHERE Id = @id", new { id }, "Contacto eliminado correctamente.");

        /// <summary>Pone la marca a las solicitudes elegidas.</summary>
        public Transaction EditarMarca(long marcaId, List<long> listaSolicitudId) =>
            listaSolicitudId == null || listaSolicitudId.Count == 0
                ? new Transaction { Message = "Debe seleccionar al menos una solicitud." }
                : Guardar("UPDATE SolicitudAdministrativa SET MarcaId = @marcaId WHERE Id = ANY(@ids) AND EXISTS (SELECT 1 FROM SolicitudMarca WHERE Id = @marcaId)",
                    new { marcaId, ids = listaSolicitudId.ToArray() }, "Solicitudes marcadas correctamente.");
    }
}
