/*
 * Manages the memos attached to a company's employees. Each EmpleadoMemorando row points through
 * MemorandoId to a Memorando row holding the stored file's name, type and path. Listing and the
 * employee picker are scoped by company. Creating and editing both insert the Memorando row first,
 * so the link can use its new Id.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    public class EmpleadoMemorandoBl : BaseBl
    {
        public EmpleadoMemorandoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Memorandos de los empleados de la empresa.
        /// </summary>
        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, @"SELECT m.Id, concat_ws(' ', p.PrimerNombre, p.SegundoNombre, p.PrimerApellido, p.SegundoApellido) AS NombreCompleto,
                m.Observaciones AS Observacion, CASE WHEN m.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado, m.MemorandoId
                FROM EmpleadoMemorando m JOIN Empleado e ON e.Id = m.EmpleadoId JOIN Persona p ON p.Id = e.PersonaId WHERE e.EmpresaId = @empresaId", new { empresaId });

        /// <summary>
        /// Empleados activos de la empresa.
        /// </summary>
        public Transaction ListarEmpleados<T>(long empresaId) =>
            ConsultarLista<T>(@"SELECT CAST(e.Id AS text) AS Value, concat_ws(' ', p.PrimerNombre, p.PrimerApellido, '-', p.Documento) AS Text
                FROM Empleado e JOIN Persona p ON p.Id = e.PersonaId WHERE e.Estado AND e.EmpresaId = @empresaId ORDER BY 2", new { empresaId });

        public Transaction ConsultarMemorando<T>(long id) =>
            ConsultarUno<T>("SELECT Id, EmpleadoId, Observaciones, MemorandoId AS IdMemorando, Estado FROM EmpleadoMemorando WHERE Id = @id", new { id });

        /// <summary>
        /// A null id makes the Id = NULL comparison match no row.
        /// </summary>
        public Transaction ConsultarArchivo<T>(long? id) =>
            ConsultarUno<T>("SELECT Id, Nombre, Type, Path FROM Memorando WHERE Id = @id", new { id });

        /// <summary>
        /// A single statement does both inserts: the CTE inserts the Memorando and feeds its
        /// returned Id into the EmpleadoMemorando insert, so both rows are written together.
        /// Memorando must not be null.
        /// </summary>
        public Transaction Crear(CrearEmpleadoMemorandoViewModel model) =>
            Guardar(@"WITH m AS (INSERT INTO Memorando (Nombre, Type, Path) VALUES (@OriginalName, @Type, @Path) RETURNING Id)
                INSERT INTO EmpleadoMemorando (EmpleadoId, Observaciones, MemorandoId) SELECT @EmpleadoId, @Observaciones, Id FROM m",
                new { model.EmpleadoId, model.Observaciones, model.Memorando.OriginalName, model.Memorando.Type, model.Memorando.Path }, "Memorando creado correctamente.");

        /// <summary>
        /// Edita el memorando; con archivo nuevo (Memorando no nulo) lo guarda y lo asocia.
        /// </summary>
        public Transaction Editar(EditarEmpleadoMemorandoViewModel model) =>
            Ejecutar(c =>
            {
                using (var tx = c.BeginTransaction())
                {
                    // Without a new file, memorandoId stays null. Otherwise model.Memorando itself
                    // supplies OriginalName, Type and Path, and RETURNING gives back the new Id.
                    var memorandoId = model.Memorando == null ? (long?)null
                        : c.ExecuteScalar<long>("INSERT INTO Memorando (Nombre, Type, Path) VALUES (@OriginalName, @Type, @Path) RETURNING Id", model.Memorando, tx);
                    // COALESCE keeps the current MemorandoId when memorandoId is null. Zero rows
                    // updated means the Id does not exist; returning before Commit lets disposing
                    // the transaction roll back the Memorando insert.
                    if (c.Execute(@"UPDATE EmpleadoMemorando SET EmpleadoId = @EmpleadoId, Observaciones = @Observaciones, Estado = @Estado,
                        MemorandoId = COALESCE(@memorandoId, MemorandoId) WHERE Id = @Id", new { model.Id, model.EmpleadoId, model.Observaciones, model.Estado, memorandoId }, tx) == 0)
                        return new Transaction { Message = "El registro no existe." };
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Memorando editado correctamente." };
                }
            });
    }
}
