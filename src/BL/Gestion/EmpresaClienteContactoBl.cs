using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>
    /// Contactos (profesionales) de los clientes en cada empresa.
    /// </summary>
    public class EmpresaClienteContactoBl : BaseBl
    {
        public EmpresaClienteContactoBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarOpciones<T>(long empresaId, long clienteId) =>
            ConsultarLista<T>(@"SELECT CAST(Id AS text) AS Value, PrimerNombre || ' ' || PrimerApellido AS Text FROM EmpresaClienteContacto
                WHERE EmpresaId = @empresaId AND ClienteId = @clienteId AND Estado ORDER BY 2", new { empresaId, clienteId });
    }
}
