using PPE.Utils;

namespace BL.Gestion
{
    public class PersonaBl : BaseBl
    {
        public PersonaBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, PrimerNombre || ' ' || PrimerApellido AS Text FROM Persona ORDER BY 2");
   
        /// <summary>
        /// Datos de la persona para editar (Id de sus listas); ver = false.
        /// </summary>
        public Transaction Consultar<T>(long id, bool ver) =>
            ConsultarUno<T>(@"SELECT Id, PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido, TipoDocumentoId, Documento, SexoId, Correo,
                to_char(FechaNacimiento, 'DD/MM/YYYY') AS FechaNacimiento, RHId, EstadoCivilId, Direcciones, Telefonos, Celulares, Foto AS FotoPath
                FROM Persona WHERE Id = @id", new { id });
    }
}
