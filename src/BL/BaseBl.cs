using Dapper;
using Npgsql;
using PPE.Utils;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;

namespace BL
{
    /// <summary>
    /// Base de la capa de negocio: conexión a PostgreSQL, paginación de DataTables y errores como Transaction.
    /// </summary>
    public abstract class BaseBl
    {
        protected readonly SesionModel _sesion;

        static BaseBl()
        {
            SqlMapper.AddTypeHandler(new Lista<long>());
            SqlMapper.AddTypeHandler(new Lista<string>());
        }

        /// <summary>Lee y escribe las columnas de arreglo (bigint[] de impuestos, text[] de nombres) como List.</summary>
        private class Lista<T> : SqlMapper.TypeHandler<List<T>>
        {
            public override List<T> Parse(object value) => ((T[])value).ToList();

            public override void SetValue(IDbDataParameter parameter, List<T> value) => parameter.Value = value.ToArray();
        }

        protected BaseBl(SesionModel sesion = null)
        {
            _sesion = sesion;
        }

        protected static IDbConnection Conexion()
        {
            var conexion = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["SelraVia"].ConnectionString);
            conexion.Open();
            return conexion;
        }

        /// <summary>
        /// Ejecuta la acción con una conexión abierta; una excepción se vuelve un Transaction de error.
        /// Un nombre repetido (índice único) se responde con el mensaje de duplicado.
        /// </summary>
        protected static Transaction Ejecutar(Func<IDbConnection, Transaction> accion, string mensajeDuplicado = "El registro ya existe.")
        {
            try
            {
                using (var conexion = Conexion())
                    return accion(conexion);
            }
            catch (PostgresException ex) when (ex.SqlState == "23505")
            {
                return new Transaction { Message = mensajeDuplicado };
            }
            catch (PostgresException ex) when (ex.SqlState == "23502")
            {
                return new Transaction { Message = "Debe diligenciar los campos obligatorios." };
            }
            catch (Exception ex)
            {
                return new Transaction { Message = ex.Message };
            }
        }

        /// <summary>
        /// Lista una página de la consulta, filtrada por el texto de búsqueda sobre todas sus columnas.
        /// </summary>
        protected static Transaction Paginar<T>(RequestDT request, string sql, object parametros = null)
        {
            return Ejecutar(c =>
            {
                var p = new DynamicParameters(parametros);
                var buscar = request?.search?.value;
                p.Add("Buscar", string.IsNullOrWhiteSpace(buscar) ? null : "%" + buscar.Trim() + "%");
                p.Add("Inicio", request?.start ?? 0);
                p.Add("Cantidad", request == null || request.length <= 0 ? (int?)null : request.length);
                var desde = " FROM (" + sql + ") t WHERE CAST(@Buscar AS text) IS NULL OR CAST(t AS text) ILIKE @Buscar";
                return new Transaction
                {
                    State = TransactionState.Ok,
                    RecordsTotal = c.ExecuteScalar<long>("SELECT COUNT(*)" + desde, p),
                    Result = c.Query<T>("SELECT t.*" + desde + " ORDER BY 1 OFFSET @Inicio LIMIT @Cantidad", p).ToList()
                };
            });
        }

        /// <summary>
        /// Consulta un registro; si no existe responde error.
        /// </summary>
        protected static Transaction ConsultarUno<T>(string sql, object parametros)
        {
            return Ejecutar(c =>
            {
                var registro = c.QueryFirstOrDefault<T>(sql, parametros);
                return registro == null
                    ? new Transaction { Message = "El registro no existe." }
                    : new Transaction { State = TransactionState.Ok, Result = registro };
            });
        }

        /// <summary>
        /// Consulta una lista (opciones de un select, árboles, ...).
        /// </summary>
        protected static Transaction ConsultarLista<T>(string sql, object parametros = null)
        {
            return Ejecutar(c => new Transaction { State = TransactionState.Ok, Result = c.Query<T>(sql, parametros).ToList() });
        }

        /// <summary>
        /// Ejecuta un INSERT o UPDATE; sin filas afectadas responde que el registro no existe.
        /// </summary>
        protected static Transaction Guardar(string sql, object parametros, string mensaje, string mensajeDuplicado = "El registro ya existe.")
        {
            return Ejecutar(c => c.Execute(sql, parametros) == 0
                ? new Transaction { Message = "El registro no existe." }
                : new Transaction { State = TransactionState.Ok, Message = mensaje }, mensajeDuplicado);
        }

        /// <summary>
        /// Ejecuta un DELETE ... RETURNING y devuelve la fila borrada; un registro que otros usan (llave foránea) responde mensajeEnUso.
        /// </summary>
        protected static Transaction Borrar<T>(string sql, object parametros, string mensaje, string mensajeEnUso)
        {
            return Ejecutar(c =>
            {
                try
                {
                    var borrado = c.QueryFirstOrDefault<T>(sql, parametros);
                    return borrado == null
                        ? new Transaction { Message = "El registro no existe." }
                        : new Transaction { State = TransactionState.Ok, Message = mensaje, Result = borrado };
                }
                catch (PostgresException ex) when (ex.SqlState == "23503")
                {
                    return new Transaction { Message = mensajeEnUso };
                }
            });
        }
    }
}
