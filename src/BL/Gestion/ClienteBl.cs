/*
 * Reads and writes clients and their links to companies by handing SQL and parameter objects to
 * the inherited helpers Paginar, ConsultarUno, ConsultarLista, Guardar and Ejecutar. Crear uses
 * Ejecutar with its own transaction because the client row and its company links must be written
 * together; the other methods each run a single statement. Datos shapes the client columns for
 * both the insert and the update. Dates travel as dd/MM/yyyy text in both directions: Datos parses
 * them on the way in, and to_char formats them the same way in Consultar, so a value read for
 * editing can be saved back unchanged.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Globalization;
using System.Linq;

namespace BL.Gestion
{
    public class ClienteBl : BaseBl
    {
        /// <summary>
        /// Text passed as the last argument to Ejecutar in Crear and to Guardar in Editar, the two
        /// statements that write Nit.
        /// </summary>
        private const string Duplicado = "Ya existe un cliente con ese Nit.";
        private const string AsociacionDuplicada = "El cliente ya está asociado a esa empresa.";

        public ClienteBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The property names of this anonymous object match the @ placeholders of both the INSERT
        /// in Crear and the UPDATE in Editar; Crear passes Id 0, which its INSERT never reads. An
        /// empty or null FechaAniversario becomes a database NULL. Any other value must match
        /// dd/MM/yyyy exactly: "05/11/2020" gives 5 November 2020, while "5/11/2020" throws
        /// FormatException before any SQL runs.
        /// </summary>
        private static object Datos(long id, string nombreLegal, string nombreComercial, string nit, long paisId, long departamentoId, long ciudadId,
            string telefonos, string direccion, string fechaAniversario, string correoContacto, string correoGerente) =>
            new
            {
                Id = id, NombreLegal = nombreLegal, NombreComercial = nombreComercial, Nit = nit, PaisId = paisId, DepartamentoId = departamentoId,
                CiudadId = ciudadId, Telefonos = telefonos, Direccion = direccion, CorreoContacto = correoContacto, CorreoGerente = correoGerente,
                FechaAniversario = string.IsNullOrEmpty(fechaAniversario) ? (System.DateTime?)null
                    : System.DateTime.ParseExact(fechaAniversario, "dd/MM/yyyy", CultureInfo.InvariantCulture)
            };

        /// <summary>
        /// The inner joins to Pais, Departamento and Ciudad return location names instead of Ids,
        /// and they drop any client whose location Ids have no matching row. Inactive clients are
        /// listed too, with their Estado.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, @"SELECT c.Id, c.NombreComercial, c.Nit, c.Telefonos, ci.Nombre AS Ciudad, d.Nombre AS Departamento, p.Nombre AS Pais,
                c.Direccion, c.CorreoContacto, c.Estado
                FROM Cliente c JOIN Pais p ON p.Id = c.PaisId JOIN Departamento d ON d.Id = c.DepartamentoId JOIN Ciudad ci ON ci.Id = c.CiudadId");

        /// <summary>
        /// Crea el cliente y, si vienen, sus asociaciones con empresas.
        /// </summary>
        public Transaction Crear(CrearClienteViewModel model) =>
            Ejecutar(c =>
            {
                // A single transaction covers the client insert and every association insert; if
                // any of them throws, Commit is never reached and the new client is not kept
                // either.
                using (var tx = c.BeginTransaction())
                {
                    // RETURNING Id (PostgreSQL) returns the generated key in the same round trip;
                    // that key is needed as ClienteId for the association rows and is returned as
                    // Result.
                    var id = c.ExecuteScalar<long>(@"INSERT INTO Cliente (NombreLegal, NombreComercial, Nit, PaisId, DepartamentoId, CiudadId, Telefonos,
                        Direccion, FechaAniversario, CorreoContacto, CorreoGerente) VALUES (@NombreLegal, @NombreComercial, @Nit, @PaisId, @DepartamentoId,
                        @CiudadId, @Telefonos, @Direccion, @FechaAniversario, @CorreoContacto, @CorreoGerente) RETURNING Id",
                        Datos(0, model.NombreLegal, model.NombreComercial, model.Nit, model.PaisId, model.DepartamentoId, model.CiudadId,
                            model.Telefonos, model.Direccion, model.FechaAniversario, model.CorreoContacto, model.CorreoGerente), tx);
                    // A null Empresas list counts as empty, and entries with EmpresaId 0 or less
                    // are skipped. For example, [{EmpresaId 0}, {EmpresaId 4}] inserts only the
                    // link to company 4.
                    foreach (var empresa in (model.Empresas ?? new System.Collections.Generic.List<Empresa>()).Where(e => e.EmpresaId > 0))
                        c.Execute("INSERT INTO EmpresaCliente (EmpresaId, ClienteId, Identificador) VALUES (@EmpresaId, @id, @Identificador)",
                            new { empresa.EmpresaId, id, empresa.Identificador }, tx);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Cliente creado correctamente.", Result = id };
                }
            }, Duplicado);

        /// <summary>
        /// A single insert with no transaction of its own; AsociacionDuplicada is passed as the
        /// text for the case where the client is already linked to that company.
        /// </summary>
        public Transaction AsociarClienteEmpresa(AsociarEmpresaClienteViewModel model) =>
            Guardar("INSERT INTO EmpresaCliente (EmpresaId, ClienteId, Identificador) VALUES (@EmpresaId, @ClienteId, @Identificador)",
                new { model.EmpresaId, model.ClienteId, model.Identificador }, "Cliente asociado a la empresa correctamente.", AsociacionDuplicada);

        /// <summary>
        /// Consulta el cliente: con los nombres de su ubicación para verlo, o con sus Id para editarlo.
        /// </summary>
        public Transaction Consultar<T>(long id, bool editar = false) =>
            ConsultarUno<T>(@"SELECT c.Id, c.NombreLegal, c.NombreComercial, c.Nit, c.PaisId, c.DepartamentoId, c.CiudadId, p.Nombre AS Pais,
                d.Nombre AS Departamento, ci.Nombre AS Ciudad, c.Telefonos, c.Direccion, to_char(c.FechaAniversario, 'DD/MM/YYYY') AS FechaAniversario,
                c.CorreoContacto, c.CorreoGerente, c.Estado
                FROM Cliente c JOIN Pais p ON p.Id = c.PaisId JOIN Departamento d ON d.Id = c.DepartamentoId JOIN Ciudad ci ON ci.Id = c.CiudadId
                WHERE c.Id = @id", new { id });

        /// <summary>
        /// Lists every association of client id, active or not, with the company's trade name
        /// aliased as Nombre.
        /// </summary>
        public Transaction ListarAsociacionClienteEmpresas<T>(long id, RequestDT request) =>
            Paginar<T>(request, @"SELECT ec.Id, ec.EmpresaId, e.NombreComercial AS Nombre, ec.Identificador, ec.Estado
                FROM EmpresaCliente ec JOIN Empresa e ON e.Id = ec.EmpresaId WHERE ec.ClienteId = @id", new { id });

        /// <summary>
        /// Every column is overwritten from the model, so a blank FechaAniversario clears the
        /// stored date. Changing Nit can collide with another client, which is why Duplicado is
        /// passed.
        /// </summary>
        public Transaction Editar(EditarClienteViewModel model) =>
            Guardar(@"UPDATE Cliente SET NombreLegal = @NombreLegal, NombreComercial = @NombreComercial, Nit = @Nit, PaisId = @PaisId,
                DepartamentoId = @DepartamentoId, CiudadId = @CiudadId, Telefonos = @Telefonos, Direccion = @Direccion,
                FechaAniversario = @FechaAniversario, CorreoContacto = @CorreoContacto, CorreoGerente = @CorreoGerente WHERE Id = @Id",
                Datos(model.Id, model.NombreLegal, model.NombreComercial, model.Nit, model.PaisId, model.DepartamentoId, model.CiudadId,
                    model.Telefonos, model.Direccion, model.FechaAniversario, model.CorreoContacto, model.CorreoGerente),
                "Cliente editado correctamente.", Duplicado);

        /// <summary>
        /// The message is chosen from the requested Estado, not from the row's previous state, and
        /// the affected row count is not looked at here.
        /// </summary>
        public Transaction CambiarEstadoAsociacionClienteEmpresa(CambiarEstadoAsociacionClienteEmpresaViewModel model) =>
            Guardar("UPDATE EmpresaCliente SET Estado = @Estado WHERE Id = @Id", new { model.Id, model.Estado },
                model.Estado ? "Asociación activada correctamente." : "Asociación inactivada correctamente.");

        /// <summary>
        /// As with associations, true selects the activated text and false the inactivated one,
        /// whatever the client's state was before.
        /// </summary>
        public Transaction CambiarEstado(CambiarEstadoClienteViewModel model) =>
            Guardar("UPDATE Cliente SET Estado = @Estado WHERE Id = @Id", new { model.Id, model.Estado },
                model.Estado ? "Cliente activado correctamente." : "Cliente inactivado correctamente.");

        /// <summary>
        /// The result is not paged: the whole list is returned, and RecordsTotal is set to its
        /// size.
        /// </summary>
        public Transaction ListarActivos<T>() =>
            Ejecutar(c =>
            {
                // The subquery counts only the client's active top-level products (ProductoId IS
                // NULL), so subproducts are left out. A client with 3 active products, one of
                // which has 2 subproducts, gets 3. COUNT returns bigint in PostgreSQL, and ::int
                // lets it map to an int property.
                var lista = c.Query<T>(@"SELECT c.Id, c.NombreComercial AS Nombre, (SELECT COUNT(*) FROM ClienteProducto p
                    WHERE p.ClienteId = c.Id AND p.Estado AND p.ProductoId IS NULL)::int AS CantidadProductos FROM Cliente c WHERE c.Estado ORDER BY c.NombreComercial").ToList();
                return new Transaction { State = TransactionState.Ok, Result = lista, RecordsTotal = lista.Count };
            });

        /// <summary>
        /// Clientes activos asociados (activamente) a la empresa.
        /// </summary>
        public Transaction ListarOpcionesClientesPorEmpresa<T>(long empresaId) =>
            ConsultarLista<T>(@"SELECT CAST(c.Id AS text) AS Value, c.NombreComercial AS Text FROM Cliente c
                JOIN EmpresaCliente ec ON ec.ClienteId = c.Id WHERE c.Estado AND ec.Estado AND ec.EmpresaId = @empresaId ORDER BY c.NombreComercial", new { empresaId });

        /// <summary>
        /// Value is cast to text for option lists; only active clients are included, ordered by
        /// trade name.
        /// </summary>
        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, NombreComercial AS Text FROM Cliente WHERE Estado ORDER BY NombreComercial");

        /// <summary>
        /// País del cliente (los tipos de contrato y de documento dependen de él).
        /// </summary>
        public Transaction ConsultarPais<T>(long id) =>
            ConsultarUno<T>("SELECT PaisId FROM Cliente WHERE Id = @id", new { id });
    }
}
