/*
 * Reads the EmpresaCliente links between companies and clients from both sides, as option lists, a
 * paged listing and a detail lookup. All of it goes through the BaseBl query helpers or ClienteBl.
 */
using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>
    /// Clientes de cada empresa (EmpresaCliente) y empresas de cada cliente.
    /// </summary>
    public class EmpresaClientesBl : BaseBl
    {
        public EmpresaClientesBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Only active links count, so a client's inactive association with a company is left out.
        /// Value is the company Id as text.
        /// </summary>
        public Transaction ListarOpcionesPorCliente<T>(long clienteId) =>
            ConsultarLista<T>(@"SELECT CAST(e.Id AS text) AS Value, e.NombreComercial AS Text FROM EmpresaCliente ec JOIN Empresa e ON e.Id = ec.EmpresaId
                WHERE ec.Estado AND ec.ClienteId = @clienteId ORDER BY e.NombreComercial", new { clienteId });

        /// <summary>
        /// Delegates to a new ClienteBl created without this instance's session.
        /// </summary>
        public Transaction ListarOpcionesPorEmpresa<T>(long empresaId) =>
            new ClienteBl().ListarOpcionesClientesPorEmpresa<T>(empresaId);

        /// <summary>
        /// Clientes asociados a la empresa; el Id de cada fila es el de la asociación.
        /// </summary>
        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, @"SELECT ec.Id, c.NombreComercial, c.Nit, c.Telefonos, ci.Nombre AS Ciudad, d.Nombre AS Departamento, p.Nombre AS Pais,
                c.Direccion, c.CorreoContacto, ec.Estado
                FROM EmpresaCliente ec JOIN Cliente c ON c.Id = ec.ClienteId JOIN Pais p ON p.Id = c.PaisId JOIN Departamento d ON d.Id = c.DepartamentoId
                JOIN Ciudad ci ON ci.Id = c.CiudadId WHERE ec.EmpresaId = @empresaId", new { empresaId });

        /// <summary>
        /// id is the association Id returned by Listar, not the client Id. The inner joins with
        /// country, department and city mean a client missing any of them is not found.
        /// </summary>
        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>(@"SELECT ec.Id, ec.EmpresaId, c.NombreComercial, c.NombreLegal, c.Nit, to_char(c.FechaAniversario, 'DD/MM/YYYY') AS FechaAniversario,
                p.Nombre AS Pais, ci.Nombre AS Ciudad, d.Nombre AS Departamento, c.Telefonos AS Telefono, c.Direccion, c.CorreoContacto, c.CorreoGerente
                FROM EmpresaCliente ec JOIN Cliente c ON c.Id = ec.ClienteId JOIN Pais p ON p.Id = c.PaisId JOIN Departamento d ON d.Id = c.DepartamentoId
                JOIN Ciudad ci ON ci.Id = c.CiudadId WHERE ec.Id = @id", new { id });
    }
}
