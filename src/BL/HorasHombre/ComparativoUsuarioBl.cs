/*
 * Lists a page of active users and attaches to each one the activities they logged on one day. The
 * date is checked first and Paginar fetches the users. Only if that succeeds does Ejecutar run one
 * activity query per user and write the list into that row's "actividades" property through
 * reflection. The Transaction that Paginar returned is returned again, now with the filled rows.
 */
using Dapper;
using PPE.Utils;
using System;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace BL.HorasHombre
{
    /// <summary>
    /// Comparativo de usuarios: las actividades que cada usuario registró en un día.
    /// </summary>
    public class ComparativoUsuarioBl : BaseBl
    {
        public ComparativoUsuarioBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Usuarios activos (página) con la lista de sus actividades del día (dd/MM/yyyy) en la propiedad "actividades".</summary>
        public Transaction Listar<T, TActividad>(string fecha, RequestDT request)
        {
            // Only the exact day/month/four-digit-year form is accepted. Any other text returns a
            // Transaction carrying just a message, before any query runs.
            if (!DateTime.TryParseExact(fecha, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dia))
                return new Transaction { Message = "La fecha no es válida." };
            var usuarios = Paginar<T>(request, @"SELECT u.Id AS UsuarioId, 0 AS FotoId, p.PrimerNombre, p.SegundoNombre, p.PrimerApellido, p.SegundoApellido
                FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId WHERE u.Estado");
            if (usuarios.State != TransactionState.Ok)
                return usuarios;
            return Ejecutar(c =>
            {
                var propiedad = typeof(T).GetProperty("actividades");
                foreach (var usuario in (IEnumerable)usuarios.Result)
                {
                    var id = Convert.ToInt64(typeof(T).GetProperty("UsuarioId").GetValue(usuario));
                    // The left joins keep activities that have no client or work order, with those
                    // columns null. Times come back as 12-hour text with AM/PM, ordered by start
                    // time.
                    propiedad.SetValue(usuario, c.Query<TActividad>(@"SELECT a.Id, to_char(a.HoraInicio, 'HH12:MI AM') AS horaInicial, to_char(a.HoraFin, 'HH12:MI AM') AS horaFinal,
                            cl.NombreComercial AS cliente, ta.Nombre AS tipoActividad, ot.Codigo AS Ot, a.Observaciones AS Observacion
                        FROM Actividad a JOIN TipoActividad ta ON ta.Id = a.TipoActividadId LEFT JOIN Cliente cl ON cl.Id = a.ClienteId
                        LEFT JOIN OrdenTrabajo ot ON ot.Id = a.OrdenTrabajoId WHERE a.UsuarioId = @id AND a.Fecha = @dia ORDER BY a.HoraInicio", new { id, dia }).ToList());
                }
                return usuarios;
            });
        }
    }
}
