using PPE.Utils;

namespace BL.Gestion
{
    public class PersonaBl : BaseBl
    {
        public PersonaBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, PrimerNombre || ' ' || PrimerApellido AS Text FROM Persona ORDER BY 2");
    }
}
