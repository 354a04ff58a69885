using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Linq;

namespace BL.Gestion
{
    /// <summary>
    /// Empresas que trabajan con cada banco.
    /// </summary>
    public class BancoEmpresasBl : BaseBl
    {
        private const string Consulta = @"SELECT be.Id, be.BancoId, be.EmpresaId, b.NombreComercial AS Banco, b.Nit AS NitBanco, e.NombreComercial AS Empresa,
            e.Nit AS NitEmpresa, CASE WHEN be.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
            FROM BancoEmpresa be JOIN Banco b ON b.Id = be.BancoId JOIN Empresa e ON e.Id = be.EmpresaId WHERE be.BancoId = @id";

        public BancoEmpresasBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Todas las empresas asignadas al banco, activas o no.
        /// </summary>
        public Transaction Listar<T>(RequestDT request, long id) => Paginar<T>(request, Consulta, new { id });

        /// <summary>
        /// Las empresas que trabajan hoy con el banco (asignación activa), para ir a sus productos o contactos.
        /// </summary>
        public Transaction ListarEmpresa<T>(RequestDT request, long id) => Paginar<T>(request, Consulta + " AND be.Estado AND e.Estado", new { id });

        /// <summary>
        /// Empresas activas aún no asignadas al banco.
        /// </summary>
        public Transaction ListarEmpresasNoAsignadas<T>(long id, RequestDT request) =>
            Paginar<T>(request, @"SELECT e.Id, e.NombreComercial AS Empresa, e.Nit FROM Empresa e
                WHERE e.Estado AND NOT EXISTS (SELECT 1 FROM BancoEmpresa be WHERE be.BancoId = @id AND be.EmpresaId = e.Id)", new { id });

        public Transaction Crear(CrearBancoEmpresasViewModel model) =>
            Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    foreach (var empresaId in model.Empresas.Distinct())
                        c.Execute("INSERT INTO BancoEmpresa (BancoId, EmpresaId) VALUES (@BancoId, @empresaId)", new { model.BancoId, empresaId }, t);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Empresas asignadas correctamente." };
                }
            }, "Alguna de las empresas ya está asignada al banco.");

        /// <summary>
        /// Activa o inactiva la asignación.
        /// </summary>
        public Transaction Editar(EditarBancoEmpresasViewModel model) =>
            Guardar("UPDATE BancoEmpresa SET Estado = @Estado WHERE Id = @Id", model, "Asignación editada correctamente.");
    }
}
