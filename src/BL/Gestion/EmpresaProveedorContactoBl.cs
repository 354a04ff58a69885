/*
 * Stores the contacts a company keeps for each of its providers in EmpresaProveedorContacto, with
 * create, edit, single read and paged listing through BaseBl helpers. The provider picker comes
 * from EmpresaProveedorBl, and the provider Id moves as text between that picker and these
 * queries.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Contactos de los proveedores en una empresa (cargo, área, cumpleaños, teléfonos y celulares separados por comas).
    /// </summary>
    public class EmpresaProveedorContactoBl : BaseBl
    {
        public EmpresaProveedorContactoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The aliases Cargos, Area and Correo rename columns to match the listing row type;
        /// Telefonos and Celulares come back as the stored strings.
        /// </summary>
        public Transaction Listar<T>(long empresaId, RequestDT request) =>
            Paginar<T>(request, @"SELECT c.Id, c.EmpresaId, c.ProveedorId, p.NombreComercial AS Proveedor, c.PrimerNombre, c.SegundoNombre, c.PrimerApellido,
                c.SegundoApellido, c.Cargo AS Cargos, c.Areas AS Area, c.Telefonos, c.Celulares, c.Email AS Correo
                FROM EmpresaProveedorContacto c JOIN Proveedor p ON p.Id = c.ProveedorId WHERE c.EmpresaId = @empresaId", new { empresaId });

        /// <summary>
        /// ProveedorId is cast to text so it matches the option Values from ListarOpciones, which
        /// are provider Ids as text.
        /// </summary>
        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>(@"SELECT Id, EmpresaId, CAST(ProveedorId AS text) AS ProveedorId, PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido,
                Cargo, Areas, Email, MesId, Dia, Telefonos, Celulares FROM EmpresaProveedorContacto WHERE Id = @id", new { id });

        /// <summary>
        /// ProveedorId is bound as the create model gives it, without the bigint cast that Editar
        /// applies.
        /// </summary>
        public Transaction Crear(CrearEmpresaProveedorContactoViewModel model) =>
            Guardar(@"INSERT INTO EmpresaProveedorContacto (EmpresaId, ProveedorId, PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido, Cargo, Areas,
                Email, MesId, Dia, Telefonos, Celulares) VALUES (@EmpresaId, @ProveedorId, @PrimerNombre, @SegundoNombre, @PrimerApellido, @SegundoApellido,
                @Cargo, @Areas, @Email, @MesId, @Dia, @Telefonos, @Celulares)", model, "Contacto creado correctamente.");

        /// <summary>
        /// The edit model carries ProveedorId as text, hence the cast back to bigint. Matching
        /// EmpresaId as well as Id leaves a contact of another company untouched.
        /// </summary>
        public Transaction Editar(EditarEmpresaProveedorContactoViewModel model) =>
            Guardar(@"UPDATE EmpresaProveedorContacto SET ProveedorId = CAST(@ProveedorId AS bigint), PrimerNombre = @PrimerNombre, SegundoNombre = @SegundoNombre,
                PrimerApellido = @PrimerApellido, SegundoApellido = @SegundoApellido, Cargo = @Cargo, Areas = @Areas, Email = @Email, MesId = @MesId,
                Dia = @Dia, Telefonos = @Telefonos, Celulares = @Celulares WHERE Id = @Id AND EmpresaId = @EmpresaId", model, "Contacto editado correctamente.");

        /// <summary>Los proveedores que se pueden elegir en la empresa.</summary>
        public Transaction ListarOpciones<T>(long empresaId) => new EmpresaProveedorBl(_sesion).ListarOpciones<T>(empresaId);
    }
}
