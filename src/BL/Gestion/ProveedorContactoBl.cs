/*
 * Lists, reads, creates and edits a supplier's contacts through Paginar, ConsultarUno and Guardar.
 * Birth dates travel as DD/MM/YYYY text both ways, and create and edit pass the shared
 * duplicate-email message.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models.ProveedorContacto;

namespace BL.Gestion
{
    /// <summary>
    /// Contactos de un proveedor.
    /// </summary>
    public class ProveedorContactoBl : BaseBl
    {
        private const string Duplicado = "El proveedor ya tiene un contacto con ese correo.";

        public ProveedorContactoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// to_char turns the birth date into text such as '05/03/1990'; concat_ws skips NULL name
        /// parts, so absent middle names add no spaces.
        /// </summary>
        public Transaction ListarPorProveedor<T>(long id, RequestDT request) =>
            Paginar<T>(request, @"SELECT Id, concat_ws(' ', PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido) AS Nombre, Cargo, Correo,
                Telefono, Celular, to_char(FechaNacimiento, 'DD/MM/YYYY') AS FechaNacimiento, Estado FROM ProveedorContacto WHERE ProveedorId = @id", new { id });

        /// <summary>
        /// ProveedorId is aliased as ProveedoresId to fit the same view model that Crear binds.
        /// </summary>
        public Transaction ConsultarPorId<T>(long id) =>
            ConsultarUno<T>(@"SELECT Id, ProveedorId AS ProveedoresId, PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido, Cargo, Correo,
                Telefono, Celular, to_char(FechaNacimiento, 'DD/MM/YYYY') AS FechaNacimiento, Estado FROM ProveedorContacto WHERE Id = @id", new { id });

        /// <summary>
        /// to_date parses the form text, reading '05/03/1990' as 5 March 1990; a NULL date stays
        /// NULL.
        /// </summary>
        public Transaction Crear(RegistroProveedorContactoViewmodel model) =>
            Guardar(@"INSERT INTO ProveedorContacto (ProveedorId, PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido, Cargo, Correo, Telefono,
                Celular, FechaNacimiento, Estado) VALUES (@ProveedoresId, @PrimerNombre, @SegundoNombre, @PrimerApellido, @SegundoApellido, @Cargo, @Correo,
                @Telefono, @Celular, to_date(@FechaNacimiento, 'DD/MM/YYYY'), @Estado)", model, "Contacto creado correctamente.", Duplicado);

        /// <summary>
        /// An edit keeps the contact's supplier, because ProveedorId is not in the SET list.
        /// </summary>
        public Transaction Editar(RegistroProveedorContactoViewmodel model) =>
            Guardar(@"UPDATE ProveedorContacto SET PrimerNombre = @PrimerNombre, SegundoNombre = @SegundoNombre, PrimerApellido = @PrimerApellido,
                SegundoApellido = @SegundoApellido, Cargo = @Cargo, Correo = @Correo, Telefono = @Telefono, Celular = @Celular,
                FechaNacimiento = to_date(@FechaNacimiento, 'DD/MM/YYYY'), Estado = @Estado WHERE Id = @Id", model, "Contacto editado correctamente.", Duplicado);
    }
}
