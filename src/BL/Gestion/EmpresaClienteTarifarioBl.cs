/*
 * Lists and creates a company's client tariffs in EmpresaClienteTarifario, passing the SQL to the
 * BaseBl helpers Paginar and Guardar.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Tarifas de los clientes de una empresa.
    /// </summary>
    public class EmpresaClienteTarifarioBl : BaseBl
    {
        public EmpresaClienteTarifarioBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The inner join with Cliente adds the trade name and leaves out tariffs whose client row
        /// is missing.
        /// </summary>
        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, @"SELECT t.Id, t.EmpresaId, t.ClienteId, t.Nombre, t.Tarifa, c.NombreComercial
                FROM EmpresaClienteTarifario t JOIN Cliente c ON c.Id = t.ClienteId WHERE t.EmpresaId = @empresaId", new { empresaId });

        /// <summary>
        /// The company comes from empresaId, not from the model. Only ClienteId, Nombre and Tarifa
        /// are read from the model.
        /// </summary>
        public Transaction Crear<T>(long empresaId, CrearEmpresaClienteTarifarioViewModel model) =>
            Guardar("INSERT INTO EmpresaClienteTarifario (EmpresaId, ClienteId, Nombre, Tarifa) VALUES (@empresaId, @ClienteId, @Nombre, @Tarifa)",
                new { empresaId, model.ClienteId, model.Nombre, model.Tarifa }, "Tarifa creada correctamente.",
                "Ya existe una tarifa con ese nombre para el cliente en la empresa.");
    }
}
