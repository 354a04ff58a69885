/*
 * Stores employees across several tables. Persona holds personal data, Empleado the
 * company-specific job, social security and salary data, EmpleadoFamiliar the emergency contact,
 * spouse and children (told apart by Tipo 'E', 'C' and 'H'), and EmpleadoDistribucionSalarial the
 * salary split. Crear and Editar run GuardarPersona, then the Empleado insert or update built from
 * Columnas and Valor, then GuardarFamiliares, all inside one transaction, because each step needs
 * the Id produced by the one before. Retiro and reintegro go through Mover, which changes the
 * state and logs the change. The birthday queries share the Cumpleanios template.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BL.Gestion
{
    public class EmpleadoBl : BaseBl
    {
        /// <summary>
        /// Text passed to Ejecutar by Crear and Editar.
        /// </summary>
        private const string Duplicado = "Ya existe un empleado con ese documento en la empresa.";

        public EmpleadoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// SQL for the full name. concat_ws skips null parts, so "Ana", null, "Ruiz", "Gil" gives
        /// "Ana Ruiz Gil".
        /// </summary>
        private const string Nombre = "concat_ws(' ', p.PrimerNombre, p.SegundoNombre, p.PrimerApellido, p.SegundoApellido)";

        /// <summary>Empleados activos (sin retiro) de la unidad de negocio de la empresa: su documento y su nombre (recursos del plan de negocio).</summary>
        public Transaction ListarOpciones<T>(long empresaId, long unidadId) =>
            ConsultarLista<T>(@"SELECT p.Documento AS Value, concat_ws(' ', p.PrimerNombre, p.PrimerApellido) AS Text FROM Empleado e JOIN Persona p ON p.Id = e.PersonaId
                WHERE e.EmpresaId = @empresaId AND e.UnidadNegocioId = @unidadId AND e.FechaRetiro IS NULL ORDER BY 2", new { empresaId, unidadId });

        /// <summary>
        /// The inner joins require Cargo, UnidadNegocio and Area rows; retired employees are listed
        /// too.
        /// </summary>
        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, @"SELECT e.Id, e.EmpresaId, p.Documento, " + Nombre + @" AS NombreCompleto, c.Nombre AS Cargo,
                to_char(e.FechaIngreso, 'DD/MM/YYYY') AS FechaIngreso, to_char(e.FechaRetiro, 'DD/MM/YYYY') AS FechaRetiro,
                u.Nombre AS UnidadNegocio, a.Nombre AS Area, e.Estado
                FROM Empleado e JOIN Persona p ON p.Id = e.PersonaId JOIN Cargo c ON c.Id = e.CargoId
                JOIN UnidadNegocio u ON u.Id = e.UnidadNegocioId JOIN Area a ON a.Id = e.AreaId WHERE e.EmpresaId = @empresaId", new { empresaId });

        private const string Familiar = @"SELECT f.Documento AS Documento{0}, f.TipoDocumentoId AS TipoDocumento{0}Id, td.Nombre AS TipoDocumento{0},
            f.PrimerNombre AS PrimerNombre{0}, f.SegundoNombre AS SegundoNombre{0}, f.PrimerApellido AS PrimerApellido{0},
            f.SegundoApellido AS SegundoApellido{0}, f.SexoId AS Sexo{0}Id, s.Nombre AS Sexo{0}, f.ParentescoId AS TipoParentesco{0}Id,
            f.Telefono AS Telefono{0}, f.Celular AS Celular{0}, to_char(f.FechaNacimiento, 'DD/MM/YYYY') AS FechaNacimiento{0}, f.Id AS Id{0}
            FROM EmpleadoFamiliar f JOIN TipoDocumento td ON td.Id = f.TipoDocumentoId JOIN Sexo s ON s.Id = f.SexoId
            WHERE f.EmpleadoId = @id AND f.Tipo = @tipo ORDER BY f.Id";

        /// <summary>
        /// Returns every child row of the employee in insertion (Id) order.
        /// </summary>
        public Transaction ConsultarDatosHijos<T>(long id) =>
            ConsultarLista<T>(string.Format(Familiar, "Hijo"), new { id, tipo = "H" });

        /// <summary>
        /// Returns the single emergency contact row; its fields carry the ContactoEmergencia
        /// suffix.
        /// </summary>
        public Transaction ConsultarDatosContactoEmergencia<T>(long id) =>
            ConsultarUno<T>(string.Format(Familiar, "ContactoEmergencia"), new { id, tipo = "E" });

        /// <summary>
        /// Cónyuge del empleado; sin cónyuge responde Ok con Result null.
        /// </summary>
        public Transaction ConsultarDatosConyugue<T>(long id) =>
            Ejecutar(c => new Transaction { State = TransactionState.Ok, Result = c.QueryFirstOrDefault<T>(string.Format(Familiar, "Conyugue"), new { id, tipo = "C" }) });

        /// <summary>
        /// Porcentaje is returned as text, and the city, department and country are those of the
        /// company, not the employee's.
        /// </summary>
        public Transaction ConsultarDistribucionSalarial<T>(long id) =>
            ConsultarLista<T>(@"SELECT d.Id, d.EmpresaId, d.UnidadNegocioId, u.Nombre AS UnidadNegocio, CAST(d.Porcentaje AS text) AS Porcentaje,
                em.NombreComercial AS Empresa, ci.Nombre AS Ciudad, de.Nombre AS Departamento, pa.Nombre AS Pais
                FROM EmpleadoDistribucionSalarial d JOIN Empresa em ON em.Id = d.EmpresaId JOIN UnidadNegocio u ON u.Id = d.UnidadNegocioId
                JOIN Ciudad ci ON ci.Id = em.CiudadId JOIN Departamento de ON de.Id = em.DepartamentoId JOIN Pais pa ON pa.Id = em.PaisId
                WHERE d.EmpleadoId = @id ORDER BY d.Id", new { id });

        /// <summary>
        /// Datos del empleado con los Id de sus listas (seguridad social, información laboral y salarial).
        /// </summary>
        public Transaction ConsultarDetalleEmpleado<T>(long id) =>
            ConsultarUno<T>(@"SELECT Id AS EmpleadoId, EmpresaId, PersonaId, EntidadSaludId AS TipoEpsId, EntidadCesantiaId AS TipoCesantiaId,
                ARLId AS TipoArlId, EntidadPensionId AS TipoFondoPensionId, CajaCompensacionId AS TipoCajaCompId,
                to_char(FechaIngreso, 'DD/MM/YYYY') AS FechaIngreso, to_char(FechaRetiro, 'DD/MM/YYYY') AS FechaRetiro, MotivoRetiro, NivelEstudio,
                Profesion, UnidadNegocioId, AreaId, AreaId AS AreaAuxId, CargoId, CorreoInstitucional, Extension,
                to_char(FechaPeriodoPrueba, 'DD/MM/YYYY') AS FechaPeriodoPrueba, TipoContratoId,
                to_char(FechaTerminacionContrato, 'DD/MM/YYYY') AS FechaTerminacionContrato,
                CAST(ValorSalario::bigint AS text) AS ValorSalario, CAST(ValorBeneficioPrestacional::bigint AS text) AS ValorBeneficioPrestacional,
                CAST(BonosAlimentacion::bigint AS text) AS BonosAlimentacion, CAST(Otros::bigint AS text) AS Otros, ObservacionesSalario,
                EXISTS (SELECT 1 FROM EmpleadoDistribucionSalarial d WHERE d.EmpleadoId = Empleado.Id) AS RegistroDistribucion,
                (current_date - FechaIngreso) || ' días' AS TiempoLaborado
                FROM Empleado WHERE Id = @id", new { id });

        /// <summary>
        /// The LEFT JOINs keep the employee when optional catalog Ids are null, while Cargo,
        /// UnidadNegocio and Area must exist. NumeroHijos counts the 'H' rows. ContactoEmergencia
        /// is JSON text with Nombre and Numero, or null when there is none. Salary values are read
        /// as float8.
        /// </summary>
        public Transaction Consultar<T>(long id, bool editar) =>
            ConsultarUno<T>(@"SELECT e.Id, p.PrimerNombre, p.SegundoNombre, p.PrimerApellido, p.SegundoApellido, td.Nombre AS TipoDocumento, p.Documento,
                sx.Nombre AS Sexo, p.Correo, to_char(p.FechaNacimiento, 'DD/MM/YYYY') AS FechaNacimiento, ec.Nombre AS EstadoCivil, rh.Nombre AS RH,
                p.Direcciones, p.Telefonos, p.Celulares, p.Foto AS FotoPath, e.EmpresaId, c.Nombre AS Cargo, u.Nombre AS UnidadNegocio, a.Nombre AS Area,
                to_char(e.FechaIngreso, 'DD/MM/YYYY') AS FechaIngreso, to_char(e.FechaRetiro, 'DD/MM/YYYY') AS FechaRetiro,
                e.CorreoInstitucional AS CorreoEmpresarial, e.Extension,
                (SELECT COUNT(*) FROM EmpleadoFamiliar h WHERE h.EmpleadoId = e.Id AND h.Tipo = 'H')::integer AS NumeroHijos,
                (SELECT json_build_object('Nombre', concat_ws(' ', f.PrimerNombre, f.PrimerApellido), 'Numero', f.Celular)::text
                   FROM EmpleadoFamiliar f WHERE f.EmpleadoId = e.Id AND f.Tipo = 'E' LIMIT 1) AS ContactoEmergencia,
                es.Nombre AS EntidadSalud, ce.Nombre AS EntidadCesantias, arl.Nombre AS RiesgoProfesional, pe.Nombre AS EntidadPension,
                e.ValorSalario::float8 AS SalarioBase, e.ValorBeneficioPrestacional::float8 AS Beneficio, e.BonosAlimentacion::float8 AS Bonos, e.Otros::float8 AS Otros
                FROM Empleado e JOIN Persona p ON p.Id = e.PersonaId LEFT JOIN TipoDocumento td ON td.Id = p.TipoDocumentoId
                LEFT JOIN Sexo sx ON sx.Id = p.SexoId LEFT JOIN EstadoCivil ec ON ec.Id = p.EstadoCivilId LEFT JOIN RH rh ON rh.Id = p.RHId
                JOIN Cargo c ON c.Id = e.CargoId JOIN UnidadNegocio u ON u.Id = e.UnidadNegocioId JOIN Area a ON a.Id = e.AreaId
                LEFT JOIN EntidadSalud es ON es.Id = e.EntidadSaludId LEFT JOIN EntidadCesantia ce ON ce.Id = e.EntidadCesantiaId
                LEFT JOIN ARL arl ON arl.Id = e.ARLId LEFT JOIN EntidadPension pe ON pe.Id = e.EntidadPensionId
                WHERE e.Id = @id", new { id });

        public Transaction Crear(CrearEmpleadoViewModel model) =>
            Ejecutar(c =>
            {
                // One transaction covers Persona, Empleado, the relatives and the distribution; an
                // exception anywhere before Commit leaves none of them written.
                using (var tx = c.BeginTransaction())
                {
                    // If a person with the same Documento already exists, that record is updated
                    // and reused rather than duplicated.
                    var personaId = GuardarPersona(c, tx, model.DatosBasicos);
                    // Columnas and Valor produce the column list and the value list in the same
                    // order, and ParametrosEmpleado supplies a parameter for each name.
                    var id = c.ExecuteScalar<long>("INSERT INTO Empleado (EmpresaId, PersonaId, " + string.Join(", ", Columnas) +
                        ") VALUES (@EmpresaId, @PersonaId, " + string.Join(", ", Columnas.Select(Valor)) + ") RETURNING Id",
                        ParametrosEmpleado(model.EmpresaId, personaId, model.SeguridadSocial, model.InformacionLaboral, model.InformacionSalarial), tx);
                    // With editar false, nothing is deleted before children and distribution rows
                    // are inserted, since a new employee has none yet.
                    GuardarFamiliares(c, tx, id, model.ContactoEmergencia, model.Conyugue, model.Hijos, model.InformacionSalarial, false);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Empleado creado correctamente.", Result = id };
                }
            }, Duplicado);

        public Transaction Editar(EditarEmpleadoViewModel model) =>
            Ejecutar(c =>
            {
                using (var tx = c.BeginTransaction())
                {
                    // The current EmpresaId and PersonaId are read from the database, so the model
                    // cannot move the employee to another company or person.
                    var empleado = c.QueryFirstOrDefault("SELECT EmpresaId, PersonaId FROM Empleado WHERE Id = @EmpleadoId", new { model.EmpleadoId }, tx);
                    // Returning here skips Commit, so nothing is written for an unknown employee.
                    if (empleado == null) return new Transaction { Message = "El registro no existe." };
                    // PostgreSQL folds unquoted names to lowercase, so the dynamic row exposes
                    // personaid and empresaid in that casing. Setting PersonaId makes
                    // GuardarPersona update this person instead of looking one up by document.
                    model.DatosBasicos.PersonaId = (long)empleado.personaid;
                    GuardarPersona(c, tx, model.DatosBasicos);
                    var parametros = ParametrosEmpleado((long)empleado.empresaid, (long)empleado.personaid, model.SeguridadSocial, model.InformacionLaboral, model.InformacionSalarial);
                    parametros.Add("Id", model.EmpleadoId);
                    // Builds pairs such as "ARLId = @ARLId" and "FechaIngreso =
                    // to_date(@FechaIngreso, 'DD/MM/YYYY')".
                    var asignar = string.Join(", ", Columnas.Select(x => x + " = " + Valor(x)));
                    c.Execute("UPDATE Empleado SET " + asignar + " WHERE Id = @Id", parametros, tx);
                    // With editar true, children and distribution rows are replaced only when the
                    // model marks them as registered.
                    GuardarFamiliares(c, tx, model.EmpleadoId, model.ContactoEmergencia, model.Conyugue, model.Hijos, model.InformacionSalarial, true);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Empleado editado correctamente." };
                }
            }, Duplicado);

        /// <summary>
        /// Each name is both an Empleado column and a parameter set in ParametrosEmpleado, so
        /// adding a column needs a parameter with the same name. Names that start with "Fecha" are
        /// wrapped in to_date by Valor.
        /// </summary>
        private static readonly string[] Columnas = { "EntidadSaludId", "EntidadCesantiaId", "ARLId", "EntidadPensionId", "CajaCompensacionId",
            "FechaIngreso", "FechaRetiro", "MotivoRetiro", "NivelEstudio", "Profesion", "UnidadNegocioId", "AreaId", "CargoId", "CorreoInstitucional",
            "Extension", "FechaPeriodoPrueba", "TipoContratoId", "FechaTerminacionContrato", "ValorSalario", "ValorBeneficioPrestacional",
            "BonosAlimentacion", "Otros", "ObservacionesSalario" };

        private static string Valor(string columna) => columna.StartsWith("Fecha") ? "to_date(@" + columna + ", 'DD/MM/YYYY')" : "@" + columna;

        private static DynamicParameters ParametrosEmpleado(long empresaId, long personaId, CrearEmpleadoSeguridadSocialViewModel ss,
            CrearEmpleadoInfoLaboralViewModel il, CrearEmpleadoInfoSalarialViewModel isal)
        {
            // ValorSalario is required: decimal.Parse, using the current culture, throws on a null
            // or blank value. The other amounts go through Numero, which maps blanks to null.
            var p = new DynamicParameters(new
            {
                EmpresaId = empresaId, PersonaId = personaId,
                EntidadSaludId = (long)ss.TipoEpsId, EntidadCesantiaId = (long)ss.TipoCesantiaId, ARLId = (long)ss.TipoArlId,
                EntidadPensionId = (long)ss.TipoFondoPensionId, CajaCompensacionId = (long)ss.TipoCajaCompId,
                il.MotivoRetiro, il.NivelEstudio, il.Profesion, il.UnidadNegocioId, il.AreaId, il.CargoId, il.CorreoInstitucional, il.Extension, il.TipoContratoId,
                ValorSalario = decimal.Parse(isal.ValorSalario), ValorBeneficioPrestacional = Numero(isal.ValorBeneficioPrestacional),
                BonosAlimentacion = Numero(isal.BonosAlimentacion), Otros = Numero(isal.Otros), isal.ObservacionesSalario
            });
            // Dates are added as DbType.String so to_date always receives text, null included, and
            // the SQL does the parsing.
            p.Add("FechaIngreso", il.FechaIngreso, DbType.String);
            p.Add("FechaRetiro", il.FechaRetiro, DbType.String);
            p.Add("FechaPeriodoPrueba", il.FechaPeriodoPrueba, DbType.String);
            // A blank termination date becomes null, so the column is stored as NULL.
            p.Add("FechaTerminacionContrato", string.IsNullOrWhiteSpace(il.FechaTerminacionContrato) ? null : il.FechaTerminacionContrato, DbType.String);
            return p;
        }

        /// <summary>
        /// Blank or whitespace gives null; otherwise the text is parsed in the invariant culture,
        /// so "1500.50" gives 1500.50.
        /// </summary>
        internal static decimal? Numero(string valor) => string.IsNullOrWhiteSpace(valor) ? (decimal?)null : decimal.Parse(valor, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// La persona del empleado: la que trae PersonaId, o la de ese documento, se actualiza; si no hay, se crea.
        /// </summary>
        internal static long GuardarPersona(IDbConnection c, IDbTransaction tx, CrearEmpleadoDatosBasicosViewModel d)
        {
            // A given PersonaId wins; otherwise the person is looked up by Documento.
            // ExecuteScalar<long?> yields null when no row matches, and the code then inserts.
            var id = d.PersonaId ?? c.ExecuteScalar<long?>("SELECT Id FROM Persona WHERE Documento = @Documento", new { d.Documento }, tx);
            // On insert Id is 0 and the INSERT never reads it. Foto keeps only the upload's Path.
            var p = new DynamicParameters(new
            {
                Id = id ?? 0, d.PrimerNombre, d.SegundoNombre, d.PrimerApellido, d.SegundoApellido, TipoDocumentoId = (long)d.TipoDocumentoId, d.Documento,
                SexoId = (long)d.SexoId, d.Correo, Direcciones = d.Direccion, Telefonos = d.Telefono, Celulares = d.Celular, RHId = (long?)d.RHId,
                EstadoCivilId = (long)d.EstadoCivilId, Foto = d.Foto?.Path
            });
            // A blank birth date becomes null, which to_date turns into a NULL column.
            p.Add("FechaNacimiento", string.IsNullOrWhiteSpace(d.FechaNacimiento) ? null : d.FechaNacimiento, DbType.String);
            // The insert path returns the newly generated Id.
            if (id == null)
                return c.ExecuteScalar<long>(@"INSERT INTO Persona (PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido, TipoDocumentoId, Documento, SexoId,
                    Correo, FechaNacimiento, Direcciones, Telefonos, Celulares, RHId, EstadoCivilId, Foto) VALUES (@PrimerNombre, @SegundoNombre, @PrimerApellido,
                    @SegundoApellido, @TipoDocumentoId, @Documento, @SexoId, @Correo, to_date(@FechaNacimiento, 'DD/MM/YYYY'), @Direcciones, @Telefonos, @Celulares,
                    @RHId, @EstadoCivilId, @Foto) RETURNING Id", p, tx);
            // COALESCE keeps the stored photo when no new Foto path is sent.
            c.Execute(@"UPDATE Persona SET PrimerNombre = @PrimerNombre, SegundoNombre = @SegundoNombre, PrimerApellido = @PrimerApellido,
                SegundoApellido = @SegundoApellido, TipoDocumentoId = @TipoDocumentoId, Documento = @Documento, SexoId = @SexoId, Correo = @Correo,
                FechaNacimiento = to_date(@FechaNacimiento, 'DD/MM/YYYY'), Direcciones = @Direcciones, Telefonos = @Telefonos, Celulares = @Celulares,
                RHId = @RHId, EstadoCivilId = @EstadoCivilId, Foto = COALESCE(@Foto, Foto) WHERE Id = @Id", p, tx);
            return id.Value;
        }

        /// <summary>
        /// Contacto de emergencia, cónyuge (si se registra), hijos y distribución salarial (si se registran).
        /// Al editar, los hijos y la distribución que no se registran se conservan.
        /// </summary>
        private static void GuardarFamiliares(IDbConnection c, IDbTransaction tx, long id, CrearEmpleadoContactoEmergenciaViewModel ce,
            CrearEmpleadoConyugueViewModel co, CrearEmpleadoHijosViewModel hijos, CrearEmpleadoInfoSalarialViewModel isal, bool editar)
        {
            // The same insert serves all three kinds of relative; FechaNacimiento is dd/MM/yyyy
            // text or null.
            const string insertar = @"INSERT INTO EmpleadoFamiliar (EmpleadoId, Tipo, TipoDocumentoId, Documento, PrimerNombre, SegundoNombre, PrimerApellido,
                SegundoApellido, SexoId, ParentescoId, Telefono, Celular, FechaNacimiento) VALUES (@id, @Tipo, @TipoDocumentoId, @Documento, @PrimerNombre,
                @SegundoNombre, @PrimerApellido, @SegundoApellido, @SexoId, @ParentescoId, @Telefono, @Celular, to_date(@FechaNacimiento, 'DD/MM/YYYY'))";
            // The 'E' and 'C' rows are deleted on every call, then the emergency contact is
            // inserted again. As a result, an edit that does not register a spouse leaves the
            // employee without one.
            c.Execute("DELETE FROM EmpleadoFamiliar WHERE EmpleadoId = @id AND Tipo IN ('E', 'C')", new { id }, tx);
            // ce is dereferenced, so an emergency contact is required; no birth date is stored for
            // it.
            c.Execute(insertar, new
            {
                id, Tipo = "E", TipoDocumentoId = (long)ce.TipoDocumentoContactoEmergenciaId, Documento = ce.DocumentoContactoEmergencia,
                PrimerNombre = ce.PrimerNombreContactoEmergencia, SegundoNombre = ce.SegundoNombreContactoEmergencia, PrimerApellido = ce.PrimerApellidoContactoEmergencia,
                SegundoApellido = ce.SegundoApellidoContactoEmergencia, SexoId = (long)ce.SexoContactoEmergenciaId, ParentescoId = (long?)ce.TipoParentescoContactoEmergenciaId,
                Telefono = ce.TelefonoContactoEmergencia, Celular = ce.CelularContactoEmergencia, FechaNacimiento = (string)null
            }, tx);
            var cy = co?.DetalleConyugue;
            // A spouse is inserted only when RegistroConyugue is set and DetalleConyugue is
            // present.
            if (co != null && co.RegistroConyugue && cy != null)
                c.Execute(insertar, new
                {
                    id, Tipo = "C", TipoDocumentoId = (long)cy.TipoDocumentoConyugueId, Documento = cy.DocumentoConyugue, PrimerNombre = cy.PrimerNombreConyugue,
                    SegundoNombre = cy.SegundoNombreConyugue, PrimerApellido = cy.PrimerApellidoConyugue, SegundoApellido = cy.SegundoApellidoConyugue,
                    SexoId = (long)cy.SexoConyugueId, ParentescoId = (long?)null, Telefono = cy.TelefonoConyugue, Celular = cy.CelularConyugue, FechaNacimiento = (string)null
                }, tx);
            if (hijos != null && hijos.RegistroHijos)
            {
                // On edit the old children are removed first; when RegistroHijos is false, the
                // existing children are kept.
                if (editar) c.Execute("DELETE FROM EmpleadoFamiliar WHERE EmpleadoId = @id AND Tipo = 'H'", new { id }, tx);
                // Dapper runs the insert once for each element. A null list counts as empty, so on
                // edit an empty list leaves the employee with no children.
                c.Execute(insertar, (hijos.ListadoHijos ?? new List<CrearEmpleadoHijoViewModel>()).Select(h => new
                {
                    id, Tipo = "H", TipoDocumentoId = (long)h.TipoDocumentoHijoId, Documento = h.DocumentoHijo, PrimerNombre = h.PrimerNombreHijo,
                    SegundoNombre = h.SegundoNombreHijo, PrimerApellido = h.PrimerApellidoHijo, SegundoApellido = h.SegundoApellidoHijo, SexoId = (long)h.SexoHijoId,
                    ParentescoId = (long?)null, Telefono = (string)null, Celular = (string)null, FechaNacimiento = h.FechaNacimientoHijo
                }), tx);
            }
            // isal is dereferenced here, so the salary section is required.
            if (isal.RegistroDistribucion)
            {
                // On edit the existing split is removed before the new rows are inserted; when
                // RegistroDistribucion is false, it is kept.
                if (editar) c.Execute("DELETE FROM EmpleadoDistribucionSalarial WHERE EmpleadoId = @id", new { id }, tx);
                // Each Porcentaje is parsed in the invariant culture, so "40.5" gives 40.5.
                c.Execute("INSERT INTO EmpleadoDistribucionSalarial (EmpleadoId, EmpresaId, UnidadNegocioId, Porcentaje) VALUES (@id, @EmpresaId, @UnidadNegocioId, @Porcentaje)",
                    isal.DistribucionSalarial.Select(d => new { id, d.EmpresaId, d.UnidadNegocioId, Porcentaje = decimal.Parse(d.Porcentaje, System.Globalization.CultureInfo.InvariantCulture) }), tx);
            }
        }

        /// <summary>
        /// Returns the data shown before a retiro: document, full name and date of entry.
        /// </summary>
        public Transaction ConsultarDatosRetirar<T>(long id) =>
            ConsultarUno<T>("SELECT e.Id, p.Documento, " + Nombre + " AS NombreCompleto, to_char(e.FechaIngreso, 'DD/MM/YYYY') AS FechaIngreso " +
                "FROM Empleado e JOIN Persona p ON p.Id = e.PersonaId WHERE e.Id = @id", new { id });

        public Transaction ConsultarDatosReintegrar<T>(long id) =>
            ConsultarUno<T>("SELECT e.Id, p.Documento, " + Nombre + " AS NombreCompleto FROM Empleado e JOIN Persona p ON p.Id = e.PersonaId WHERE e.Id = @id", new { id });

        /// <summary>
        /// Retira al empleado activo en la fecha dada (o hoy) y guarda el motivo.
        /// </summary>
        public Transaction Retirar(RetirarEmpleadoViewModel model) =>
            Mover(model.Id, "Retiro", model.FechaRetiro, model.Observaciones,
                "UPDATE Empleado SET Estado = false, FechaRetiro = @Fecha, MotivoRetiro = @Observaciones WHERE Id = @Id AND Estado",
                "El empleado ya está retirado.", "Empleado retirado correctamente.");

        /// <summary>
        /// Reintegra al empleado retirado: ingresa de nuevo en la fecha de reintegro.
        /// </summary>
        public Transaction Reintegrar(ReintegrarEmpleadoViewModel model) =>
            Mover(model.Id, "Reintegro", model.FechaReintegro, model.Observaciones,
                "UPDATE Empleado SET Estado = true, FechaIngreso = @Fecha, FechaRetiro = NULL, MotivoRetiro = NULL WHERE Id = @Id AND NOT Estado",
                "El empleado ya está activo.", "Empleado reintegrado correctamente.");

        /// <summary>
        /// Shared by Retirar and Reintegrar: the sql argument carries the Estado guard, and tipo
        /// names the movement that is logged.
        /// </summary>
        private static Transaction Mover(long id, string tipo, string fecha, string observaciones, string sql, string mensajeEstado, string mensaje) =>
            Ejecutar(c =>
            {
                using (var tx = c.BeginTransaction())
                {
                    // One parameter bag serves every statement below; Fecha is added once the date
                    // is known.
                    var p = new DynamicParameters(new { Id = id, Tipo = tipo, Observaciones = observaciones });
                    p.Add("Texto", string.IsNullOrWhiteSpace(fecha) ? null : fecha, DbType.String);
                    // PostgreSQL resolves the date: blank text gives current_date, and
                    // "15/03/2024" gives 15 March 2024.
                    var f = c.ExecuteScalar<System.DateTime>("SELECT COALESCE(to_date(@Texto, 'DD/MM/YYYY'), current_date)", p, tx);
                    p.Add("Fecha", f, DbType.Date);
                    // The Estado condition in sql makes the update affect 0 rows when the employee
                    // is already in the target state. The existence check then decides between
                    // mensajeEstado and the not-found text, and returning here skips Commit.
                    if (c.Execute(sql, p, tx) == 0)
                        return new Transaction { Message = c.ExecuteScalar<bool>("SELECT EXISTS (SELECT 1 FROM Empleado WHERE Id = @Id)", p, tx) ? mensajeEstado : "El registro no existe." };
                    // The movement is logged only after a successful update and in the same
                    // transaction, so the state change and its record go together.
                    c.Execute("INSERT INTO EmpleadoMovimiento (EmpleadoId, Tipo, Fecha, Observaciones) VALUES (@Id, @Tipo, @Fecha, @Observaciones)", p, tx);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = mensaje };
                }
            });

        /// <summary>Cumpleaños de los empleados activos: la persona y la fecha en que cumple años en cada año (de @desde a @hasta).</summary>
        private const string Cumpleanios = @"SELECT * FROM (SELECT em.Id AS id, 'Cumpleaños: ' || concat_ws(' ', p.PrimerNombre, p.PrimerApellido) AS title,
                to_char(CAST(p.FechaNacimiento + make_interval(years => y - CAST(extract(year FROM p.FechaNacimiento) AS int)) AS date), 'YYYY-MM-DD') AS start,
                'Cumpleaños' AS Tipo, COALESCE(em.CorreoInstitucional, p.Correo) AS Correo
            FROM Empleado em JOIN Persona p ON p.Id = em.PersonaId
            CROSS JOIN generate_series(CAST(extract(year FROM @desde) AS int), CAST(extract(year FROM @hasta) AS int)) y
            WHERE em.Estado AND p.FechaNacimiento IS NOT NULL) c WHERE CAST(c.start AS date) BETWEEN @desde AND @hasta ORDER BY start, title";

        /// <summary>Cumpleaños en el rango del calendario.</summary>
        public Transaction ListarCumpleanios<T>(RequestFC request) =>
            ConsultarLista<T>(Cumpleanios.Replace("@desde", "CAST(@start AS date)").Replace("@hasta", "CAST(@end AS date)"), new { request.start, request.end });

        /// <summary>Los empleados que cumplen años hoy (RecordsTotal: cuántos).</summary>
        public Transaction FelizCumpleanios<T>()
        {
            // With current_date at both ends, the year series holds only this year, and each birth
            // date is shifted by (year − birth year). Someone born 1990-06-12 gets 2024-06-12 in
            // 2024, and the outer filter keeps only dates equal to today.
            var transaction = ConsultarLista<T>(Cumpleanios.Replace("@desde", "current_date").Replace("@hasta", "current_date"));
            // RecordsTotal is set only when the query succeeded, to the number of people whose
            // birthday is today.
            if (transaction.State == TransactionState.Ok)
                transaction.RecordsTotal = transaction.Result.Count;
            return transaction;
        }

        /// <summary>Empleados activos del área de recursos humanos (a quienes se avisa de los cumpleaños).</summary>
        public Transaction Empleados<T>() =>
            ConsultarLista<T>(@"SELECT em.Id AS id, concat_ws(' ', p.PrimerNombre, p.PrimerApellido) AS title, COALESCE(em.CorreoInstitucional, p.Correo) AS Correo
                FROM Empleado em JOIN Persona p ON p.Id = em.PersonaId JOIN Area a ON a.Id = em.AreaId
                WHERE em.Estado AND a.Nombre ~* '(recursos humanos|rrhh|talento humano)' ORDER BY em.Id");
    }
}
