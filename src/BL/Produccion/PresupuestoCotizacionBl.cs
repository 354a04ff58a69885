/*
 * Changes a budget from one type to another and logs the change, all in one transaction on the
 * connection Ejecutar supplies. The update is written first and also serves as the guard, so the
 * history row is written only after it succeeds and records the new type and state.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;

namespace BL.Produccion
{
    /// <summary>
    /// Cotizaciones: una cotización se vuelve presupuesto.
    /// </summary>
    public class PresupuestoCotizacionBl : BaseBl
    {
        public PresupuestoCotizacionBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>La cotización pasa a ser un presupuesto inicial sin aprobar.</summary>
        public Transaction ConvertirEnPresupuesto(PresupuestoCotizacionConvertirEnPresupuestoViewModel model) =>
            Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // The TipoPresupuestoId = 1 condition makes the call work only once. A repeat
                    // call, or a budget of another type, updates 0 rows and returns the error
                    // without committing.
                    if (c.Execute("UPDATE Presupuesto SET TipoPresupuestoId = 3, EstadoPresupuestoId = 1 WHERE Id = @PresupuestoId AND TipoPresupuestoId = 1",
                            model, t) == 0)
                        return new Transaction { Message = "El presupuesto no es una cotización." };
                    c.Execute(PresupuestoBl.Historico, new { model.PresupuestoId, UsuarioId = _sesion.Id }, t);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "La cotización se convirtió en presupuesto." };
                }
            });
    }
}
