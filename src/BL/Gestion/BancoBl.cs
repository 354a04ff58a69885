/*
 * Manages banks together with their logo and welcome image, both stored as rows of Archivo. Reads
 * use Dapper multi-mapping: each Archivo column block starts with FileId, so splitOn cuts the row
 * there, and the file objects are attached to the bank through dynamic property assignment. Create
 * and edit write the files first and then the bank row inside one database transaction. If the
 * bank write fails or is abandoned, the rollback also removes the inserted files.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Helpers;
using System.Data;
using System.Linq;

namespace BL.Gestion
{
    public class BancoBl : BaseBl
    {
        // Columnas de un archivo con los nombres de ArchivoModel.
        private const string ColumnasArchivo = "{0}.Id AS FileId, {0}.Nombre AS FileName, {0}.TipoContenido AS FileContentType, {0}.Contenido AS FileContent, {0}.Extension AS FileType";

        public BancoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Expands ColumnasArchivo for a table alias, for example Archivo("l") gives "l.Id AS
        /// FileId, l.Nombre AS FileName, ...". This lets one query select two Archivo joins and map
        /// each to its own object.
        /// </summary>
        private static string Archivo(string alias) => string.Format(ColumnasArchivo, alias);

        /// <summary>
        /// Inserts within the caller's transaction t and returns the new Id from RETURNING, which
        /// the bank row then references.
        /// </summary>
        private static long GuardarArchivo(IDbConnection c, IDbTransaction t, ArchivoModel archivo) =>
            c.ExecuteScalar<long>("INSERT INTO Archivo (Nombre, TipoContenido, Contenido, Extension) VALUES (@FileName, @FileContentType, @FileContent, @FileType) RETURNING Id", archivo, t);

        /// <summary>
        /// Bancos activos con su logo.
        /// </summary>
        public Transaction ConsultarBancos<T, TArchivo>() =>
            Ejecutar(c => new Transaction
            {
                State = TransactionState.Ok,
                Result = c.Query<T, TArchivo, T>("SELECT b.Id, b.NombreComercial, b.LogoId, " + Archivo("a") +
                    " FROM Banco b JOIN Archivo a ON a.Id = b.LogoId WHERE b.Estado ORDER BY b.NombreComercial",
                    (banco, logo) => { ((dynamic)banco).LogoModel = logo; return banco; }, splitOn: "FileId").ToList()
            });

        /// <summary>
        /// Returns just the logo file of bank id; an unknown bank, or a bank without a matching
        /// Archivo row, yields the error Transaction.
        /// </summary>
        public Transaction ConsultarLogoBanco<TArchivo>(long id) =>
            ConsultarUno<TArchivo>("SELECT " + Archivo("a") + " FROM Banco b JOIN Archivo a ON a.Id = b.LogoId WHERE b.Id = @id", new { id });

        /// <summary>
        /// Un banco con su logo e imagen de bienvenida; para editar trae los Id de país, departamento y ciudad, para ver sus nombres.
        /// </summary>
        public Transaction ConsultarBancoPorId<T, TArchivo>(long id, bool edicion) =>
            Ejecutar(c =>
            {
                // Three-type mapping: splitOn "FileId,FileId" cuts at the first FileId (logo
                // block, alias l) and at the second (image block, alias i). FechaAniversario comes
                // back as DD/MM/YYYY text and Estado as 0 or 1. With edicion the row carries the
                // location Ids the form needs; otherwise it carries the joined names.
                var banco = c.Query<T, TArchivo, TArchivo, T>(@"SELECT b.Id, b.NombreComercial, b.RazonSocial, b.Nit, to_char(b.FechaAniversario, 'DD/MM/YYYY') AS FechaAniversario,
                    b.Direccion, b.Telefono, b.Celular, b.Correo, b.CorreoGerente, b.LogoId, b.ImagenBienvenidaId, CAST(b.Estado AS int) AS Estado, " +
                    (edicion ? "b.ParPaisId, b.ParDepartamentoId, b.ParCiudadId, " : "p.Nombre AS Pais, d.Nombre AS Departamento, ci.Nombre AS Ciudad, ") +
                    Archivo("l") + ", " + Archivo("i") + @" FROM Banco b JOIN Pais p ON p.Id = b.ParPaisId JOIN Departamento d ON d.Id = b.ParDepartamentoId
                    JOIN Ciudad ci ON ci.Id = b.ParCiudadId JOIN Archivo l ON l.Id = b.LogoId JOIN Archivo i ON i.Id = b.ImagenBienvenidaId WHERE b.Id = @id",
                    (b, logo, imagen) => { ((dynamic)b).LogoModel = logo; ((dynamic)b).ImagenBienvenidaModel = imagen; return b; },
                    new { id }, splitOn: "FileId,FileId").FirstOrDefault();
                // All joins are inner, so a bank whose country, department, city, logo or image
                // row is missing yields no row and the 'El banco no existe.' message.
                return banco == null
                    ? new Transaction { Message = "El banco no existe." }
                    : new Transaction { State = TransactionState.Ok, Result = banco };
            });

        public Transaction CrearBanco(CrearBancoViewModel model) =>
            Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    var p = new DynamicParameters(model);
                    // Both files are inserted before the bank so their Ids can fill LogoId and
                    // ImagenBienvenidaId. DynamicParameters starts from the model's properties and
                    // adds these two values.
                    p.Add("LogoId", GuardarArchivo(c, t, model.LogoModel));
                    p.Add("ImagenBienvenidaId", GuardarArchivo(c, t, model.ImagenModel));
                    // to_date parses FechaAniversario from DD/MM/YYYY text. Any unique violation
                    // here is answered with the Nit message given to Ejecutar.
                    c.Execute(@"INSERT INTO Banco (NombreComercial, RazonSocial, Nit, FechaAniversario, ParPaisId, ParDepartamentoId, ParCiudadId,
                        Direccion, Telefono, Celular, Correo, CorreoGerente, LogoId, ImagenBienvenidaId)
                        VALUES (@NombreComercial, @RazonSocial, @Nit, to_date(@FechaAniversario, 'DD/MM/YYYY'), @ParPaisId, @ParDepartamentoId, @ParCiudadId,
                        @Direccion, @Telefono, @Celular, @Correo, @CorreoGerente, @LogoId, @ImagenBienvenidaId)", p, t);
                    // Without this Commit the transaction is rolled back on dispose, and the two
                    // inserted files go with it.
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Banco creado correctamente." };
                }
            }, "Ya existe un banco con ese Nit.");

        /// <summary>
        /// Edita el banco; un logo o imagen de bienvenida nuevos reemplazan a los anteriores.
        /// </summary>
        public Transaction EditarBanco(EditarBancoViewModel model) =>
            Ejecutar(c =>
            {
                using (var t = c.BeginTransaction())
                {
                    var p = new DynamicParameters(model);
                    // A null file keeps the current one: the parameter stays null, and COALESCE in
                    // the UPDATE falls back to the existing LogoId or ImagenBienvenidaId.
                    p.Add("NuevoLogoId", model.LogoModel == null ? (long?)null : GuardarArchivo(c, t, model.LogoModel));
                    p.Add("NuevaImagenId", model.ImagenBienvenidaModel == null ? (long?)null : GuardarArchivo(c, t, model.ImagenBienvenidaModel));
                    var filas = c.Execute(@"UPDATE Banco SET NombreComercial = @NombreComercial, RazonSocial = @RazonSocial, Nit = @Nit,
                        FechaAniversario = to_date(@FechaAniversario, 'DD/MM/YYYY'), ParPaisId = @ParPaisId, ParDepartamentoId = @ParDepartamentoId,
                        ParCiudadId = @ParCiudadId, Direccion = @Direccion, Telefono = @Telefono, Celular = @Celular, Correo = @Correo,
                        CorreoGerente = @CorreoGerente, LogoId = COALESCE(@NuevoLogoId, LogoId), ImagenBienvenidaId = COALESCE(@NuevaImagenId, ImagenBienvenidaId)
                        WHERE Id = @Id", p, t);
                    // Returning before Commit rolls back any files inserted above, so an unknown
                    // bank id leaves no new Archivo rows.
                    if (filas == 0)
                        return new Transaction { Message = "El banco no existe." };
                    t.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Banco editado correctamente." };
                }
            }, "Ya existe un banco con ese Nit.");
    }
}
