/*
 * Maintains yearly business plans per business unit. Each plan has a header with the annual goal
 * and its monthly average, one row per month with six numeric goal and profit values, and a list
 * of resources with percentages. Crear and Editar both go through Guardar, which rewrites the
 * header and replaces every month and resource row in one transaction. Month values arrive as text
 * and are parsed by Mes; they are listed back as two-decimal text through Columnas, so they
 * round-trip through the same form. Other methods read plans by id, by company, or by company,
 * unit and year.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models.PlanNegocio;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace BL.Gestion
{
    /// <summary>
    /// Plan de negocio anual de una unidad de negocio: metas de cada mes y recursos (empleados) con su porcentaje.
    /// </summary>
    public class PlanNegocioBl : BaseBl
    {
        private const string Duplicado = "Ya existe un plan de negocio para la unidad de negocio en ese año.";
        private const string MesesInvalidos = "Las metas y utilidades de cada mes deben ser números.";
        /// <summary>
        /// Each name here must exist as a string property on PlanNegocioMensualViewModel and as a
        /// column of PlanNegocioMensual. The same array drives the reads in Mes, the INSERT column
        /// and parameter lists, and the to_char list in Columnas.
        /// </summary>
        private static readonly string[] Valores = { "MetaPromedio", "MetaPromedioRecurso", "MetaEstimada", "MetaEstimadaRecurso", "Utilidad", "UtilidadRecurso" };
        /// <summary>
        /// PostgreSQL arrays start at 1, so MesId 1 picks Enero and MesId 12 picks Diciembre.
        /// </summary>
        private const string Meses = "(ARRAY['Enero','Febrero','Marzo','Abril','Mayo','Junio','Julio','Agosto','Septiembre','Octubre','Noviembre','Diciembre'])[m.MesId]";

        public PlanNegocioBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Los valores de un mes como números (vacío es 0); null si alguno no lo es.</summary>
        private static DynamicParameters Mes(long planId, PlanNegocioMensualViewModel mes)
        {
            // Listings return the month both as MesId and as IdMes, so a posted row may carry
            // either. MesId wins when it is positive.
            var p = new DynamicParameters(new { planId, MesId = mes.MesId > 0 ? mes.MesId : mes.IdMes });
            foreach (var campo in Valores)
            {
                var texto = (string)typeof(PlanNegocioMensualViewModel).GetProperty(campo).GetValue(mes);
                // Blank text counts as 0. With the invariant culture, "1,500.75" parses to
                // 1500.75, while "1.500,75" or any letters fail and make the whole month invalid.
                if (!decimal.TryParse(string.IsNullOrWhiteSpace(texto) ? "0" : texto, NumberStyles.Number, CultureInfo.InvariantCulture, out var valor))
                    return null;
                p.Add(campo, valor);
            }
            return p;
        }

        /// <summary>Guarda el encabezado (promedio mensual = meta anual / 12), los meses y los recursos del plan.</summary>
        private static Transaction Guardar(CrearPlanNegocioViewModel plan, bool nuevo) =>
            plan.DetallePlan == null ? new Transaction { Message = "Debes diligenciar los campos correctamente." } : Ejecutar(c =>
            {
                var d = plan.DetallePlan;
                using (var t = c.BeginTransaction())
                {
                    // Round(d.MetaAnual / 12, 2) turns an annual goal of 1000 into a monthly
                    // average of 83.33. The UPDATE branch never changes EmpresaId.
                    var encabezado = new { d.Id, d.EmpresaId, d.UnidadNegocioId, d.Nombre, d.Anio, d.MetaAnual, PromedioMensual = System.Math.Round(d.MetaAnual / 12, 2) };
                    var id = nuevo
                        ? c.ExecuteScalar<long>(@"INSERT INTO PlanNegocio (EmpresaId, UnidadNegocioId, Nombre, Anio, MetaAnual, PromedioMensual)
                            VALUES (@EmpresaId, @UnidadNegocioId, @Nombre, @Anio, @MetaAnual, @PromedioMensual) RETURNING Id", encabezado, t)
                        : c.ExecuteScalar<long>(@"UPDATE PlanNegocio SET UnidadNegocioId = @UnidadNegocioId, Nombre = @Nombre, Anio = @Anio, MetaAnual = @MetaAnual,
                            PromedioMensual = @PromedioMensual WHERE Id = @Id RETURNING Id", encabezado, t);
                    // ExecuteScalar<long> yields 0 when the UPDATE matched no row. Returning here
                    // skips Commit, so the transaction is rolled back when it is disposed.
                    if (id == 0)
                        return new Transaction { Message = "El registro no existe." };
                    // Months and resources are replaced wholesale: both child tables are cleared
                    // for the plan before the posted rows are inserted.
                    c.Execute("DELETE FROM PlanNegocioMensual WHERE PlanNegocioId = @id; DELETE FROM PlanNegocioRecurso WHERE PlanNegocioId = @id", new { id }, t);
                    foreach (var mes in plan.PlanMensual ?? new List<PlanNegocioMensualViewModel>())
                    {
                        var p = Mes(id, mes);
                        // A single unparseable month aborts the save. The earlier deletes and
                        // inserts are discarded along with the uncommitted transaction.
                        if (p == null)
                            return new Transaction { Message = MesesInvalidos };
                        // The two joins expand to "MetaPromedio, MetaPromedioRecurso, ..." and
                        // "@MetaPromedio, @MetaPromedioRecurso, ...", which keeps the columns and
                        // parameters in the same order.
                        c.Execute("INSERT INTO PlanNegocioMensual (PlanNegocioId, MesId, " + string.Join(", ", Valores) + ") VALUES (@planId, @MesId, @" + string.Join(", @", Valores) + ")", p, t);
                    }
                    // Resource rows whose Value, stored as Documento, is blank are skipped rather
                    // than stored.
                    foreach (var r in (plan.PlanRecurso ?? new List<RecursosViewModel>()).Where(r => !string.IsNullOrWhiteSpace(r.Value)))
                        c.Execute("INSERT INTO PlanNegocioRecurso (PlanNegocioId, Documento, Nombre, Porcentaje) VALUES (@id, @Value, @Text, @Porcentaje)",
                            new { id, r.Value, r.Text, r.Porcentaje }, t);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = nuevo ? "Plan de negocio creado correctamente." : "Plan de negocio editado correctamente.", Result = id };
                }
            }, Duplicado);

        public Transaction Crear(CrearPlanNegocioViewModel plan) => Guardar(plan, true);

        public Transaction Editar(CrearPlanNegocioViewModel plan) => Guardar(plan, false);

        /// <summary>El plan con lo acumulado de las metas estimadas de sus meses y el porcentaje total de sus recursos.</summary>
        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>(@"SELECT p.Id, p.EmpresaId, p.UnidadNegocioId, p.Nombre, p.Anio, p.MetaAnual, p.PromedioMensual,
                COALESCE((SELECT SUM(MetaEstimada) FROM PlanNegocioMensual WHERE PlanNegocioId = p.Id), 0) AS AcumuladoMeses,
                COALESCE((SELECT SUM(Porcentaje) FROM PlanNegocioRecurso WHERE PlanNegocioId = p.Id), 0) AS Porcentaje
                FROM PlanNegocio p WHERE p.Id = @id", new { id });

        public Transaction ListarRecursos<T>(long id) =>
            ConsultarLista<T>("SELECT Documento AS Value, Nombre AS Text, Porcentaje FROM PlanNegocioRecurso WHERE PlanNegocioId = @id ORDER BY Id", new { id });

        /// <summary>
        /// Each value is rendered by to_char with the FM pattern, so 1500.5 comes back as "1500.50"
        /// and 0 as "0.00", which is the text Mes parses again. Listar removes "m.Id, " from this
        /// list so that p.Id is the only Id in its rows.
        /// </summary>
        private static readonly string Columnas = "m.Id, m.MesId, m.MesId AS IdMes, " + Meses + " AS NombreMes, " +
            string.Join(", ", Valores.Select(v => "to_char(m." + v + ", 'FM9999999999999990.00') AS " + v));

        public Transaction ListarDetalleMensual<T>(long id) =>
            ConsultarLista<T>("SELECT " + Columnas + " FROM PlanNegocioMensual m WHERE m.PlanNegocioId = @id ORDER BY m.MesId", new { id });

        /// <summary>Los meses de los planes de la empresa; el Id de cada fila es el del plan.</summary>
        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, "SELECT p.Id, p.Nombre || ' (' || u.Nombre || ' ' || p.Anio || ')' AS NombreCompleto, " + Columnas.Replace("m.Id, ", "") +
                @" FROM PlanNegocio p JOIN UnidadNegocio u ON u.Id = p.UnidadNegocioId JOIN PlanNegocioMensual m ON m.PlanNegocioId = p.Id
                WHERE p.EmpresaId = @empresaId ORDER BY p.Anio, p.Id, m.MesId", new { empresaId });

        public Transaction ListarOpcionesAnios<T>(long empresaId, long unidadId) =>
            ConsultarLista<T>("SELECT DISTINCT Anio AS Value, Anio AS Text FROM PlanNegocio WHERE EmpresaId = @empresaId AND UnidadNegocioId = @unidadId ORDER BY 1",
                new { empresaId, unidadId });

        public Transaction ConsultarDetalle<T>(long empresaId, long unidadId, string anio) =>
            ConsultarUno<T>(@"SELECT Id, EmpresaId, UnidadNegocioId, Nombre, Anio, PromedioMensual, MetaAnual FROM PlanNegocio
                WHERE EmpresaId = @empresaId AND UnidadNegocioId = @unidadId AND Anio = @anio", new { empresaId, unidadId, anio });
    }
}
