/*
 * Base for tables that assign traffic departments to users. Subclasses pass the table name and
 * their messages, and must expose Crear and Editar because both are protected. The list joins
 * user, person and department names, and Crear inserts one row per department inside a single
 * database transaction.
 */
using Dapper;
using PPE.Utils;
using System.Collections.Generic;
using System.Linq;

namespace BL.Gestion
{
    /// <summary>
    /// Departamentos de tráfico asignados a usuarios (tabla UsuarioId, DepartamentoTraficoId, Estado): lista, asigna varios y cambia el estado.
    /// </summary>
    public abstract class AsignacionDepartamentoBl : BaseBl
    {
        /// <summary>
        /// _asignados is the success message for Crear, and _duplicado is returned when a unique
        /// violation occurs during Crear.
        /// </summary>
        private readonly string _tabla, _asignados, _duplicado;

        protected AsignacionDepartamentoBl(SesionModel sesion, string tabla, string asignados, string duplicado) : base(sesion)
        {
            _tabla = tabla;
            _asignados = asignados;
            _duplicado = duplicado;
        }

        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT a.Id, " + UsuarioEmpresaBl.ColumnasUsuario + @", d.Nombre AS DepartamentoTrafico,
                CASE WHEN a.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
                FROM " + _tabla + @" a JOIN Usuario u ON u.Id = a.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                JOIN DepartamentoTrafico d ON d.Id = a.DepartamentoTraficoId");

        protected Transaction Crear(long usuarioId, List<long> departamentos) =>
            Ejecutar(c =>
            {
                using (var tx = c.BeginTransaction())
                {
                    // Dapper runs the INSERT once for each element of the sequence. If any pair
                    // already exists, the exception skips Commit, the transaction is rolled back
                    // on dispose, and Ejecutar returns _duplicado. An empty list inserts nothing
                    // and still reports success.
                    c.Execute("INSERT INTO " + _tabla + " (UsuarioId, DepartamentoTraficoId) VALUES (@usuarioId, @d)", departamentos.Select(d => new { usuarioId, d }), tx);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = _asignados };
                }
            }, _duplicado);

        /// <summary>
        /// Only the Estado flag changes; an unknown id yields 'El registro no existe.'.
        /// </summary>
        protected Transaction Editar(long id, bool estado) =>
            Guardar("UPDATE " + _tabla + " SET Estado = @estado WHERE Id = @id", new { id, estado }, "Estado actualizado correctamente.");
    }
}
