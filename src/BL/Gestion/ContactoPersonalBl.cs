/*
 * Stores personal contacts that belong to the session user. Each query either filters on UsuarioId
 * or fills it from Usuario, so these methods only reach the current user's rows. Campos and
 * Valores list the same columns in the same order, and both Crear and Editar build their
 * statements from them.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Contactos personales del usuario de la sesión.
    /// </summary>
    public class ContactoPersonalBl : BaseBl
    {
        private const string Duplicado = "Ya existe un contacto con ese correo electrónico.";
        /// <summary>
        /// This list must line up one to one with Valores; Consultar rewrites its FechaCumpleanos
        /// entry.
        /// </summary>
        private const string Campos = "PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido, Cargo, CorreoElectronico, Telefono, Celular, FechaCumpleanos";
        /// <summary>
        /// to_date turns the dd/MM/yyyy text into a date in the database, and a null value stays
        /// NULL.
        /// </summary>
        private const string Valores = @"@PrimerNombre, @SegundoNombre, @PrimerApellido, @SegundoApellido, @Cargo, @CorreoElectronico, @Telefono, @Celular,
            to_date(@FechaCumpleanos, 'DD/MM/YYYY')";

        public ContactoPersonalBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Usuario is 0 when there is no session, so the queries then match only rows with
        /// UsuarioId 0.
        /// </summary>
        private long Usuario => _sesion?.Id ?? 0;

        /// <summary>
        /// Lists active and inactive contacts alike, with Estado as text and the birthday as
        /// dd/MM/yyyy.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, @"SELECT Id, concat_ws(' ', PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido) AS Nombre, CorreoElectronico,
                Telefono, Celular, to_char(FechaCumpleanos, 'DD/MM/YYYY') AS FechaCumpleanos, CASE WHEN Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
                FROM ContactoPersonal WHERE UsuarioId = @Usuario", new { Usuario });

        /// <summary>
        /// The Replace turns the Campos entry into "to_char(FechaCumpleanos, 'DD/MM/YYYY') AS
        /// FechaCumpleanos", so the date comes back as text under the same name.
        /// </summary>
        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>("SELECT Id, " + Campos.Replace("FechaCumpleanos", "to_char(FechaCumpleanos, 'DD/MM/YYYY') AS FechaCumpleanos") +
                ", Estado FROM ContactoPersonal WHERE Id = @id AND UsuarioId = @Usuario", new { id, Usuario });

        public Transaction Crear(CrearContactoPersonalViewModel model)
        {
            // The model's properties fill the placeholders, and Usuario is added separately as the
            // owner.
            var p = new Dapper.DynamicParameters(model);
            p.Add("Usuario", Usuario);
            return Guardar("INSERT INTO ContactoPersonal (UsuarioId, " + Campos + ") VALUES (@Usuario, " + Valores + ")", p,
                "Contacto creado correctamente.", Duplicado);
        }

        public Transaction Editar(EditarContactoPersonalViewModel model)
        {
            var p = new Dapper.DynamicParameters(model);
            p.Add("Usuario", Usuario);
            // The row-value form SET (…) = (…) needs equal counts on both sides, here Campos plus
            // Estado against Valores plus @Estado. The UsuarioId condition leaves other users'
            // rows untouched.
            return Guardar("UPDATE ContactoPersonal SET (" + Campos + ", Estado) = (" + Valores + ", @Estado) WHERE Id = @Id AND UsuarioId = @Usuario", p,
                "Contacto editado correctamente.", Duplicado);
        }
    }
}
