/*
 * Manages companies (Empresa) together with two child lists, directors (EmpresaDirector) and
 * social networks (EmpresaRedSocial). Crear and Editar each run in one database transaction. They
 * write the company row first and then rebuild the child rows through GuardarDirectoresYRedes, so
 * a failure before Commit saves nothing. Columnas is the single list of editable columns that both
 * statements and the edit query expand. SqlRedes is the social-network query shared by Consultar
 * and ListarRedesSocialesPorEmpresa.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BL.Gestion
{
    public class EmpresaBl : BaseBl
    {
        /// <summary>
        /// Crear and Editar both pass this text to Ejecutar, so a repeated Nit gets the same
        /// message in either.
        /// </summary>
        private const string Duplicado = "Ya existe una empresa con ese Nit.";

        public EmpresaBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Listar<T>() =>
            ConsultarLista<T>("SELECT Id, NombreComercial, LogoPath AS Logo FROM Empresa ORDER BY NombreComercial");

        /// <summary>
        /// Empresas activas; Asignado dice si el usuario las tiene asignadas (UsuarioEmpresa).
        /// </summary>
        public Transaction ListarActivos<T>(RequestDT request, long? usuarioId) =>
            Paginar<T>(request, "SELECT e.Id, e.NombreComercial AS Nombre, EXISTS (SELECT 1 FROM UsuarioEmpresa ue WHERE ue.EmpresaId = e.Id " +
                "AND ue.UsuarioId = @usuarioId AND ue.Estado) AS Asignado FROM Empresa e WHERE e.Estado", new { usuarioId });

        /// <summary>
        /// Value is cast to text so the rows serve as string option pairs. Only active companies
        /// are listed, sorted by trade name.
        /// </summary>
        public Transaction ListarOpcionesPorEstadoActivo<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, NombreComercial AS Text FROM Empresa WHERE Estado ORDER BY NombreComercial");

        public Transaction ConsultarNombreLogo<T>(long id) =>
            ConsultarUno<T>("SELECT Id, NombreComercial, LogoPath FROM Empresa WHERE Id = @id", new { id });

        /// <summary>
        /// País de la empresa (su Id).
        /// </summary>
        public Transaction ConsultarPaisPorId(long id) =>
            ConsultarUno<long?>("SELECT PaisId FROM Empresa WHERE Id = @id", new { id });

        /// <summary>La nota legal de las órdenes de compra de la empresa.</summary>
        public Transaction ConsultarNotaLegalOcPorId(long id) =>
            Ejecutar(c => new Transaction { State = TransactionState.Ok, Result = c.ExecuteScalar<string>("SELECT NotaLegalOC FROM Empresa WHERE Id = @id", new { id }) });

        /// <summary>
        /// The aliases are quoted because PostgreSQL folds unquoted names to lower case. Quoting
        /// keeps the mixed-case keys on the dynamic row.
        /// </summary>
        public Transaction ConsultarNotaLegalPorId(long id) =>
            ConsultarUno<dynamic>("SELECT NotaLegalGeneral AS \"NotaLegalGeneral\", NotaLegalOC AS \"NotaLegalOC\", NotaLegalOP AS \"NotaLegalOP\" FROM Empresa WHERE Id = @id", new { id });

        /// <summary>
        /// Crear turns this string into a parameter list and Editar turns it into SET assignments.
        /// A column added here needs a matching property on both view models, or the statements
        /// lack that parameter.
        /// </summary>
        private const string Columnas = "NombreComercial, RazonSocial, Nit, PaisId, DepartamentoId, CiudadId, Direccion, Telefono, Correo, " +
            "NotaLegalGeneral, NotaLegalOC, NotaLegalOP, Volumen, CajaCompensacionId, RepresentanteLegalId, SuplenteRepresentanteLegalId";

        public Transaction Crear(CrearEmpresaViewModel model) =>
            Ejecutar(c =>
            {
                using (var tx = c.BeginTransaction())
                {
                    // Replace(", ", ", @") prefixes every name after the first, and the literal
                    // "@" covers the first. For example, "NombreComercial, RazonSocial" becomes
                    // "@NombreComercial, @RazonSocial". FechaAniversario arrives as DD/MM/YYYY
                    // text, and RETURNING Id yields the key the child rows need.
                    var id = c.ExecuteScalar<long>("INSERT INTO Empresa (" + Columnas + ", FechaAniversario, LogoPath) VALUES (@" + Columnas.Replace(", ", ", @") +
                        ", to_date(@FechaAniversario, 'DD/MM/YYYY'), @LogoPath) RETURNING Id", model, tx);
                    // This runs inside tx, so if a child insert throws, disposing tx uncommitted
                    // discards the company row as well.
                    GuardarDirectoresYRedes(c, tx, id, model.Directores, model.RedesSociales);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Empresa creada correctamente.", Result = id };
                }
            }, Duplicado);

        public Transaction Editar(EditarEmpresaViewModel model) =>
            Ejecutar(c =>
            {
                using (var tx = c.BeginTransaction())
                {
                    // Splits Columnas on commas and trims each piece. For example,
                    // "NombreComercial, RazonSocial" becomes "NombreComercial = @NombreComercial,
                    // RazonSocial = @RazonSocial".
                    var asignar = string.Join(", ", Columnas.Split(',').Select(s => s.Trim() + " = @" + s.Trim()));
                    // A null LogoPath keeps the stored logo. Zero affected rows means there is no
                    // company with that Id, and returning here leaves tx uncommitted, so nothing
                    // changes.
                    if (c.Execute("UPDATE Empresa SET " + asignar + ", FechaAniversario = to_date(@FechaAniversario, 'DD/MM/YYYY'), " +
                        "LogoPath = COALESCE(@LogoPath, LogoPath), Estado = @Estado WHERE Id = @Id", model, tx) == 0)
                        return new Transaction { Message = "El registro no existe." };
                    // Las redes que llegan sin logo nuevo conservan el que tenían.
                    var logos = c.Query("SELECT Id, LogoPath FROM EmpresaRedSocial WHERE EmpresaId = @Id", new { model.Id }, tx)
                        .ToDictionary(r => (long)r.id, r => (string)r.logopath);
                    // The stored logos are read before the DELETE below because those rows are
                    // about to be removed. A network whose Id is not among them, such as a new
                    // one, keeps its null logo. The keys r.id and r.logopath are lower case
                    // because PostgreSQL folds unquoted column names.
                    foreach (var red in model.RedesSociales ?? new List<RedSocialEmpresaViewModel>())
                        if (red.LogoRedSocialPath == null && logos.ContainsKey(red.Id)) red.LogoRedSocialPath = logos[red.Id];
                    // Both child lists are replaced wholesale. Rows not present in the model are
                    // dropped, and the model's lists are inserted again.
                    c.Execute("DELETE FROM EmpresaDirector WHERE EmpresaId = @Id; DELETE FROM EmpresaRedSocial WHERE EmpresaId = @Id", new { model.Id }, tx);
                    GuardarDirectoresYRedes(c, tx, model.Id, model.Directores, model.RedesSociales);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Empresa editada correctamente." };
                }
            }, Duplicado);

        /// <summary>
        /// Dapper runs each INSERT once per element, so a null or empty list inserts nothing.
        /// Distinct stops a person listed twice from becoming two director rows. The caller must
        /// pass its open connection and transaction.
        /// </summary>
        private static void GuardarDirectoresYRedes(IDbConnection c, IDbTransaction tx, long id, List<long> directores, List<RedSocialEmpresaViewModel> redes)
        {
            c.Execute("INSERT INTO EmpresaDirector (EmpresaId, PersonaId) VALUES (@id, @p)",
                (directores ?? new List<long>()).Distinct().Select(p => new { id, p }), tx);
            c.Execute("INSERT INTO EmpresaRedSocial (EmpresaId, Nombre, Url, LogoPath) VALUES (@id, @NombreRedSocial, @UrlRedSocial, @LogoRedSocialPath)",
                (redes ?? new List<RedSocialEmpresaViewModel>()).Select(r => new { id, r.NombreRedSocial, r.UrlRedSocial, r.LogoRedSocialPath }), tx);
        }

        /// <summary>
        /// Consulta la empresa: para editar con los Id de sus listas, para ver con los nombres.
        /// </summary>
        public Transaction Consultar<T, TRed>(long id, bool editar) =>
            Ejecutar(c =>
            {
                // For editing, the query returns the raw foreign keys from Columnas plus Estado.
                // For viewing, LEFT JOINs resolve the names, so a missing country, city, fund or
                // representative gives null text instead of dropping the company.
                var sql = editar
                    ? "SELECT Id, " + Columnas + ", to_char(FechaAniversario, 'DD/MM/YYYY') AS FechaAniversario, LogoPath, Estado FROM Empresa WHERE Id = @id"
                    : "SELECT e.Id, e.NombreComercial, e.RazonSocial, e.Nit, e.Direccion, e.Telefono, e.Correo, p.Nombre AS Pais, d.Nombre AS Departamento, " +
                      "ci.Nombre AS Ciudad, e.NotaLegalGeneral, e.NotaLegalOP, e.NotaLegalOC, cc.Nombre AS CajaCompensacion, e.Volumen, e.LogoPath, " +
                      "to_char(e.FechaAniversario, 'DD/MM/YYYY') AS FechaAniversario, CASE WHEN e.Estado THEN 'Activo' ELSE 'Inactivo' END AS EstadoTexto, " +
                      "r.PrimerNombre || ' ' || r.PrimerApellido AS RepresentanteLegal, s.PrimerNombre || ' ' || s.PrimerApellido AS SuplenteRepresentanteLegal " +
                      "FROM Empresa e LEFT JOIN Pais p ON p.Id = e.PaisId LEFT JOIN Departamento d ON d.Id = e.DepartamentoId LEFT JOIN Ciudad ci ON ci.Id = e.CiudadId " +
                      "LEFT JOIN CajaCompensacion cc ON cc.Id = e.CajaCompensacionId LEFT JOIN Persona r ON r.Id = e.RepresentanteLegalId " +
                      "LEFT JOIN Persona s ON s.Id = e.SuplenteRepresentanteLegalId WHERE e.Id = @id";
                var empresa = c.QueryFirstOrDefault<T>(sql, new { id });
                if (empresa == null) return new Transaction { Message = "El registro no existe." };
                // The lists are assigned through dynamic, so T must have settable Directores and
                // RedesSociales properties. Directores must fit List<long> of PersonaId when
                // editing, and List<string> of names sorted alphabetically when viewing.
                dynamic modelo = empresa;
                if (editar)
                    modelo.Directores = c.Query<long>("SELECT PersonaId FROM EmpresaDirector WHERE EmpresaId = @id", new { id }).ToList();
                else
                    modelo.Directores = c.Query<string>("SELECT p.PrimerNombre || ' ' || p.PrimerApellido FROM EmpresaDirector d JOIN Persona p ON p.Id = d.PersonaId " +
                        "WHERE d.EmpresaId = @id ORDER BY 1", new { id }).ToList();
                modelo.RedesSociales = c.Query<TRed>(SqlRedes, new { id }).ToList();
                return new Transaction { State = TransactionState.Ok, Result = empresa };
            });

        private const string SqlRedes = "SELECT Id, Nombre AS NombreRedSocial, Url AS UrlRedSocial, LogoPath AS LogoRedSocialPath FROM EmpresaRedSocial WHERE EmpresaId = @id ORDER BY Id";

        public Transaction ListarDirectoresPorEmpresa<T>(long empresaId) =>
            ConsultarLista<T>("SELECT CAST(p.Id AS text) AS Value, p.PrimerNombre || ' ' || p.PrimerApellido AS Text FROM EmpresaDirector d " +
                "JOIN Persona p ON p.Id = d.PersonaId WHERE d.EmpresaId = @empresaId ORDER BY 2", new { empresaId });

        public Transaction ListarRedesSocialesPorEmpresa<T>(long empresaId) => ConsultarLista<T>(SqlRedes, new { id = empresaId });
   
        public Transaction ListarOpcionesPorCiudadId<T>(long ciudadId) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, NombreComercial AS Text FROM Empresa WHERE Estado AND CiudadId = @ciudadId ORDER BY NombreComercial", new { ciudadId });
    }
}
