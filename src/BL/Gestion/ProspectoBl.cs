/*
 * Stores and reads a company's prospects. Crear copies the basic data into the employee model,
 * saves the person through EmpleadoBl.GuardarPersona and inserts the Prospecto row, all inside one
 * database transaction; the INSERT takes its columns from Columnas. Listar pages the company's
 * prospects with joined names. Ver reads the salary and contribution columns, and ConsultarEdicion
 * reads what Editar changes. Editar updates Prospecto before Persona in one transaction. Aportes
 * turns view-model property names into column names, so any property added to those models needs a
 * column of the same name.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Linq;

namespace BL.Gestion
{
    /// <summary>
    /// Prospectos (candidatos) de una empresa: la persona, el cargo y el salario que se le ofrecen y su costo para la compañía.
    /// </summary>
    public class ProspectoBl : BaseBl
    {
        private const string Duplicado = "Ya existe un prospecto con ese documento en la empresa.";

        public ProspectoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Aportes y costos (seguridad social, parafiscales y deducciones): columnas con el nombre de su propiedad.</summary>
        private static readonly string[] Aportes = typeof(CrearProspectoSeguridadSocialViewModel).GetProperties().Select(p => p.Name).Where(n => n != "EmpresaId")
            .Concat(typeof(CrearProspectoDeduccionViewModel).GetProperties().Select(p => p.Name)).ToArray();

        /// <summary>
        /// Column list of the INSERT in Crear and, prefixed with @, its parameter names, so each
        /// entry needs a parameter of the same name in Crear. Aportes leaves out EmpresaId because
        /// it already heads this fixed list and would otherwise appear twice; the contribution
        /// columns come last.
        /// </summary>
        private static readonly string[] Columnas = new[] { "EmpresaId", "PersonaId", "UnidadNegocioId", "AreaId", "CargoId", "TipoContratoId", "ModalidadPagoId",
            "ValorSalario", "ValorBeneficioNoPrestacional", "BonosAlimentacion", "Otros", "AuxilioTransporte", "ObservacionesSalario", "EmpresaSalarioId",
            "UnidadNegocioSalarioId", "PorcentajeSalario" }.Concat(Aportes).ToArray();

        /// <summary>Los valores con al menos los 5 dígitos que piden los formularios (0 escrito 00000 vuelve como 00000).</summary>
        private const string Salario = @"to_char(pr.ValorSalario, 'FM9999999999900000') AS ValorSalario, to_char(pr.ValorBeneficioNoPrestacional, 'FM9999999999900000') AS ValorBeneficioNoPrestacional,
            to_char(pr.BonosAlimentacion, 'FM9999999999900000') AS BonosAlimentacion, to_char(pr.Otros, 'FM9999999999900000') AS Otros, to_char(pr.AuxilioTransporte, 'FM9999999999900000') AS AuxilioTransporte";

        /// <summary>
        /// concat_ws skips NULL name parts, so missing middle names leave no double spaces. Sexo
        /// and TipoDocumento are LEFT JOINs, so a person without them still appears. Cargo and
        /// ModalidadPago are inner joins, so a prospect lacking either is left out of the page. The
        /// ::bigint cast rounds the salary, so 1500000.60 shows as '1500001'.
        /// </summary>
        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, @"SELECT pr.Id, concat_ws(' ', p.PrimerNombre, p.SegundoNombre, p.PrimerApellido, p.SegundoApellido) AS Nombre, sx.Nombre AS Sexo,
                td.Nombre AS TipoDocumento, p.Documento, p.Telefonos AS Telefono, p.Celulares AS Celular, c.Nombre AS Cargo, m.Nombre AS ModalidadPago,
                CAST(pr.ValorSalario::bigint AS text) AS Salario
                FROM Prospecto pr JOIN Persona p ON p.Id = pr.PersonaId LEFT JOIN Sexo sx ON sx.Id = p.SexoId LEFT JOIN TipoDocumento td ON td.Id = p.TipoDocumentoId
                JOIN Cargo c ON c.Id = pr.CargoId JOIN ModalidadPago m ON m.Id = pr.ModalidadPagoId WHERE pr.EmpresaId = @empresaId", new { empresaId });

        /// <summary>
        /// Crea la persona (o actualiza la de ese documento, como en EmpleadoBl) y su prospecto en la empresa.
        /// </summary>
        public Transaction Crear(CrearProspectoViewModel model) =>
            Ejecutar(c =>
            {
                // The person is saved and the prospect inserted on one transaction; if anything
                // throws before Commit, disposing tx rolls back the person change too.
                using (var tx = c.BeginTransaction())
                {
                    // Copies each property of the employee basic-data model from the prospect
                    // model by name, so GuardarPersona can be reused. The prospect model must have
                    // every such property with an assignable type; otherwise GetProperty returns
                    // null or SetValue fails, and Crear throws.
                    var persona = new CrearEmpleadoDatosBasicosViewModel();
                    foreach (var propiedad in typeof(CrearEmpleadoDatosBasicosViewModel).GetProperties())
                        propiedad.SetValue(persona, typeof(CrearProspectoDatosBasicosViewModel).GetProperty(propiedad.Name).GetValue(model.DatosBasicos));
                    var il = model.InformacionLaboral;
                    var s = model.InformacionSalarial;
                    // GuardarPersona runs here, inside tx, and the Id it returns becomes
                    // PersonaId. Money fields go through EmpleadoBl.Numero. Salary company and
                    // business-unit Ids of 0 are written as NULL: EmpresaSalarioId 0 is stored as
                    // NULL, and 7 as 7.
                    var p = new DynamicParameters(new
                    {
                        model.EmpresaId, PersonaId = EmpleadoBl.GuardarPersona(c, tx, persona), il.UnidadNegocioId, il.AreaId, il.CargoId, il.TipoContratoId, il.ModalidadPagoId,
                        ValorSalario = EmpleadoBl.Numero(s.ValorSalario), ValorBeneficioNoPrestacional = EmpleadoBl.Numero(s.ValorBeneficioPrestacional), BonosAlimentacion = EmpleadoBl.Numero(s.BonosAlimentacion),
                        Otros = EmpleadoBl.Numero(s.Otros), AuxilioTransporte = EmpleadoBl.Numero(s.AuxilioTransporte), s.ObservacionesSalario,
                        EmpresaSalarioId = s.EmpresaSalarioId == 0 ? (long?)null : s.EmpresaSalarioId,
                        UnidadNegocioSalarioId = s.UnidadNegocioSalarioId == 0 ? (long?)null : s.UnidadNegocioSalarioId, PorcentajeSalario = EmpleadoBl.Numero(s.PorcentajeSalario)
                    });
                    // Adds every property of both sections whose name is in Aportes; that filter
                    // skips the SeguridadSocial EmpresaId, so model.EmpresaId stays the bound
                    // value.
                    foreach (var seccion in new object[] { model.SeguridadSocial, model.ProspectoDeduccion })
                        foreach (var propiedad in seccion.GetType().GetProperties().Where(x => Aportes.Contains(x.Name)))
                            p.Add(propiedad.Name, propiedad.GetValue(seccion));
                    // Columns and @parameters are built from the same Columnas array, so they stay
                    // in the same order; RETURNING Id gives the new prospect's key as the result.
                    var id = c.ExecuteScalar<long>("INSERT INTO Prospecto (" + string.Join(", ", Columnas) + ") VALUES (" +
                        string.Join(", ", Columnas.Select(x => "@" + x)) + ") RETURNING Id", p, tx);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Prospecto creado correctamente.", Result = id };
                }
            }, Duplicado);

        /// <summary>
        /// The five money fields come through Salario. Its to_char uses FM and forces at least five
        /// digits: 350 gives '00350', 1200000 gives '1200000', and decimals are rounded away;
        /// values longer than sixteen digits print as '#'. The contribution columns are listed from
        /// Aportes, so they carry the view-model property names.
        /// </summary>
        public Transaction Ver<T>(long id) =>
            ConsultarUno<T>("SELECT " + Salario + ", " + string.Join(", ", Aportes.Select(a => "pr." + a)) + " FROM Prospecto pr WHERE pr.Id = @id", new { id });

        /// <summary>
        /// Returns the fields Editar writes back, plus PersonaId and the person's names from
        /// Persona; the money values come in the same zero-padded text as in Ver.
        /// </summary>
        public Transaction ConsultarEdicion<T>(long id) =>
            ConsultarUno<T>(@"SELECT pr.Id, pr.PersonaId, p.PrimerNombre, p.SegundoNombre, p.PrimerApellido, p.SegundoApellido, pr.ModalidadPagoId, " + Salario + @", pr.Estado
                FROM Prospecto pr JOIN Persona p ON p.Id = pr.PersonaId WHERE pr.Id = @id", new { id });

        /// <summary>Cambia los nombres de la persona del prospecto, su modalidad de pago, su salario y su estado.</summary>
        public Transaction Editar(EditarProspectoViewModel model) =>
            Ejecutar(c =>
            {
                // Both updates share tx. When the Prospecto update touches no row, the method
                // returns before the Persona update, and tx is disposed without Commit.
                using (var tx = c.BeginTransaction())
                {
                    var p = new
                    {
                        model.Id, model.PrimerNombre, model.SegundoNombre, model.PrimerApellido, model.SegundoApellido, model.ModalidadPagoId,
                        ValorSalario = EmpleadoBl.Numero(model.ValorSalario), ValorBeneficioNoPrestacional = EmpleadoBl.Numero(model.ValorBeneficioNoPrestacional),
                        BonosAlimentacion = EmpleadoBl.Numero(model.BonosAlimentacion), Otros = EmpleadoBl.Numero(model.Otros), AuxilioTransporte = EmpleadoBl.Numero(model.AuxilioTransporte), model.Estado
                    };
                    // Prospecto is updated first because its row count tells whether the Id
                    // exists; the Persona update has no such check of its own.
                    if (c.Execute(@"UPDATE Prospecto SET ModalidadPagoId = @ModalidadPagoId, ValorSalario = @ValorSalario, ValorBeneficioNoPrestacional = @ValorBeneficioNoPrestacional,
                        BonosAlimentacion = @BonosAlimentacion, Otros = @Otros, AuxilioTransporte = @AuxilioTransporte, Estado = @Estado WHERE Id = @Id", p, tx) == 0)
                        return new Transaction { Message = "El registro no existe." };
                    // The person is found by a subquery on the prospect's PersonaId, so the model
                    // needs no PersonaId; the same anonymous object feeds both statements.
                    c.Execute(@"UPDATE Persona SET PrimerNombre = @PrimerNombre, SegundoNombre = @SegundoNombre, PrimerApellido = @PrimerApellido,
                        SegundoApellido = @SegundoApellido WHERE Id = (SELECT PersonaId FROM Prospecto WHERE Id = @Id)", p, tx);
                    tx.Commit();
                    return new Transaction { State = TransactionState.Ok, Message = "Prospecto editado correctamente." };
                }
            });
    }
}
