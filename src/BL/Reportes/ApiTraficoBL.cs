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

        private static object Rango(string fechaInicio, string fechaFin) =>
            new { desde = Fecha(fechaInicio) ?? new DateTime(1900, 1, 1), hasta = Fecha(fechaFin) ?? new DateTime(2999, 12, 31) };

        private static DateTime? Fecha(string texto) =>
            DateTime.TryParseExact(texto, new[] { "yyyy-MM-dd", "dd/MM/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var fecha) ? fecha : (DateTime?)null;
    }
}
