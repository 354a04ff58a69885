/*
 * Manages the taxes linked to a company in EmpresaImpuesto, together with the notification
 * addresses kept one per row in EmpresaImpuestoCorreo. Crear and Editar each open a database
 * transaction and run OtroActivo so a company cannot hold two active links to the same tax. They
 * then write the main row and pass the same connection and transaction to GuardarCorreos, so a
 * link and its addresses commit together. Reads go through Ejecutar or the Paginar, ConsultarLista
 * and ConsultarUno helpers from BaseBl. Dates travel both ways as day-first DD/MM/YYYY text.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;

namespace BL.Gestion
{
    public class EmpresaImpuestoBl : BaseBl
    {
        /// <summary>
        /// Message shared by Crear and Editar when OtroActivo finds another active link; these
        /// results leave State at its default, unlike the Ok results.
        /// </summary>
        private const string Duplicado = "La empresa ya tiene ese impuesto activo.";

        public EmpresaImpuestoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Valor is stored as text, and the CASE turns it into a number only when it is digits with
        /// at most one '.' or ',' decimal part: '12,5' becomes 12.5, while '1.000,50', '-3' or an
        /// empty value all give 0.
        /// </summary>
        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, "SELECT ei.Id, ei.ImpuestoId, ei.EmpresaId, i.Nombre, to_char(ei.FechaVencimiento, 'DD/MM/YYYY') AS FechaVencimiento, p.Nombre AS Periocidad, " +
                "CASE WHEN ei.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado, " +
                "CASE WHEN ei.Valor ~ '^[0-9]+([.,][0-9]+)?$' THEN CAST(replace(ei.Valor, ',', '.') AS real) ELSE 0 END AS Valor " +
                "FROM EmpresaImpuesto ei JOIN Impuesto i ON i.Id = ei.ImpuestoId JOIN ImpuestoPeriocidadPago p ON p.Id = ei.PeriocidadId WHERE ei.EmpresaId = @empresaId", new { empresaId });

        /// <summary>
        /// Replaces rather than merges the addresses of a link: every stored row is deleted first,
        /// then one row per remaining address is inserted inside the caller's transaction. Each
        /// item gives its Value, or its Text when Value is null; blank entries are dropped and
        /// exact repeats collapse to one, so two items with the same Value insert a single row. A
        /// null list is treated as empty, which leaves the link with no addresses.
        /// </summary>
        private static void GuardarCorreos(IDbConnection c, IDbTransaction tx, long id, List<SelectListItem> correos)
        {
            c.Execute("DELETE FROM EmpresaImpuestoCorreo WHERE EmpresaImpuestoId = @id", new { id }, tx);
            c.Execute("INSERT INTO EmpresaImpuestoCorreo (EmpresaImpuestoId, Correo) VALUES (@id, @correo)",
                (correos ?? new List<SelectListItem>()).Select(x => x.Value ?? x.Text).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().Select(correo => new { id, correo }), tx);
        }

        /// <summary>
        /// True when the company already has an active row for that tax other than the row with the
        /// given id; Editar passes the edited row's own id so that row does not count against
        /// itself.
        /// </summary>
        private static bool OtroActivo(IDbConnection c, IDbTransaction tx, long empresaId, long impuestoId, long id) =>
            c.ExecuteScalar<bool>("SELECT EXISTS (SELECT 1 FROM EmpresaImpuesto WHERE EmpresaId = @empresaId AND ImpuestoId = @impuestoId AND Estado AND Id <> @id)",
                new { empresaId, impuestoId, id }, tx);

        /// <summary>Agrega un impuesto a la empresa; no admite el mismo impuesto activo dos veces.</summary>
        public Transaction Crear<T>(long empresaId, CrearEmpresaImpuestoViewModel model) =>
            Ejecutar(c =>
            {
                using (var tx = c.BeginTransaction())
                {
                    // 0 is passed because the new row has no id yet; returning before Commit lets
                    // the using block dispose the transaction, which rolls it back.
                    if (OtroActivo(c, tx, empresaId, model.ImpuestoId, 0)) return new Transaction { Message = Duplicado };
                    // RETURNING Id yields the new key that GuardarCorreos needs to attach the
                    // addresses; Estado is not supplied, so the table decides its initial value.
                    var id = c.ExecuteScalar<long>("INSERT INTO EmpresaImpuesto (EmpresaId, ImpuestoId, PeriocidadId, Valor, FechaVencimiento, CorreoNotificacion) " +
                        "VALUES (@empresaId, @ImpuestoId, @PeriocidadId, @Valor, to_date(@FechaVencimiento, 'DD/MM/YYYY'), @CorreoNotificacion) RETURNING Id",
                        new { empresaId, model.ImpuestoId, model.PeriocidadId, model.Valor, model.FechaVencimiento, model.CorreoNotificacion }, tx);
                    GuardarCorreos(c, tx, id, model.CorreosElectronicos);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Impuesto agregado a la empresa correctamente.", Result = id };
                }
            });

        public Transaction Consultar<T>(long id) =>
            Ejecutar(c =>
            {
                var modelo = c.QueryFirstOrDefault<T>("SELECT ei.Id, ei.EmpresaId, ei.ImpuestoId, i.Nombre, ei.Estado, ei.PeriocidadId, ei.Valor, ei.CorreoNotificacion, " +
                    "to_char(ei.FechaVencimiento, 'DD/MM/YYYY') AS FechaVencimiento FROM EmpresaImpuesto ei JOIN Impuesto i ON i.Id = ei.ImpuestoId WHERE ei.Id = @id", new { id });
                // Once the row exists, its addresses are loaded with the same query as
                // ListarOpcionesCorreosNotificacionPorEmpresaImpuestoId. T must expose a settable
                // CorreosElectronicos property, because it is assigned through dynamic binding.
                if (modelo == null) return new Transaction { Message = "El registro no existe." };
                ((dynamic)modelo).CorreosElectronicos = c.Query<SelectListItem>("SELECT Correo AS Value, Correo AS Text FROM EmpresaImpuestoCorreo WHERE EmpresaImpuestoId = @id ORDER BY Correo", new { id }).ToList();
                return new Transaction { State = TransactionState.Ok, Result = modelo };
            });

        /// <summary>
        /// Same address query as Consultar, returned as a plain option list for one link.
        /// </summary>
        public Transaction ListarOpcionesCorreosNotificacionPorEmpresaImpuestoId<T>(long id) =>
            ConsultarLista<T>("SELECT Correo AS Value, Correo AS Text FROM EmpresaImpuestoCorreo WHERE EmpresaImpuestoId = @id ORDER BY Correo", new { id });

        /// <summary>Estado guardado del impuesto de la empresa: Value "1" activo, "0" inactivo.</summary>
        public Transaction ConsultarEstadoEmpresaImpuesto<T>(EditarEmpresaImpuestoViewModel model) =>
            ConsultarUno<T>("SELECT CASE WHEN Estado THEN '1' ELSE '0' END AS Value, CAST(Id AS text) AS Text FROM EmpresaImpuesto WHERE Id = @Id", new { model.Id });

        /// <summary>Edita el impuesto de la empresa; al reactivarlo (editado = "validar") no puede haber otro activo del mismo impuesto.</summary>
        public Transaction Editar<T>(EditarEmpresaImpuestoViewModel model, string editado) =>
            Ejecutar(c =>
            {
                using (var tx = c.BeginTransaction())
                {
                    // EmpresaId and ImpuestoId come from the stored row because the UPDATE never
                    // changes them; QueryFirst throws when no row has that Id, and PostgreSQL
                    // returns unquoted column names in lowercase, hence actual.empresaid.
                    var actual = c.QueryFirst("SELECT EmpresaId, ImpuestoId FROM EmpresaImpuesto WHERE Id = @Id", new { model.Id }, tx);
                    // Only the exact, case-sensitive value "validar" runs the duplicate check; any
                    // other value, null included, saves without it.
                    if (editado == "validar" && OtroActivo(c, tx, (long)actual.empresaid, (long)actual.impuestoid, model.Id)) return new Transaction { Message = Duplicado };
                    c.Execute("UPDATE EmpresaImpuesto SET PeriocidadId = @PeriocidadId, Valor = @Valor, FechaVencimiento = to_date(@FechaVencimiento, 'DD/MM/YYYY'), " +
                        "CorreoNotificacion = @CorreoNotificacion, Estado = @Estado WHERE Id = @Id",
                        new { model.Id, model.PeriocidadId, model.Valor, model.FechaVencimiento, model.CorreoNotificacion, model.Estado }, tx);
                    // The addresses are rewritten in the same transaction, so a failure here also
                    // leaves the UPDATE uncommitted.
                    GuardarCorreos(c, tx, model.Id, model.CorreosElectronicos);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Impuesto de la empresa editado correctamente." };
                }
            });

        /// <summary>
        /// Execute returns the number of deleted rows, so 0 means no row had that Id.
        /// </summary>
        public Transaction Eliminar<T>(long id) =>
            Ejecutar(c => c.Execute("DELETE FROM EmpresaImpuesto WHERE Id = @id", new { id }) == 0
                ? new Transaction { Message = "El registro no existe." }
                : new Transaction { State = TransactionState.Ok, Message = "Impuesto quitado de la empresa.", Result = new { id, message = "Impuesto quitado de la empresa." } });

        /// <summary>Impuestos activos de la empresa con su porcentaje y tipo de cálculo (el tipo de impuesto).</summary>
        public Transaction ConsultarImpuestoPorEmpresa<T>(long empresaId) =>
            ConsultarLista<T>("SELECT i.Nombre, i.Porcentaje AS Valor, i.TipoImpuestoId AS TipoCalculo FROM EmpresaImpuesto ei JOIN Impuesto i ON i.Id = ei.ImpuestoId " +
                "WHERE ei.EmpresaId = @empresaId AND ei.Estado AND i.Estado ORDER BY i.TipoImpuestoId, i.Nombre", new { empresaId });

        /// <summary>
        /// Value is the Impuesto Id, not the EmpresaImpuesto link Id, and a tax appears only while
        /// both the link and the tax itself are active.
        /// </summary>
        public Transaction ListarOpcionesPorEmpresa<T>(long empresaId) =>
            ConsultarLista<T>("SELECT CAST(i.Id AS text) AS Value, i.Nombre AS Text, i.Porcentaje FROM EmpresaImpuesto ei JOIN Impuesto i ON i.Id = ei.ImpuestoId " +
                "WHERE ei.EmpresaId = @empresaId AND ei.Estado AND i.Estado ORDER BY i.Nombre", new { empresaId });
    }
}
