using PPE.Utils;
using System;
using System.Globalization;

namespace BL.Reportes
{
    /// <summary>
    /// Datos de los reportes (columnas entre comillas: las filas van tal cual al JSON): cada método responde las filas que la página del reporte agrupa y muestra.
    /// Las fechas llegan como yyyy-MM-dd (o dd/MM/yyyy); sin fecha, el rango queda abierto.
    /// </summary>
    public class ApiTraficoBL : BaseBl
    {
        public ApiTraficoBL(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Resumen de un área en el rango: 1 gestión, 2 tráfico, 3 producción, 4 horas hombre (Nombre y Valor por fila).</summary>
        public Transaction ReporteGeneral<T>(int id, string fechaInicio, string fechaFin)
        {
            var consultas = new[]
            {
                @"SELECT 'Empresas' AS ""Nombre"", COUNT(*) AS ""Valor"" FROM Empresa WHERE Estado UNION ALL SELECT 'Clientes', COUNT(*) FROM Cliente WHERE Estado
                  UNION ALL SELECT 'Proveedores', COUNT(*) FROM Proveedor WHERE Estado UNION ALL SELECT 'Usuarios', COUNT(*) FROM Usuario WHERE Estado",
                @"SELECT CASE EstadoId WHEN 1 THEN 'Órdenes de trabajo abiertas' WHEN 2 THEN 'Órdenes de trabajo cerradas' ELSE 'Órdenes de trabajo trasladadas' END AS ""Nombre"",
                  COUNT(*) AS ""Valor"" FROM OrdenTrabajo WHERE CAST(FechaHoraCreacion AS date) BETWEEN @desde AND @hasta GROUP BY EstadoId",
                @"SELECT e.Nombre AS ""Nombre"", COUNT(*) AS ""Valor"" FROM Presupuesto p JOIN EstadoPresupuesto e ON e.Id = p.EstadoPresupuestoId
                  WHERE CAST(p.FechaHoraCreacion AS date) BETWEEN @desde AND @hasta GROUP BY e.Id, e.Nombre",
                @"SELECT 'Horas registradas' AS ""Nombre"", COALESCE(SUM(EXTRACT(EPOCH FROM HoraFin - HoraInicio)) / 3600, 0) AS ""Valor"" FROM Actividad WHERE Fecha BETWEEN @desde AND @hasta"
            };
            if (id < 1 || id > consultas.Length)
                return new Transaction { Message = "El reporte no existe." };
            return ConsultarLista<T>(consultas[id - 1] + " ORDER BY 1", Rango(fechaInicio, fechaFin));
        }

        /// <summary>Cada actividad del rango con su persona, empresa, cliente, orden de trabajo, presupuesto, tipo y horas.</summary>
        public Transaction ReporteHorasHombreFinal<T>(string fechaInicio, string fechaFin) =>
            ConsultarLista<T>(@"SELECT to_char(a.Fecha, 'YYYY-MM-DD') AS ""Fecha"", to_char(a.Fecha, 'YYYY-MM') AS ""Mes"", p.PrimerNombre || ' ' || p.PrimerApellido AS ""Persona"",
                    e.NombreComercial AS ""Empresa"", COALESCE(c.NombreComercial, 'Agencia') AS ""Cliente"", ot.Codigo AS ""OrdenTrabajo"", CAST(a.PresupuestoId AS text) AS ""Presupuesto"",
                    ca.Nombre AS ""Categoria"", ta.Nombre AS ""TipoActividad"", round(CAST(EXTRACT(EPOCH FROM a.HoraFin - a.HoraInicio) / 3600 AS numeric), 2) AS ""Horas""
                FROM Actividad a JOIN Usuario u ON u.Id = a.UsuarioId JOIN Persona p ON p.Id = u.PersonaId JOIN Empresa e ON e.Id = a.EmpresaId
                JOIN TipoActividad ta ON ta.Id = a.TipoActividadId JOIN CategoriaActividad ca ON ca.Id = ta.CategoriaId
                LEFT JOIN Cliente c ON c.Id = a.ClienteId LEFT JOIN OrdenTrabajo ot ON ot.Id = a.OrdenTrabajoId
                WHERE a.Fecha BETWEEN @desde AND @hasta ORDER BY a.Fecha, a.HoraInicio", Rango(fechaInicio, fechaFin));

        // Gestión: listas de filtros y reportes de empresas, clientes, proveedores, usuarios, empleados y presupuesto general.
        public Transaction Empresas<T>() => ConsultarLista<T>(@"SELECT Id AS ""Id"", NombreComercial AS ""Nombre"" FROM Empresa WHERE Estado ORDER BY NombreComercial");

        public Transaction Clientes<T>() => ConsultarLista<T>(@"SELECT Id AS ""Id"", NombreComercial AS ""Nombre"" FROM Cliente WHERE Estado ORDER BY NombreComercial");

        public Transaction Usuarios<T>() => ConsultarLista<T>(@"SELECT u.Id AS ""Id"", p.PrimerNombre || ' ' || p.PrimerApellido AS ""Nombre"" FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId WHERE u.Estado ORDER BY 2");

        public Transaction Productos<T>(long idCliente) =>
            ConsultarLista<T>(@"SELECT Id AS ""Id"", Nombre AS ""Nombre"" FROM ClienteProducto WHERE ClienteId = @idCliente AND Estado ORDER BY Nombre", new { idCliente });

        public Transaction EstadoPresupuesto<T>() => ConsultarLista<T>(@"SELECT Id AS ""Id"", Nombre AS ""Nombre"" FROM EstadoPresupuesto ORDER BY Id");

        /// <summary>Cada estado de presupuesto con cuántos presupuestos están en él.</summary>
        public Transaction Estadostodos<T>() =>
            ConsultarLista<T>(@"SELECT e.Id AS ""Id"", e.Nombre AS ""Nombre"", COUNT(p.Id) AS ""Presupuestos"" FROM EstadoPresupuesto e LEFT JOIN Presupuesto p ON p.EstadoPresupuestoId = e.Id GROUP BY e.Id, e.Nombre ORDER BY e.Id");

        /// <summary>Empleados con su empresa, cargo, contrato, afiliaciones (EPS, ARL, caja, pensión, cesantías) y costo mensual.</summary>
        public Transaction ReporteDetalleEmpleadoFinal<T>() => ConsultarLista<T>(EmpleadosSql + " WHERE em.Estado AND em.FechaRetiro IS NULL ORDER BY 2, 3");

        /// <summary>Empleados retirados, con fecha y motivo.</summary>
        public Transaction ReportePersonalDown<T>() => ConsultarLista<T>(EmpleadosSql + " WHERE NOT em.Estado OR em.FechaRetiro IS NOT NULL ORDER BY 2, 3");

        private const string EmpleadosSql = @"SELECT em.Id AS ""Id"", e.NombreComercial AS ""Empresa"", p.PrimerNombre || ' ' || p.PrimerApellido AS ""Empleado"", p.Documento AS ""Documento"",
                un.Nombre AS ""UnidadNegocio"", a.Nombre AS ""Area"", c.Nombre AS ""Cargo"", tc.Nombre AS ""TipoContrato"", to_char(em.FechaIngreso, 'YYYY-MM-DD') AS ""FechaIngreso"",
                to_char(em.FechaRetiro, 'YYYY-MM-DD') AS ""FechaRetiro"", em.MotivoRetiro AS ""MotivoRetiro"", eps.Nombre AS ""EPS"", arl.Nombre AS ""ARL"", cc.Nombre AS ""CajaDeCompensacion"",
                ep.Nombre AS ""FondoDePension"", ec.Nombre AS ""Cesantias"", em.ValorSalario AS ""Salario"",
                em.ValorSalario + COALESCE(em.ValorBeneficioPrestacional, 0) + COALESCE(em.BonosAlimentacion, 0) + COALESCE(em.Otros, 0) AS ""CostoMensual""
            FROM Empleado em JOIN Empresa e ON e.Id = em.EmpresaId JOIN Persona p ON p.Id = em.PersonaId JOIN UnidadNegocio un ON un.Id = em.UnidadNegocioId
            JOIN Area a ON a.Id = em.AreaId JOIN Cargo c ON c.Id = em.CargoId JOIN TipoContrato tc ON tc.Id = em.TipoContratoId
            LEFT JOIN EntidadSalud eps ON eps.Id = em.EntidadSaludId LEFT JOIN ARL arl ON arl.Id = em.ARLId LEFT JOIN CajaCompensacion cc ON cc.Id = em.CajaCompensacionId
            LEFT JOIN EntidadPension ep ON ep.Id = em.EntidadPensionId LEFT JOIN EntidadCesantia ec ON ec.Id = em.EntidadCesantiaId";

        /// <summary>Costo mensual de los empleados activos por empresa (lo que el presupuesto general toma como nómina).</summary>
        public Transaction EmpleadosPreGen<T>() =>
            ConsultarLista<T>(@"SELECT e.Id AS ""EmpresaId"", e.NombreComercial AS ""Empresa"", COUNT(*) AS ""Empleados"",
                    SUM(em.ValorSalario + COALESCE(em.ValorBeneficioPrestacional, 0) + COALESCE(em.BonosAlimentacion, 0) + COALESCE(em.Otros, 0)) AS ""CostoMensual""
                FROM Empleado em JOIN Empresa e ON e.Id = em.EmpresaId WHERE em.Estado AND em.FechaRetiro IS NULL GROUP BY e.Id, e.NombreComercial ORDER BY 2");

        /// <summary>Cada empresa con cada cliente que atiende (EmpresaCliente).</summary>
        public Transaction ReporteEmpresaClienteFinal<T>() =>
            ConsultarLista<T>(@"SELECT e.NombreComercial AS ""Empresa"", c.NombreComercial AS ""Cliente"", c.Nit AS ""Nit"", ec.Identificador AS ""Identificador"",
                    CASE WHEN ec.Estado THEN 'Activo' ELSE 'Inactivo' END AS ""Estado""
                FROM EmpresaCliente ec JOIN Empresa e ON e.Id = ec.EmpresaId JOIN Cliente c ON c.Id = ec.ClienteId ORDER BY 1, 2");

        public Transaction ReporteProveedorFinal<T>() => ReporteProveedoresApi<T>();

        public Transaction ReporteProveedoresApi<T>() =>
            ConsultarLista<T>(@"SELECT pr.Id AS ""Id"", pr.NombreComercial AS ""NombreComercial"", pr.NombreLegal AS ""NombreLegal"", pr.Nit AS ""Nit"", ci.Nombre AS ""Ciudad"",
                    pr.Direccion AS ""Direccion"", pr.Telefono AS ""Telefono"", pr.Correo AS ""Correo"", CASE WHEN pr.Estado THEN 'Activo' ELSE 'Inactivo' END AS ""Estado""
                FROM Proveedor pr JOIN Ciudad ci ON ci.Id = pr.ParCiudadId ORDER BY pr.NombreComercial");

        public Transaction ReporteClientesApi<T>() =>
            ConsultarLista<T>(@"SELECT c.Id AS ""Id"", c.NombreComercial AS ""NombreComercial"", c.NombreLegal AS ""NombreLegal"", c.Nit AS ""Nit"", ci.Nombre AS ""Ciudad"",
                    c.Direccion AS ""Direccion"", c.Telefonos AS ""Telefonos"", c.CorreoContacto AS ""Correo"", CASE WHEN c.Estado THEN 'Activo' ELSE 'Inactivo' END AS ""Estado""
                FROM Cliente c JOIN Ciudad ci ON ci.Id = c.CiudadId ORDER BY c.NombreComercial");

        public Transaction ReporteUsuariosApi<T>() =>
            ConsultarLista<T>(@"SELECT u.Id AS ""Id"", u.UserName AS ""Usuario"", p.PrimerNombre || ' ' || p.PrimerApellido AS ""Nombre"", p.Correo AS ""Correo"", r.Nombre AS ""Rol"",
                    CASE WHEN u.Estado THEN 'Activo' ELSE 'Inactivo' END AS ""Estado""
                FROM Usuario u JOIN Persona p ON p.Id = u.PersonaId JOIN Rol r ON r.Id = u.RolId ORDER BY u.UserName");

        /// <summary>Cada ítem de cada presupuesto general: empresa, año, grupo, ítem, valor mensual y anual.</summary>
        public Transaction ReportePresupuestoGeneralFinal<T>() => ListadoGruposPGeneral<T>(null, true);

        /// <summary>Total mensual y anual de cada presupuesto general.</summary>
        public Transaction ReportePptoGeneralFinal<T>() =>
            ConsultarLista<T>(@"SELECT pg.Id AS ""Id"", e.NombreComercial AS ""Empresa"", pg.Anio AS ""Anio"", COALESCE(SUM(d.ValorMes), 0) AS ""ValorMes"", COALESCE(SUM(d.ValorMes), 0) * 12 AS ""ValorAnio""
                FROM PresupuestoGeneral pg JOIN Empresa e ON e.Id = pg.EmpresaId LEFT JOIN PresupuestoGeneralDetalle d ON d.PresupuestoGeneralId = pg.Id
                GROUP BY pg.Id, e.NombreComercial, pg.Anio ORDER BY pg.Anio DESC, 2");

        public Transaction ListadoPresupuestosGeneral<T>() =>
            ConsultarLista<T>(@"SELECT pg.Id AS ""Id"", e.NombreComercial || ' ' || pg.Anio AS ""Nombre"" FROM PresupuestoGeneral pg JOIN Empresa e ON e.Id = pg.EmpresaId ORDER BY pg.Anio DESC, e.NombreComercial");

        /// <summary>Valor mensual y anual de cada grupo (o, con porItem, de cada ítem) de un presupuesto general (de todos sin id).</summary>
        public Transaction ListadoGruposPGeneral<T>(long? idPresupuestoG, bool porItem = false) =>
            ConsultarLista<T>(@"SELECT pg.Id AS ""PresupuestoGeneralId"", e.NombreComercial AS ""Empresa"", pg.Anio AS ""Anio"", g.Tipo AS ""Tipo"", g.Nombre AS ""Grupo"", "
                + (porItem ? @"i.Nombre" : "CAST(COUNT(*) AS text)") + @" AS """ + (porItem ? "Item" : "Items") + @""", SUM(d.ValorMes) AS ""ValorMes"", SUM(d.ValorMes) * 12 AS ""ValorAnio""
                FROM PresupuestoGeneral pg JOIN Empresa e ON e.Id = pg.EmpresaId JOIN PresupuestoGeneralDetalle d ON d.PresupuestoGeneralId = pg.Id
                JOIN PresupuestoGeneralItem i ON i.Id = d.ItemId JOIN PresupuestoGeneralGrupo g ON g.Id = i.GrupoId
                WHERE CAST(@id AS bigint) IS NULL OR pg.Id = @id GROUP BY pg.Id, e.NombreComercial, pg.Anio, g.Id, g.Tipo, g.Nombre" + (porItem ? ", i.Id, i.Nombre" : "") + " ORDER BY pg.Id, g.Id", new { id = idPresupuestoG });

        // Tráfico (Reportes/Trafico): órdenes de trabajo, tareas, artes finales y solicitudes de tráfico del rango de creación.
        private const string OrdenesSql = @"SELECT ot.Id AS ""Id"", ot.Codigo AS ""OrdenTrabajo"", e.NombreComercial AS ""Empresa"", un.Nombre AS ""UnidadNegocio"", c.NombreComercial AS ""Cliente"",
                cp.Nombre AS ""Producto"", ot.Referencia AS ""Referencia"", pd.PrimerNombre || ' ' || pd.PrimerApellido AS ""Director"", pe.PrimerNombre || ' ' || pe.PrimerApellido AS ""Ejecutivo"",
                CASE ot.EstadoId WHEN 1 THEN 'Abierta' WHEN 2 THEN 'Cerrada' ELSE 'Trasladada' END AS ""Estado"", CASE WHEN ot.Bloqueo = 1 THEN 'Sí' ELSE 'No' END AS ""Bloqueada"",
                to_char(ot.FechaHoraCreacion, 'YYYY-MM-DD') AS ""FechaCreacion"", ot.DirectorId AS ""DirectorId"", ot.EjecutivoId AS ""EjecutivoId"", ot.UsuarioCreacionId AS ""UsuarioCreacionId""
            FROM OrdenTrabajo ot JOIN Empresa e ON e.Id = ot.EmpresaId JOIN UnidadNegocio un ON un.Id = ot.UnidadNegocioId JOIN Cliente c ON c.Id = ot.ClienteId
            JOIN ClienteProducto cp ON cp.Id = ot.ProductoId JOIN Usuario ud ON ud.Id = ot.DirectorId JOIN Persona pd ON pd.Id = ud.PersonaId
            JOIN Usuario ue ON ue.Id = ot.EjecutivoId JOIN Persona pe ON pe.Id = ue.PersonaId";

        private const string TareasSql = @"SELECT t.Id AS ""Id"", t.Numero AS ""Tarea"", ot.Codigo AS ""OrdenTrabajo"", c.NombreComercial AS ""Cliente"", d.Nombre AS ""Departamento"", tt.Nombre AS ""Tipo"",
                t.Titulo AS ""Titulo"", to_char(t.FechaHoraCreacion, 'YYYY-MM-DD') AS ""FechaCreacion"", to_char(t.FechaEntrega, 'YYYY-MM-DD') AS ""FechaEntrega"",
                CASE t.EstadoId WHEN 1 THEN 'Pendiente' WHEN 2 THEN 'Contestada' WHEN 3 THEN 'Cancelada' ELSE 'Finalizada' END AS ""Estado"",
                (SELECT string_agg(p.PrimerNombre || ' ' || p.PrimerApellido, ', ' ORDER BY p.PrimerNombre) FROM TareaUsuario tu JOIN Usuario u ON u.Id = tu.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                    WHERE tu.TareaId = t.Id AND tu.TipoAsignacionId = 1) AS ""Directores"",
                (SELECT string_agg(p.PrimerNombre || ' ' || p.PrimerApellido, ', ' ORDER BY p.PrimerNombre) FROM TareaUsuario tu JOIN Usuario u ON u.Id = tu.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                    WHERE tu.TareaId = t.Id AND tu.TipoAsignacionId = 2) AS ""Asignados""
            FROM Tarea t JOIN OrdenTrabajo ot ON ot.Id = t.OrdenTrabajoId JOIN Cliente c ON c.Id = ot.ClienteId
            JOIN DepartamentoTrafico d ON d.Id = t.DepartamentoTraficoId JOIN TipoTareaTrafico tt ON tt.Id = t.TipoId";

        /// <summary>Órdenes de trabajo creadas en el rango, con sus tareas (pendientes) y sus presupuestos con los estados en que están.</summary>
        public Transaction ReporteOT<T>(string fechaInicio, string fechaFin) =>
            ConsultarLista<T>(OrdenesSql.Replace(@" FROM OrdenTrabajo ot", @", (SELECT COUNT(*) FROM Tarea t WHERE t.OrdenTrabajoId = ot.Id) AS ""Tareas"",
                    (SELECT COUNT(*) FROM Tarea t WHERE t.OrdenTrabajoId = ot.Id AND t.EstadoId = 1) AS ""TareasPendientes"",
                    (SELECT COUNT(*) FROM Presupuesto p WHERE p.OrdenTrabajoId = ot.Id) AS ""Presupuestos"",
                    (SELECT string_agg(DISTINCT ep.Nombre, ', ') FROM Presupuesto p JOIN EstadoPresupuesto ep ON ep.Id = p.EstadoPresupuestoId WHERE p.OrdenTrabajoId = ot.Id) AS ""EstadosPresupuesto""
                FROM OrdenTrabajo ot") + " WHERE CAST(ot.FechaHoraCreacion AS date) BETWEEN @desde AND @hasta ORDER BY ot.Codigo", Rango(fechaInicio, fechaFin));

        /// <summary>Órdenes de trabajo bloqueadas, creadas en el rango.</summary>
        public Transaction ReporteOtBloqueo<T>(string fechaInicio, string fechaFin) =>
            ConsultarLista<T>(OrdenesSql + " WHERE ot.Bloqueo = 1 AND CAST(ot.FechaHoraCreacion AS date) BETWEEN @desde AND @hasta ORDER BY ot.Codigo", Rango(fechaInicio, fechaFin));

        /// <summary>Cierres de órdenes de trabajo del rango, con la razón (tipo 0) y la justificación.</summary>
        public Transaction ReporteOtBloqueoR<T>(string fechaInicio, string fechaFin) => CambiosEstado<T>(0, fechaInicio, fechaFin);

        /// <summary>Reaperturas de órdenes de trabajo del rango, con la razón (tipo 1) y la justificación.</summary>
        public Transaction ReporteOtBloqueoRR<T>(string fechaInicio, string fechaFin) => CambiosEstado<T>(1, fechaInicio, fechaFin);

        private static Transaction CambiosEstado<T>(int tipo, string fechaInicio, string fechaFin) =>
            ConsultarLista<T>(OrdenesSql.Replace(@" FROM OrdenTrabajo ot", @", r.Nombre AS ""Razon"", ce.Justificacion AS ""Justificacion"", to_char(ce.FechaHora, 'YYYY-MM-DD HH24:MI') AS ""FechaCambio"",
                    pu.PrimerNombre || ' ' || pu.PrimerApellido AS ""UsuarioCambio""
                FROM OrdenTrabajoCambioEstado ce JOIN OrdenTrabajoRazon r ON r.Id = ce.RazonId JOIN Usuario uu ON uu.Id = ce.UsuarioId JOIN Persona pu ON pu.Id = uu.PersonaId
                JOIN OrdenTrabajo ot ON ot.Id = ce.OrdenTrabajoId") + " WHERE r.Tipo = @tipo AND CAST(ce.FechaHora AS date) BETWEEN @desde AND @hasta ORDER BY ce.FechaHora",
                new { tipo, desde = Fecha(fechaInicio) ?? new DateTime(1900, 1, 1), hasta = Fecha(fechaFin) ?? new DateTime(2999, 12, 31) });

        /// <summary>Tareas de una orden de trabajo (por código o Id; sin ella, todas), con sus directores y asignados.</summary>
        public Transaction ReporteTareaXOt<T>(string ot) =>
            ConsultarLista<T>(TareasSql + " WHERE CAST(@ot AS text) IS NULL OR lower(ot.Codigo) = lower(@ot) OR CAST(ot.Id AS text) = @ot ORDER BY t.FechaEntrega, t.Id",
                new { ot = string.IsNullOrWhiteSpace(ot) ? null : ot.Trim() });

        /// <summary>Piezas de arte (artes finales) de las tareas creadas en el rango, con su cantidad.</summary>
        public Transaction ReporteArtesFinales<T>(string fechaInicio, string fechaFin) =>
            ConsultarLista<T>(TareasSql.Replace(@" FROM Tarea t", @", pa.Nombre AS ""PiezaArte"", tp.Cantidad AS ""Cantidad"" FROM Tarea t JOIN TareaPiezaArte tp ON tp.TareaId = t.Id JOIN PiezaArte pa ON pa.Id = tp.PiezaArteId")
                + " WHERE CAST(t.FechaHoraCreacion AS date) BETWEEN @desde AND @hasta ORDER BY t.Id, pa.Nombre", Rango(fechaInicio, fechaFin));

        /// <summary>Solicitudes de tráfico (del cliente y pendientes) creadas en el rango, con sus responsables y su último status.</summary>
        public Transaction ReporteTraficoFinal<T>(string fechaInicio, string fechaFin) =>
            ConsultarLista<T>(@"SELECT s.Id AS ""Id"", CASE s.Tipo WHEN 'C' THEN 'Cliente' ELSE 'Pendiente' END AS ""Tipo"", d.Nombre AS ""Departamento"", g.Nombre AS ""Grupo"",
                    s.Titulo AS ""Titulo"", se.Nombre AS ""Estado"", to_char(s.FechaEntrega, 'YYYY-MM-DD') AS ""FechaEntrega"", to_char(s.FechaCreacion, 'YYYY-MM-DD') AS ""FechaCreacion"",
                    p.PrimerNombre || ' ' || p.PrimerApellido AS ""Solicitante"",
                    (SELECT string_agg(pr.PrimerNombre || ' ' || pr.PrimerApellido, ', ' ORDER BY pr.PrimerNombre) FROM SolicitudResponsable r JOIN Persona pr ON pr.Id = r.PersonaId WHERE r.SolicitudId = s.Id) AS ""Responsables"",
                    (SELECT st.Status FROM SolicitudStatus st WHERE st.SolicitudId = s.Id ORDER BY st.Id DESC LIMIT 1) AS ""UltimoStatus""
                FROM Solicitud s JOIN DepartamentoTrafico d ON d.Id = s.DepartamentoTraficoId LEFT JOIN SolicitudGrupo g ON g.Id = s.GrupoId
                JOIN SolicitudEstado se ON se.Id = s.EstadoId JOIN Usuario u ON u.Id = s.UsuarioId JOIN Persona p ON p.Id = u.PersonaId
                WHERE CAST(s.FechaCreacion AS date) BETWEEN @desde AND @hasta ORDER BY s.Id", Rango(fechaInicio, fechaFin));

        private static object Rango(string fechaInicio, string fechaFin) =>
            new { desde = Fecha(fechaInicio) ?? new DateTime(1900, 1, 1), hasta = Fecha(fechaFin) ?? new DateTime(2999, 12, 31) };

        private static DateTime? Fecha(string texto) =>
            DateTime.TryParseExact(texto, new[] { "yyyy-MM-dd", "dd/MM/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var fecha) ? fecha : (DateTime?)null;
    }
}
