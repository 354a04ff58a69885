using Dapper;

namespace BL.Prueba
{
    /// <summary>
    /// Página de pruebas: una transacción con Dapper (consulta y confirma).
    /// </summary>
    public class PruebaOrmBl : BaseBl
    {
        public static void Transaction()
        {
            using (var conexion = Conexion())
            using (var transaccion = conexion.BeginTransaction())
            {
                conexion.ExecuteScalar<long>("SELECT COUNT(*) FROM Archivo", transaction: transaccion);
                transaccion.Commit();
            }
        }
    }
}
