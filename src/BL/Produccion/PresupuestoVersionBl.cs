/*
 * Creates a new version of a budget from the version EnVersion supplies, copying its header row,
 * then its items, then writing a history entry, all on the same transaction. The two public
 * methods differ only in the SQL text spliced in for the two version-number columns.
 */
using Dapper;
using PPE.Utils;

namespace BL.Produccion
{
    /// <summary>
    /// Versiones de un presupuesto: una nueva versión copia el encabezado y los ítems de la vigente.
    /// </summary>
    public class PresupuestoVersionBl : BaseBl
    {
        public PresupuestoVersionBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Nueva versión interna (la externa sigue igual).</summary>
        public Transaction CrearInterna(long presupuestoId) =>
            Crear(presupuestoId, "v.VersionInterna + 1, v.VersionExterna", "Versión interna creada correctamente.");

        /// <summary>Nueva versión externa, que empieza de nuevo en la versión interna 1.</summary>
        public Transaction CrearExterna(long presupuestoId) =>
            Crear(presupuestoId, "1, v.VersionExterna + 1", "Versión externa creada correctamente.");

        /// <summary>
        /// Starting from internal 3 and external 2, CrearInterna gives 4 and 2, and CrearExterna
        /// gives 1 and 3.
        /// </summary>
        private Transaction Crear(long presupuestoId, string versiones, string mensaje) =>
            PresupuestoItemBl.EnVersion(presupuestoId, (c, t, versionId) =>
            {
                // Copies the source version's header fields unchanged and stamps the session user.
                // RETURNING gives the new version's Id.
                var nueva = c.ExecuteScalar<long>(@"INSERT INTO PresupuestoVersion (PresupuestoId, VersionInterna, VersionExterna, Referencia, VigenciaInicial, VigenciaFinal,
                        NotaLegal, NotaAdicional, NumeroAprobacion, LugarEjecucion, DirigidoA, IdentificadorCliente, CentroCostoCliente, Observaciones, UsuarioId)
                    SELECT PresupuestoId, " + versiones + @", Referencia, VigenciaInicial, VigenciaFinal, NotaLegal, NotaAdicional, NumeroAprobacion, LugarEjecucion,
                        DirigidoA, IdentificadorCliente, CentroCostoCliente, Observaciones, @UsuarioId
                    FROM PresupuestoVersion v WHERE Id = @versionId RETURNING Id", new { versionId, UsuarioId = _sesion.Id }, t);
                // The filter selects the items of the source version, passed as the last argument,
                // and copies them under the new version.
                PresupuestoItemBl.CopiarItems(c, t, nueva, "WHERE i.PresupuestoVersionId = @versionOrigen", null, 0, versionId);
                c.Execute(PresupuestoBl.Historico, new { PresupuestoId = presupuestoId, UsuarioId = _sesion.Id }, t);
                return new Transaction { State = TransactionState.Ok, Message = mensaje, Result = nueva };
            });
    }
}
