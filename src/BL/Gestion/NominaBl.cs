/*
 * Stores and serves a company's monthly payroll loads: a header row per company, month and year
 * holding the uploaded file's path and name, plus one detail row per employee document. Crear
 * writes both inside one transaction, while the listing, file lookup and delete work on the header
 * table only.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Linq;

namespace BL.Gestion
{
    public class NominaBl : BaseBl
    {
        public NominaBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, "SELECT Id, Ano, Mes FROM Nomina WHERE EmpresaId = @empresaId ORDER BY Ano DESC, Mes DESC", new { empresaId });

        /// <summary>
        /// Guarda la nómina del mes con los datos de cada empleado leídos del archivo.
        /// </summary>
        public Transaction Crear(CrearNominaViewModel model) =>
            Ejecutar(c =>
            {
                // The header and detail inserts share this transaction. If the detail insert
                // throws, Commit is never reached, and disposing the transaction discards the
                // header as well.
                using (var tx = c.BeginTransaction())
                {
                    var id = c.ExecuteScalar<long>(@"INSERT INTO Nomina (EmpresaId, Mes, Ano, RutaArchivo, NombreArchivo)
                        VALUES (@EmpresaId, @Mes, @Ano, @RutaArchivo, @NombreArchivo) RETURNING Id",
                        new { model.EmpresaId, model.Mes, model.Ano, model.RutaArchivo, model.NombreArchivo }, tx);
                    // Dapper runs this statement once for each element of the sequence, and each
                    // element carries the new header id. Datos must not be null, because its Count
                    // is also read for the message.
                    c.Execute(@"INSERT INTO NominaDato (NominaId, Documento, SalarioBase, BeneficioNoPrestacional, BonoAlimentacion, Otros, Liquidacion, Indemnizacion, DiasVacaciones)
                        VALUES (@id, @Documento, @SalarioBase, @BeneficioNoPrestacional, @BonoAlimentacion, @Otros, @Liquidacion, @Indemnizacion, @DiasVacaciones)",
                        model.Datos.Select(d => new { id, d.Documento, d.SalarioBase, d.BeneficioNoPrestacional, d.BonoAlimentacion, d.Otros, d.Liquidacion, d.Indemnizacion, d.DiasVacaciones }), tx);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Nómina cargada correctamente (" + model.Datos.Count + " registros).", Result = id };
                }
            }, "Ya existe una nómina de la empresa para ese mes y año.");

        public Transaction ConsultarArchivo<T>(long id) =>
            ConsultarUno<T>("SELECT RutaArchivo, NombreArchivo FROM Nomina WHERE Id = @id", new { id });

        public Transaction Eliminar(long id) =>
            Guardar("DELETE FROM Nomina WHERE Id = @id", new { id }, "Nómina eliminada correctamente.");
    }
}
