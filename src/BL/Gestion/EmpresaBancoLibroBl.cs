using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Libro de las cuentas (de ahorros y corrientes) de las empresas en un banco.
    /// </summary>
    public class EmpresaBancoLibroBl : BaseBl
    {
        public EmpresaBancoLibroBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Movimientos del banco, de un tipo de producto si se indica.
        /// </summary>
        public Transaction ListarCuentasAhorros<T>(long? tipoId, long bancoId, RequestDT request) =>
            Paginar<T>(request, @"SELECT l.Id, l.AFavorDe, CAST(l.Valor AS double precision) AS Valor, t.Nombre AS Tipo, l.RetiradoPor,
                to_char(l.FechaRetiro, 'DD/MM/YYYY') AS FechaRetiro, l.TipoId FROM EmpresaBancoLibro l JOIN TipoProductoBanco t ON t.Id = l.TipoId
                WHERE l.BancoId = @bancoId AND (CAST(@tipoId AS bigint) IS NULL OR l.TipoId = @tipoId)", new { tipoId, bancoId });

        /// <summary>Movimiento de cuenta de ahorros (a favor de, marca y valor) del tipo de producto tipoId.</summary>
        public Transaction CrearCuentaAhorro(long tipoId, CrearCuentaAhorroEmpresaBancoLibroViewModel model) => Crear("AFavorDe, Marca", tipoId, model);

        /// <summary>Movimiento de cuenta corriente (transferencia, motivo y valor) del tipo de producto tipoId.</summary>
        public Transaction CrearCuentaCorriente(long tipoId, CrearCuentaCorrienteEmpresaBancoLibroViewModel model) => Crear("Transferencia, Motivo", tipoId, model);

        /// <summary>Guarda el movimiento si la empresa trabaja con el banco.</summary>
        private static Transaction Crear(string columnas, long tipoId, object model)
        {
            var p = new DynamicParameters(model);
            p.Add("TipoId", tipoId);
            return Ejecutar(c => c.Execute("INSERT INTO EmpresaBancoLibro (EmpresaId, BancoId, TipoId, Valor, " + columnas + ") SELECT be.EmpresaId, be.BancoId, @TipoId, @Valor, @" +
                    columnas.Replace(", ", ", @") + " FROM BancoEmpresa be WHERE be.EmpresaId = @EmpresaId AND be.BancoId = @BancoId AND be.Estado", p) == 0
                ? new Transaction { Message = "La empresa no trabaja con el banco." }
                : new Transaction { State = TransactionState.Ok, Message = "Movimiento creado correctamente." });
        }

        public Transaction Eliminar(long id) =>
            Guardar("DELETE FROM EmpresaBancoLibro WHERE Id = @id", new { id }, "Movimiento eliminado correctamente.");
    }
}
