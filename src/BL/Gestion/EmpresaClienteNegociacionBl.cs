/*
 * Stores the negotiated terms between a company and each of its clients in
 * EmpresaClienteNegociacion. It reads them back raw for editing and with names resolved for
 * listing. The Impuestos column holds an array of Impuesto Ids, which Listar turns into names
 * sorted alphabetically through an ARRAY subquery. For display, the listing casts numbers to text
 * and the AutoRetenedor and Estado booleans to 0/1. Its inner joins leave out negotiations whose
 * client, regime or commission type row is missing.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Lo negociado con cada cliente de una empresa: régimen, tipo y valor de la comisión, facturación, plazo e impuestos.
    /// </summary>
    public class EmpresaClienteNegociacionBl : BaseBl
    {
        public EmpresaClienteNegociacionBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Only active negotiations count. DISTINCT collapses several negotiations of the same
        /// client and company that share a commission type into one option.
        /// </summary>
        public Transaction ListarOpcionesTipoComisionPorClienteYEmpresa<T>(long clienteId, long empresaId) =>
            ConsultarLista<T>(@"SELECT DISTINCT CAST(t.Id AS text) AS Value, t.Nombre AS Text FROM EmpresaClienteNegociacion n
                JOIN TipoComision t ON t.Id = n.TipoComisionId WHERE n.ClienteId = @clienteId AND n.EmpresaId = @empresaId AND n.Estado ORDER BY 2",
                new { clienteId, empresaId });

        public Transaction ListarOpcionesTipoComision<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM TipoComision ORDER BY Nombre");

        /// <summary>Negociaciones de la empresa, con los nombres del cliente, régimen, comisión e impuestos.</summary>
        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, @"SELECT n.Id, c.NombreComercial AS Cliente, r.Nombre AS TipoRegimen, t.Nombre AS TipoComision, CAST(n.ValorComision AS text) AS ValorComision,
                CAST(n.AutoRetenedor AS int) AS Autoretenedor, CAST(n.DiaCierreFacturacion AS text) AS DiaCierreFacturacion, CAST(n.DiasPlazo AS text) AS PlazoPago,
                CAST(n.Estado AS int) AS Estado, ARRAY(SELECT i.Nombre FROM Impuesto i WHERE i.Id = ANY (n.Impuestos) ORDER BY i.Nombre) AS Impuestos
                FROM EmpresaClienteNegociacion n JOIN Cliente c ON c.Id = n.ClienteId JOIN TipoRegimen r ON r.Id = n.TipoRegimenId
                JOIN TipoComision t ON t.Id = n.TipoComisionId WHERE n.EmpresaId = @empresaId", new { empresaId });

        /// <summary>
        /// Returns the stored Ids and the raw Impuestos array, ready to fill the edit form.
        /// </summary>
        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>(@"SELECT Id, EmpresaId, ClienteId, TipoRegimenId, TipoComisionId, ValorComision, AutoRetenedor, DiaCierreFacturacion, DiasPlazo,
                Impuestos, Estado FROM EmpresaClienteNegociacion WHERE Id = @id", new { id });

        public Transaction Crear(CrearEmpresaClienteNegociacionViewModel model) =>
            Guardar(@"INSERT INTO EmpresaClienteNegociacion (EmpresaId, ClienteId, TipoRegimenId, TipoComisionId, ValorComision, AutoRetenedor, DiaCierreFacturacion,
                DiasPlazo, Impuestos, Estado) VALUES (@EmpresaId, @ClienteId, @TipoRegimenId, @TipoComisionId, @ValorComision, @AutoRetenedor, @DiaCierreFacturacion,
                @DiasPlazo, @Impuestos, @Estado)", model, "Negociación creada correctamente.");

        /// <summary>
        /// The row is found by the model's Id. EmpresaId is not in the SET list, so an edit cannot
        /// move a negotiation to another company.
        /// </summary>
        public Transaction Editar(EditarEmpresaClienteNegociacionViewModel model) =>
            Guardar(@"UPDATE EmpresaClienteNegociacion SET ClienteId = @ClienteId, TipoRegimenId = @TipoRegimenId, TipoComisionId = @TipoComisionId,
                ValorComision = @ValorComision, AutoRetenedor = @AutoRetenedor, DiaCierreFacturacion = @DiaCierreFacturacion, DiasPlazo = @DiasPlazo,
                Impuestos = @Impuestos, Estado = @Estado WHERE Id = @Id", model, "Negociación editada correctamente.");

        /// <summary>
        /// Unlike the contact and bank-product toggles, this message does not say which state was
        /// set.
        /// </summary>
        public Transaction CambiarEstado(long id, bool estado) =>
            Guardar("UPDATE EmpresaClienteNegociacion SET Estado = @estado WHERE Id = @id", new { id, estado }, "Estado cambiado correctamente.");
    }
}
