/*
 * Reads and writes the contacts a company keeps at each bank, with every row tied to one EmpresaId
 * and BancoId pair.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Contactos de una empresa en un banco.
    /// </summary>
    public class EmpresaBancoContactoBl : BaseBl
    {
        public EmpresaBancoContactoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// The list is limited to one company and bank pair, with FechaNacimiento formatted as
        /// DD/MM/YYYY text.
        /// </summary>
        public Transaction ConsultarContactos<T>(long empresaId, long bancoId, RequestDT request) =>
            Paginar<T>(request, @"SELECT Id, PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido, Area, Cargo, Telefonos, Celulares, Correo,
                to_char(FechaNacimiento, 'DD/MM/YYYY') AS FechaNacimiento FROM EmpresaBancoContacto WHERE EmpresaId = @empresaId AND BancoId = @bancoId",
                new { empresaId, bancoId });

        /// <summary>
        /// Unlike the list, this query returns FechaNacimiento as the raw date value, not as
        /// formatted text.
        /// </summary>
        public Transaction ConsultarContactoPorId<T>(long id) =>
            ConsultarUno<T>(@"SELECT Id, EmpresaId, BancoId, PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido, Area, Cargo, Telefonos, Celulares,
                Correo, FechaNacimiento FROM EmpresaBancoContacto WHERE Id = @id", new { id });

        /// <summary>
        /// The view model itself is the parameter object, so its property names must match every @
        /// placeholder.
        /// </summary>
        public Transaction Crear(CrearEmpresaBancoContactoViewModel model) =>
            Guardar(@"INSERT INTO EmpresaBancoContacto (EmpresaId, BancoId, PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido, Area, Cargo,
                Telefonos, Celulares, Correo, FechaNacimiento) VALUES (@EmpresaId, @BancoId, @PrimerNombre, @SegundoNombre, @PrimerApellido,
                @SegundoApellido, @Area, @Cargo, @Telefonos, @Celulares, @Correo, @FechaNacimiento)", model, "Contacto creado correctamente.");

        /// <summary>
        /// EmpresaId and BancoId are left out of SET, so an edit never moves a contact to another
        /// company or bank.
        /// </summary>
        public Transaction EditarContacto(EditarEmpresaBancoContactoViewModel model) =>
            Guardar(@"UPDATE EmpresaBancoContacto SET PrimerNombre = @PrimerNombre, SegundoNombre = @SegundoNombre, PrimerApellido = @PrimerApellido,
                SegundoApellido = @SegundoApellido, Area = @Area, Cargo = @Cargo, Telefonos = @Telefonos, Celulares = @Celulares, Correo = @Correo,
                FechaNacimiento = @FechaNacimiento WHERE Id = @Id", model, "Contacto editado correctamente.");
    }
}
