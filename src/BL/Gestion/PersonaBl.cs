/*
 * Reads and writes person records for listings, dropdowns, document autocomplete and the create
 * and edit forms. Crear and Editar share the Guardado value list and build their parameters by
 * reflection in Parametros, so the form models' property names must match the SQL parameter names.
 * Birth dates travel as day/month/year text in both directions.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    public class PersonaBl : BaseBl
    {
        private const string Duplicado = "Ya existe una persona con ese documento.";
        /// <summary>
        /// This value list is shared by the INSERT and the UPDATE, so its order must match both
        /// column lists, with the photo value appended after it. The birth date arrives as text in
        /// day/month/year form and is parsed by to_date; Consultar returns it in the same form
        /// through to_char.
        /// </summary>
        private const string Guardado = @"@PrimerNombre, @SegundoNombre, @PrimerApellido, @SegundoApellido, @TipoDocumentoId, @Documento, @SexoId, @Correo,
            to_date(@FechaNacimiento, 'DD/MM/YYYY'), @EstadoCivilId, @RHId, @Direcciones, @Telefonos, @Celulares";

        public PersonaBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// ORDER BY 2 sorts by the built Text column, which is the first name followed by the first
        /// surname.
        /// </summary>
        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, PrimerNombre || ' ' || PrimerApellido AS Text FROM Persona ORDER BY 2");

        /// <summary>
        /// The left joins keep persons that have no document type or sex set.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, @"SELECT p.Id, p.PrimerNombre, p.SegundoNombre, p.PrimerApellido, p.SegundoApellido, td.Nombre AS TipoDocumento,
                p.Documento, s.Nombre AS Sexo, p.Correo, p.Estado
                FROM Persona p LEFT JOIN TipoDocumento td ON td.Id = p.TipoDocumentoId LEFT JOIN Sexo s ON s.Id = p.SexoId");

        /// <summary>Personas que aún no tienen usuario.</summary>
        public Transaction ListarNoUsuario<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT p.Id, " + UsuarioBl.NombrePersona + @" AS NombreCompleto, td.Nombre AS TipoDocumento, p.Documento, s.Nombre AS Sexo,
                CASE WHEN p.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado
                FROM Persona p LEFT JOIN TipoDocumento td ON td.Id = p.TipoDocumentoId LEFT JOIN Sexo s ON s.Id = p.SexoId
                WHERE NOT EXISTS (SELECT 1 FROM Usuario u WHERE u.PersonaId = p.Id)");

        /// <summary>Datos de la persona; consultar (JSON) da la foto en Foto y el nombre completo, editar la da en FotoPath.</summary>
        public Transaction Consultar<T>(long id, bool consultar) =>
            ConsultarUno<T>(@"SELECT p.Id, p.PrimerNombre, p.SegundoNombre, p.PrimerApellido, p.SegundoApellido, p.TipoDocumentoId, p.Documento, p.SexoId,
                p.Correo, to_char(p.FechaNacimiento, 'DD/MM/YYYY') AS FechaNacimiento, p.EstadoCivilId, p.RHId, p.Direcciones, p.Telefonos, p.Celulares,
                p.Foto AS " + (consultar ? "Foto, " + UsuarioBl.NombrePersona + " AS NombreCompleto" : "FotoPath") + " FROM Persona p WHERE p.Id = @id", new { id });

        public Transaction Crear(CrearPersonaViewModel model) =>
            Guardar(@"INSERT INTO Persona (PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido, TipoDocumentoId, Documento, SexoId, Correo,
                FechaNacimiento, EstadoCivilId, RHId, Direcciones, Telefonos, Celulares, Foto) VALUES (" + Guardado + ", @Foto)",
                Parametros(model, model.Foto?.Path), "Persona creada correctamente.", Duplicado);

        /// <summary>Edita la persona; sin foto nueva conserva la que tenía.</summary>
        public Transaction Editar(EditarPersonaViewModel model)
        {
            // model.Foto?.Path is null when no new file was uploaded. COALESCE(@Foto, Foto) then
            // keeps the stored path.
            var p = Parametros(model, model.Foto?.Path);
            p.Add("Id", model.Id);
            return Guardar(@"UPDATE Persona SET (PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido, TipoDocumentoId, Documento, SexoId, Correo,
                FechaNacimiento, EstadoCivilId, RHId, Direcciones, Telefonos, Celulares, Foto) = (" + Guardado + ", COALESCE(@Foto, Foto)) WHERE Id = @Id",
                p, "Persona editada correctamente.", Duplicado);
        }

        /// <summary>
        /// The model itself is the parameter object, so it must expose Estado and Id properties.
        /// </summary>
        public Transaction CambiarEstado(CambiarEstadoPersonaViewModel model) =>
            Guardar("UPDATE Persona SET Estado = @Estado WHERE Id = @Id", model, "Estado de la persona actualizado correctamente.");

        /// <summary>Personas cuyo documento empieza por el filtro (autocompletar).</summary>
        public Transaction ConsutarDocumentos<T>(string filtro) =>
            ConsultarLista<T>("SELECT p.Id, p.Documento || ' - ' || " + UsuarioBl.NombrePersona + @" AS Label, p.Documento AS Value
                FROM Persona p WHERE p.Documento ILIKE @filtro ORDER BY p.Documento LIMIT 20", new { filtro = (filtro ?? "") + "%" });

        /// <summary>Los campos del formulario (sin la foto, un objeto) y la ruta de la foto.</summary>
        private static Dapper.DynamicParameters Parametros(object model, string foto)
        {
            // Every public property of the model becomes a parameter with the same name. Foto is
            // the exception, since it is an upload object and is replaced by its path. Properties
            // whose names start with "Lista" are also left out.
            var p = new Dapper.DynamicParameters();
            foreach (var propiedad in model.GetType().GetProperties())
                if (propiedad.Name != "Foto" && !propiedad.Name.StartsWith("Lista"))
                    p.Add(propiedad.Name, propiedad.GetValue(model));
            // A null path is stored as null on create. On edit, it lets COALESCE keep the old
            // photo.
            p.Add("Foto", foto);
            return p;
        }
    }
}
