/*
 * Creates and lists a company's contracts with its clients and serves each contract's stored
 * document. Document and date handling comes from static helpers of ClienteContratoBl. Creation
 * saves the document and the contract row inside one database transaction.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Contratos de la empresa con sus clientes (tipo FEE, MANDATO o SERVICIOS) y su PDF.
    /// </summary>
    public class EmpresaClienteContratosBl : BaseBl
    {
        public EmpresaClienteContratosBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// id is the company Id. The inner join hides contracts whose client row is missing, and
        /// the three dates come back as DD/MM/YYYY text.
        /// </summary>
        public Transaction Listar<T>(long id, RequestDT request) =>
            Paginar<T>(request, @"SELECT ecc.Id, ecc.DocumentoId, c.Nit, ecc.EmpresaId, c.NombreComercial AS Cliente, ecc.NombreContrato,
                to_char(ecc.FechaContrato, 'DD/MM/YYYY') AS FechaContrato, to_char(ecc.FechaFirma, 'DD/MM/YYYY') AS FechaFirma,
                to_char(ecc.FechaTerminacion, 'DD/MM/YYYY') AS FechaTerminacion
                FROM EmpresaClienteContrato ecc JOIN Cliente c ON c.Id = ecc.ClienteId WHERE ecc.EmpresaId = @id", new { id });

        public Transaction ConsultarClientePorEmpresa<T>(long empresaId) => new ClienteBl().ListarOpcionesClientesPorEmpresa<T>(empresaId);

        /// <summary>
        /// Without a document, the call returns the SinArchivo message before any database work.
        /// </summary>
        public Transaction Crear(CrearEmpresaClienteContratosViewModel model) =>
            model.DocumentoModel == null ? new Transaction { Message = ClienteContratoBl.SinArchivo } : Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    // The document is saved first through the same connection and transaction. If
                    // the contract insert then fails, that database work is rolled back with it.
                    var documentoId = ClienteContratoBl.GuardarArchivo(c, t, model.DocumentoModel);
                    c.Execute(@"INSERT INTO EmpresaClienteContrato (EmpresaId, ClienteId, NombreContrato, FechaContrato, FechaFirma, FechaTerminacion, Valor, TipoContrato, DocumentoId)
                        VALUES (@EmpresaId, @ClienteId, @NombreContrato, @FechaContrato, @FechaFirma, @FechaTerminacion, @Valor, @TipoContratoId, @documentoId)",
                        new { model.EmpresaId, model.ClienteId, model.NombreContrato, FechaContrato = ClienteContratoBl.Fecha(model.FechaContrato),
                            FechaFirma = ClienteContratoBl.Fecha(model.FechaFirma), FechaTerminacion = ClienteContratoBl.Fecha(model.FechaTerminacion),
                            model.Valor, model.TipoContratoId, documentoId }, t);
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Contrato creado correctamente." };
                }
            });

        /// <summary>
        /// Delegates to ClienteContratoBl, naming this table so the lookup reads
        /// EmpresaClienteContrato.
        /// </summary>
        public Transaction ConsultarDocumento<T>(long id) => ClienteContratoBl.Documento<T>("EmpresaClienteContrato", id);
    }
}
