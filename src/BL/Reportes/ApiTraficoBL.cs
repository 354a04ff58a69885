using Dapper;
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

        // ---- Producción (Reportes/Produccion): presupuestos, facturación a clientes, facturas de proveedores, anticipos y legalizaciones. ----

        /// <summary>Cada presupuesto con su versión vigente, estado, valor externo (con impuestos), lo facturado y lo pendiente por facturar.</summary>
        private static readonly string PresupuestoSql = @"SELECT p.Id AS ""Presupuesto"", vv.VersionInterna AS ""VersionInterna"", vv.VersionExterna AS ""VersionExterna"", vv.Referencia AS ""Referencia"",
                e.NombreComercial AS ""Empresa"", c.NombreComercial AS ""Cliente"", ot.Codigo AS ""OrdenTrabajo"", ep.Nombre AS ""Estado"",
                to_char(p.FechaHoraCreacion, 'YYYY-MM-DD') AS ""FechaCreacion"", t.SubTotalExterno AS ""ValorSinImpuestos"", t.TotalCostoExterno AS ""ValorPresupuesto"",
                fa.Facturado AS ""Facturado"", t.TotalCostoExterno - fa.Facturado AS ""PendienteFacturar"", fa.Pagado AS ""Pagado""{0}
            FROM Presupuesto p JOIN " + BL.Produccion.PresupuestoBl.Vigente + @" vv ON vv.PresupuestoId = p.Id JOIN EstadoPresupuesto ep ON ep.Id = p.EstadoPresupuestoId
            JOIN Empresa e ON e.Id = p.EmpresaId JOIN Cliente c ON c.Id = p.ClienteId JOIN OrdenTrabajo ot ON ot.Id = p.OrdenTrabajoId,
            LATERAL (" + BL.Produccion.PresupuestoHistoricoBl.Rentabilidad + BL.Produccion.PresupuestoBl.Totales.Replace("{0}", "").Replace("@versionId", "vv.Id") + @") t) t,
            LATERAL (SELECT COALESCE(SUM(f.ValorFacturaSinIva + f.ValorIvaFactura), 0) AS Facturado,
                COALESCE(SUM((SELECT SUM(pg.ValorPagado) FROM FacturaPagoCliente pg WHERE pg.FacturaClienteId = f.Id AND pg.Estado = 1)), 0) AS Pagado
                FROM FacturaCliente f WHERE f.PresupuestoId = p.Id AND f.Estado = 1) fa ";

        private const string RangoPresupuesto = "WHERE CAST(p.FechaHoraCreacion AS date) BETWEEN @desde AND @hasta ORDER BY p.Id";

        /// <summary>Estado y valores de cada presupuesto creado en el rango.</summary>
        public Transaction ReporteEstadoPresupuesto<T>(string fechaInicio, string fechaFin) =>
            ConsultarLista<T>(string.Format(PresupuestoSql, "") + RangoPresupuesto, Rango(fechaInicio, fechaFin));

        /// <summary>Estado, valores y rentabilidad (costos internos, asociados, comisión, factoring) de cada presupuesto creado en el rango.</summary>
        public Transaction ReporteEstadoPresupuestoFinal<T>(string fechaInicio, string fechaFin) =>
            ConsultarLista<T>(string.Format(PresupuestoSql, @", t.TotalCostoInterno AS ""CostoInterno"", t.SubTotalAsociados AS ""CostoAsociados"", t.ValorComision AS ""Comision"",
                t.RentabilidadBruta AS ""RentabilidadBruta"", t.RentabilidadNeta AS ""RentabilidadNeta"", round(CAST(t.PorcentajeUtilidadComercial AS numeric), 2) AS ""PorcentajeUtilidadComercial""") + RangoPresupuesto,
                Rango(fechaInicio, fechaFin));

        /// <summary>Presupuestos de una orden de trabajo (por su código o su Id; sin ella, de todas).</summary>
        public Transaction ReporteEstadoOtPPTO<T>(string ot) =>
            ConsultarLista<T>(string.Format(PresupuestoSql, "") + "WHERE CAST(@ot AS text) IS NULL OR ot.Codigo = @ot OR CAST(ot.Id AS text) = @ot ORDER BY p.Id",
                new { ot = string.IsNullOrWhiteSpace(ot) ? null : ot.Trim() });

        /// <summary>Ítems y asociados (versión vigente) de los presupuestos creados en el rango, con su proveedor, costo interno y la orden que los ordenó.</summary>
        public Transaction ReporteEstadoPresupuestoProveedor<T>(string fechaInicio, string fechaFin) =>
            ConsultarLista<T>(@"SELECT p.Id AS ""Presupuesto"", v.Referencia AS ""Referencia"", ep.Nombre AS ""Estado"", i.Tipo AS ""Tipo"", i.Nombre AS ""Item"", pr.NombreComercial AS ""Proveedor"",
                    i.Costo AS ""CostoInterno"", COALESCE('OC ' || i.OrdenCompraId, 'OP ' || i.OrdenProduccionId) AS ""Orden"",
                    COALESCE(eoc.Nombre, eop.Nombre, 'Pendiente por ordenar') AS ""EstadoOrden""
                FROM Presupuesto p JOIN " + BL.Produccion.PresupuestoBl.Vigente + @" v ON v.PresupuestoId = p.Id JOIN EstadoPresupuesto ep ON ep.Id = p.EstadoPresupuestoId
                JOIN (SELECT PresupuestoVersionId, Orden, 0 AS Sub, 'Ítem' AS Tipo, Nombre, ProveedorId, CostoInterno AS Costo, OrdenCompraId, OrdenProduccionId FROM PresupuestoItemValor
                      UNION ALL SELECT it.PresupuestoVersionId, it.Orden, a.Orden, 'Asociado', a.Nombre, a.ProveedorId, a.Costo, a.OrdenCompraId, a.OrdenProduccionId
                      FROM PresupuestoItemAsociadoValor a JOIN PresupuestoItem it ON it.Id = a.PresupuestoItemId) i ON i.PresupuestoVersionId = v.Id
                LEFT JOIN Proveedor pr ON pr.Id = i.ProveedorId
                LEFT JOIN OrdenCompra oc ON oc.Id = i.OrdenCompraId LEFT JOIN EstadoOrdenCompra eoc ON eoc.Id = oc.EstadoOrdenCompraId
                LEFT JOIN OrdenProduccion op ON op.Id = i.OrdenProduccionId LEFT JOIN EstadoOrdenProduccion eop ON eop.Id = op.EstadoOrdenProduccionId
                WHERE CAST(p.FechaHoraCreacion AS date) BETWEEN @desde AND @hasta ORDER BY p.Id, i.Orden, i.Sub", Rango(fechaInicio, fechaFin));

        /// <summary>Ítems de una versión de un presupuesto, con los valores que ve el cliente (versión externa) o los internos (versión interna).</summary>
        private static Transaction ItemsVersion<T>(long idPpto, long version, bool interno) =>
            ConsultarLista<T>(@"SELECT p.Id AS ""Presupuesto"", v.VersionInterna AS ""VersionInterna"", v.VersionExterna AS ""VersionExterna"", v.Referencia AS ""Referencia"",
                    i.Orden AS ""Orden"", i.Grupo AS ""Grupo"", i.Nombre AS ""Item"", " + (interno
                    ? @"i.DescripcionInterna AS ""Descripcion"", pr.NombreComercial AS ""Proveedor"", i.Dias AS ""Dias"", i.Cantidad AS ""Cantidad"", i.ValorUnitarioInterno AS ""ValorUnitario"",
                    i.SubTotalInterno AS ""SubTotal"", i.CostoInterno AS ""Total"", i.TotalCostoAsociados AS ""CostoAsociados"""
                    : @"i.DescripcionExterna AS ""Descripcion"", i.Dias AS ""Dias"", i.Cantidad AS ""Cantidad"", i.ValorUnitarioExterno AS ""ValorUnitario"",
                    i.SubTotalExterno AS ""SubTotal"", i.CostoExterno AS ""Total""") + @"
                FROM Presupuesto p JOIN (SELECT DISTINCT ON (PresupuestoId) * FROM PresupuestoVersion WHERE PresupuestoId = @idPpto AND " + (interno ? "VersionInterna" : "VersionExterna") + @" = @version
                    ORDER BY PresupuestoId, Id DESC) v ON v.PresupuestoId = p.Id
                JOIN PresupuestoItemValor i ON i.PresupuestoVersionId = v.Id LEFT JOIN Proveedor pr ON pr.Id = i.ProveedorId ORDER BY i.Orden", new { idPpto, version });

        public Transaction ReportePPTOExternoProveedorFinal<T>(long idPpto, long version) => ItemsVersion<T>(idPpto, version, false);

        public Transaction ReportePPTOInternoFinal<T>(long idPpto, long version) => ItemsVersion<T>(idPpto, version, true);

        /// <summary>Ítems de todas las versiones de un presupuesto (o de una versión, por su Id).</summary>
        public Transaction ReporteHistoricoItems<T>(long? idPresupuesto, long? proPresupuestoVersion) =>
            ConsultarLista<T>(@"SELECT v.PresupuestoId AS ""Presupuesto"", v.Id AS ""PresupuestoVersionId"", v.VersionInterna AS ""VersionInterna"", v.VersionExterna AS ""VersionExterna"",
                    to_char(v.FechaHoraCreacion, 'YYYY-MM-DD HH24:MI') AS ""FechaVersion"", i.Orden AS ""Orden"", i.Nombre AS ""Item"", pr.NombreComercial AS ""Proveedor"",
                    i.CostoInterno AS ""CostoInterno"", i.CostoExterno AS ""CostoExterno""
                FROM PresupuestoVersion v JOIN PresupuestoItemValor i ON i.PresupuestoVersionId = v.Id LEFT JOIN Proveedor pr ON pr.Id = i.ProveedorId
                WHERE (CAST(@idPresupuesto AS bigint) IS NULL OR v.PresupuestoId = @idPresupuesto) AND (CAST(@proPresupuestoVersion AS bigint) IS NULL OR v.Id = @proPresupuestoVersion)
                ORDER BY v.PresupuestoId, v.Id, i.Orden", new { idPresupuesto, proPresupuestoVersion });

        /// <summary>Cada cambio guardado en el histórico de un presupuesto (de todos sin id): versión, encabezado, estado, usuario y fecha.</summary>
        public Transaction ReporteHistoricoPresupuesto<T>(long? idPresupuesto) =>
            ConsultarLista<T>(@"SELECT h.PresupuestoId AS ""Presupuesto"", h.VersionInterna AS ""VersionInterna"", h.VersionExterna AS ""VersionExterna"", h.Referencia AS ""Referencia"",
                    to_char(h.VigenciaInicial, 'YYYY-MM-DD') AS ""VigenciaInicial"", to_char(h.VigenciaFinal, 'YYYY-MM-DD') AS ""VigenciaFinal"", h.Observaciones AS ""Observaciones"",
                    e.Nombre AS ""Estado"", u.UserName AS ""Usuario"", to_char(h.FechaHora, 'YYYY-MM-DD HH24:MI') AS ""FechaHora""
                FROM PresupuestoHistorico h JOIN EstadoPresupuesto e ON e.Id = h.EstadoPresupuestoId JOIN Usuario u ON u.Id = h.UsuarioId
                WHERE CAST(@idPresupuesto AS bigint) IS NULL OR h.PresupuestoId = @idPresupuesto ORDER BY h.PresupuestoId, h.Id", new { idPresupuesto });

        /// <summary>Facturas registradas a clientes con su presupuesto, pagos, retenciones y saldo; {0} filtra.</summary>
        private const string FacturaClienteSql = @"SELECT f.Id AS ""Id"", f.NumeroFactura AS ""Factura"", to_char(f.FechaFactura, 'YYYY-MM-DD') AS ""FechaFactura"", p.Id AS ""Presupuesto"",
                e.NombreComercial AS ""Empresa"", c.NombreComercial AS ""Cliente"", ot.Codigo AS ""OrdenTrabajo"", f.ValorFacturaSinIva AS ""Valor"", f.ValorIvaFactura AS ""Iva"",
                f.ValorFacturaSinIva + f.ValorIvaFactura AS ""Total"", pg.Pagado AS ""Pagado"", pg.Retenciones AS ""Retenciones"",
                f.ValorFacturaSinIva + f.ValorIvaFactura - pg.Pagado - pg.Retenciones AS ""Saldo"", CURRENT_DATE - f.FechaFactura AS ""Dias""
            FROM FacturaCliente f JOIN Presupuesto p ON p.Id = f.PresupuestoId JOIN Empresa e ON e.Id = p.EmpresaId JOIN Cliente c ON c.Id = p.ClienteId
            JOIN OrdenTrabajo ot ON ot.Id = p.OrdenTrabajoId,
            LATERAL (SELECT COALESCE(SUM(ValorPagado), 0) AS Pagado, COALESCE(SUM(ValorRetencion), 0) AS Retenciones FROM FacturaPagoCliente WHERE FacturaClienteId = f.Id AND Estado = 1) pg
            WHERE f.Estado = 1 AND f.FechaFactura BETWEEN @desde AND @hasta {0} ORDER BY f.FechaFactura, f.Id";

        /// <summary>Facturas a clientes del rango.</summary>
        public Transaction ReporteFacturacion<T>(string fechaInicio, string fechaFin) => ConsultarLista<T>(string.Format(FacturaClienteSql, ""), Rango(fechaInicio, fechaFin));

        /// <summary>Facturas a clientes del rango de un cliente y de una empresa del grupo (cada filtro, por Id; vacío, todos).</summary>
        public Transaction ReporteFacturacionListado<T>(string fechaInicio, string fechaFin, string cliente, string grupo)
        {
            return ConsultarLista<T>(string.Format(FacturaClienteSql, "AND (CAST(@cliente AS bigint) IS NULL OR p.ClienteId = @cliente) AND (CAST(@grupo AS bigint) IS NULL OR p.EmpresaId = @grupo)"),
                Rango(fechaInicio, fechaFin, new { cliente = long.TryParse(cliente, out var c) ? c : (long?)null, grupo = long.TryParse(grupo, out var g) ? g : (long?)null }));
        }

        /// <summary>Facturas a clientes del rango con saldo por cobrar.</summary>
        public Transaction ReporteCuentasporCobrar<T>(string fechaInicio, string fechaFin) =>
            ConsultarLista<T>(string.Format(FacturaClienteSql, "AND f.ValorFacturaSinIva + f.ValorIvaFactura - pg.Pagado - pg.Retenciones > 0"), Rango(fechaInicio, fechaFin));

        private const string FacturacionAgrupada = @"SELECT {0}, COUNT(*) AS ""Facturas"", SUM(""Valor"") AS ""Valor"", SUM(""Iva"") AS ""Iva"", SUM(""Total"") AS ""Total"",
                SUM(""Pagado"") AS ""Pagado"", SUM(""Saldo"") AS ""Saldo"" FROM ({1}) f GROUP BY {2} ORDER BY {2}";

        /// <summary>Facturación del rango por mes y empresa.</summary>
        public Transaction ReporteFacturacionMes<T>(string fechaInicio, string fechaFin) =>
            ConsultarLista<T>(string.Format(FacturacionAgrupada, @"left(""FechaFactura"", 7) AS ""Mes"", ""Empresa""", string.Format(FacturaClienteSql, ""), "1, 2"), Rango(fechaInicio, fechaFin));

        /// <summary>Facturación del rango por cliente.</summary>
        public Transaction ReporteFacturacionCliente<T>(string fechaInicio, string fechaFin) =>
            ConsultarLista<T>(string.Format(FacturacionAgrupada, @"""Cliente""", string.Format(FacturaClienteSql, ""), "1"), Rango(fechaInicio, fechaFin));

        /// <summary>Uno a uno: cada presupuesto creado en el rango con su valor, lo facturado, lo pagado y lo pendiente por facturar.</summary>
        public Transaction ReporteFacturacionUnoAUno<T>(string fechaInicio, string fechaFin) => ReporteEstadoPresupuesto<T>(fechaInicio, fechaFin);

        /// <summary>Uno a uno con sus facturas: cada presupuesto (TPresupuesto) con la lista de sus facturas registradas (TFactura) en "Facturas".</summary>
        public Transaction ReporteFacturacionUnoAUnoObjet<TPresupuesto, TFactura>(string fechaInicio, string fechaFin) =>
            Ejecutar(c =>
            {
                // Cada presupuesto (TPresupuesto) y, aparte, su Id para buscar sus facturas.
                var presupuestos = Dapper.SqlMapper.Query<TPresupuesto, long, (TPresupuesto Datos, long Id)>(c,
                    @"SELECT x.*, x.""Presupuesto"" AS ""Id"" FROM (" + string.Format(PresupuestoSql, "") + RangoPresupuesto + ") x ORDER BY 1", (p, id) => (p, id),
                    Rango(fechaInicio, fechaFin), splitOn: "Id");
                var filas = new System.Collections.Generic.List<object>();
                foreach (var p in presupuestos)
                    filas.Add(new
                    {
                        Presupuesto = p.Datos,
                        Facturas = new System.Collections.Generic.List<TFactura>(Dapper.SqlMapper.Query<TFactura>(c, string.Format(FacturaClienteSql, "AND p.Id = @id"), Rango(null, null, new { id = p.Id })))
                    });
                return new Transaction { State = TransactionState.Ok, Result = filas };
            });

        /// <summary>Facturas de proveedores registradas sobre órdenes de compra, con el estado de la orden y su pago; {0} filtra.</summary>
        private const string FacturaProveedorSql = @"SELECT f.Id AS ""Id"", td.Nombre AS ""TipoDocumento"", f.NumeroDocumento AS ""Numero"", to_char(f.FechaDocumento, 'YYYY-MM-DD') AS ""FechaDocumento"",
                to_char(f.FechaVencimiento, 'YYYY-MM-DD') AS ""FechaVencimiento"", pr.NombreComercial AS ""Proveedor"", pr.Nit AS ""Nit"", o.Id AS ""OrdenCompra"", o.PresupuestoId AS ""Presupuesto"",
                e.NombreComercial AS ""Empresa"", c.NombreComercial AS ""Cliente"", f.ValorDocumento AS ""Valor"", f.ImpuestoDocumento AS ""Impuesto"", f.ValorTotalDocumento AS ""Total"",
                eo.Nombre AS ""EstadoOrden"", to_char(pg.FechaPago, 'YYYY-MM-DD') AS ""FechaPago"", pg.TotalPago AS ""TotalPago""
            FROM FacturaProveedor f JOIN FacturaTipoDocumento td ON td.Id = f.TipoDocumentoId JOIN OrdenCompra o ON o.Id = f.OrdenCompraId
            JOIN EstadoOrdenCompra eo ON eo.Id = o.EstadoOrdenCompraId JOIN Proveedor pr ON pr.Id = o.ProveedorId JOIN Presupuesto p ON p.Id = o.PresupuestoId
            JOIN Empresa e ON e.Id = p.EmpresaId JOIN Cliente c ON c.Id = p.ClienteId
            LEFT JOIN FacturaPagoProveedor pg ON pg.FacturaProveedorId = f.Id AND pg.Estado = 1
            WHERE f.Estado = 1 {0} ORDER BY f.FechaDocumento, f.Id";

        /// <summary>Facturas de proveedores del rango (fecha del documento).</summary>
        public Transaction ReporteFacturacionProveedor<T>(string fechaInicio, string fechaFin) =>
            ConsultarLista<T>(string.Format(FacturaProveedorSql, "AND f.FechaDocumento BETWEEN @desde AND @hasta"), Rango(fechaInicio, fechaFin));

        /// <summary>Facturas cuya orden espera la aprobación de la factura (Facturada pendiente por aprobar).</summary>
        public Transaction ReporteFacturasProveedorPendientesxAprobarFinal<T>() => ConsultarLista<T>(string.Format(FacturaProveedorSql, "AND o.EstadoOrdenCompraId = 3 AND pg.Id IS NULL"));

        /// <summary>Facturas pagadas (con pago vigente).</summary>
        public Transaction ReporteFacturasProveedorPagadasFinal<T>() => ConsultarLista<T>(string.Format(FacturaProveedorSql, "AND pg.Id IS NOT NULL"));

        /// <summary>Facturas aprobadas (orden Facturada) sin pago.</summary>
        public Transaction ReporteFacturasProveedorPendientesxPagarFinal<T>() => ConsultarLista<T>(string.Format(FacturaProveedorSql, "AND o.EstadoOrdenCompraId = 4 AND pg.Id IS NULL"));

        /// <summary>Todas las facturas sin pago, aprobadas o no.</summary>
        public Transaction ReporteFacturasProveedorPendientesxPagarTemporal<T>() => ConsultarLista<T>(string.Format(FacturaProveedorSql, "AND pg.Id IS NULL"));

        /// <summary>Órdenes de compra registradas cuya factura no ha llegado, con el costo de sus ítems y asociados.</summary>
        public Transaction ReporteFacturasProveedorPendientesxLlegarFinal<T>() =>
            ConsultarLista<T>(@"SELECT o.Id AS ""OrdenCompra"", o.PresupuestoId AS ""Presupuesto"", pr.NombreComercial AS ""Proveedor"", pr.Nit AS ""Nit"", e.NombreComercial AS ""Empresa"",
                    c.NombreComercial AS ""Cliente"", to_char(o.FechaEntrega, 'YYYY-MM-DD') AS ""FechaEntrega"", to_char(o.FechaRadicacion, 'YYYY-MM-DD') AS ""FechaRadicacion"", fp.Nombre AS ""FormaPago"",
                    COALESCE((SELECT SUM(CostoInterno) FROM PresupuestoItemValor WHERE OrdenCompraId = o.Id), 0)
                    + COALESCE((SELECT SUM(Costo) FROM PresupuestoItemAsociadoValor WHERE OrdenCompraId = o.Id), 0) AS ""Valor""
                FROM OrdenCompra o JOIN Proveedor pr ON pr.Id = o.ProveedorId JOIN FormaPagoOrden fp ON fp.Id = o.FormaPagoOrdenId JOIN Presupuesto p ON p.Id = o.PresupuestoId
                JOIN Empresa e ON e.Id = p.EmpresaId JOIN Cliente c ON c.Id = p.ClienteId
                WHERE o.EstadoOrdenCompraId = 1 AND NOT EXISTS (SELECT 1 FROM FacturaProveedor f WHERE f.OrdenCompraId = o.Id AND f.Estado = 1) ORDER BY o.FechaRadicacion, o.Id");

        /// <summary>Anticipos con lo pedido, lo desembolsado, su legalización vigente (última versión), lo legalizado y el saldo; {0} filtra.</summary>
        private const string AnticipoSql = @"SELECT a.Id AS ""Anticipo"", p.Id AS ""Presupuesto"", e.NombreComercial AS ""Empresa"", c.NombreComercial AS ""Cliente"", ot.Codigo AS ""OrdenTrabajo"",
                ta.Nombre AS ""TipoAnticipo"", u.UserName AS ""Solicitante"", to_char(a.FechaAnticipo, 'YYYY-MM-DD') AS ""FechaAnticipo"",
                to_char(a.FechaLegalizacionAnticipo, 'YYYY-MM-DD') AS ""FechaLegalizacion"", ea.Nombre AS ""EstadoAnticipo"",
                COALESCE((SELECT SUM(d.ValorAnticipo + d.ValorImpuestos) FROM AnticipoDetalle d WHERE d.AnticipoId = a.Id), 0) AS ""ValorAnticipo"",
                to_char(a.FechaDesembolso, 'YYYY-MM-DD') AS ""FechaDesembolso"", a.TotalDesembolsado AS ""Desembolsado"", el.Nombre AS ""EstadoLegalizacion"",
                COALESCE(l.Legalizado, 0) AS ""Legalizado"", a.TotalDesembolsado - COALESCE(l.Legalizado, 0) AS ""Saldo""
            FROM Anticipo a JOIN Presupuesto p ON p.Id = a.PresupuestoId JOIN Empresa e ON e.Id = p.EmpresaId JOIN Cliente c ON c.Id = p.ClienteId
            JOIN OrdenTrabajo ot ON ot.Id = p.OrdenTrabajoId JOIN TipoAnticipo ta ON ta.Id = a.TipoAnticipoId JOIN Usuario u ON u.Id = a.UsuarioId
            JOIN EstadoAnticipo ea ON ea.Id = a.EstadoAnticipoId
            LEFT JOIN LATERAL (SELECT l.EstadoLegalizacionId, (SELECT SUM(li.Total) FROM LegalizacionItem li WHERE li.LegalizacionId = l.Id AND li.Estado) AS Legalizado
                FROM Legalizacion l WHERE l.AnticipoId = a.Id ORDER BY l.Version DESC LIMIT 1) l ON true
            LEFT JOIN EstadoLegalizacion el ON el.Id = l.EstadoLegalizacionId
            {0} ORDER BY a.FechaAnticipo, a.Id";

        /// <summary>Todos los anticipos con su legalización.</summary>
        public Transaction ReporteAnticipoLegalizaciones<T>() => ConsultarLista<T>(string.Format(AnticipoSql, ""));

        /// <summary>Anticipos desembolsados (que esperan su legalización).</summary>
        public Transaction ReporteAnticipoLegalizacionesDesembolsado<T>() => ConsultarLista<T>(string.Format(AnticipoSql, "WHERE a.EstadoAnticipoId = 5"));

        /// <summary>Anticipos pedidos en el rango (fecha del anticipo) con su legalización.</summary>
        public Transaction ReporteAnticipoLegalizacionesObjet<T>(string fechaInicio, string fechaFin) =>
            ConsultarLista<T>(string.Format(AnticipoSql, "WHERE a.FechaAnticipo BETWEEN @desde AND @hasta"), Rango(fechaInicio, fechaFin));

        // ---- fin Producción ----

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

        /// <summary>
        /// Cada actividad del rango con su persona, empresa, cliente, orden de trabajo, presupuesto, tipo, horas y costo:
        /// Costo = Horas x CostoHora, CostoHora = CostoMensual del empleado (el de ReporteDetalleEmpleadoFinal: salario + beneficio no prestacional
        /// + bonos de alimentación + otros) / horas del horario laboral del mes de la actividad (IndicadorCorporativoBl.HorasHorario: días laborales
        /// del mes x horas diarias). El empleado es el contrato de la persona en la empresa de la actividad, o si no tiene, su contrato más reciente.
        /// </summary>
        public Transaction ReporteHorasHombreFinal<T>(string fechaInicio, string fechaFin) =>
            ConsultarLista<T>(@"SELECT to_char(a.Fecha, 'YYYY-MM-DD') AS ""Fecha"", to_char(a.Fecha, 'YYYY-MM') AS ""Mes"", p.PrimerNombre || ' ' || p.PrimerApellido AS ""Persona"",
                    e.NombreComercial AS ""Empresa"", COALESCE(c.NombreComercial, 'Agencia') AS ""Cliente"", ot.Codigo AS ""OrdenTrabajo"", CAST(a.PresupuestoId AS text) AS ""Presupuesto"",
                    ca.Nombre AS ""Categoria"", ta.Nombre AS ""TipoActividad"", round(x.Horas, 2) AS ""Horas"", round(em.Costo / hl.Horas, 2) AS ""CostoHora"", round(x.Horas * em.Costo / hl.Horas, 2) AS ""Costo""
                FROM Actividad a JOIN Usuario u ON u.Id = a.UsuarioId JOIN Persona p ON p.Id = u.PersonaId JOIN Empresa e ON e.Id = a.EmpresaId
                JOIN TipoActividad ta ON ta.Id = a.TipoActividadId JOIN CategoriaActividad ca ON ca.Id = ta.CategoriaId
                LEFT JOIN Cliente c ON c.Id = a.ClienteId LEFT JOIN OrdenTrabajo ot ON ot.Id = a.OrdenTrabajoId
                CROSS JOIN LATERAL (SELECT CAST(EXTRACT(EPOCH FROM a.HoraFin - a.HoraInicio) / 3600 AS numeric) AS Horas) x
                LEFT JOIN LATERAL (SELECT " + CostoMensual + @" AS Costo FROM Empleado em WHERE em.PersonaId = u.PersonaId ORDER BY em.EmpresaId = a.EmpresaId DESC, em.FechaIngreso DESC LIMIT 1) em ON true
                LEFT JOIN LATERAL (SELECT CAST(NULLIF(" + string.Format(BL.HorasHombre.IndicadorCorporativoBl.HorasHorario, "date_trunc('month', a.Fecha)", "date_trunc('month', a.Fecha) + interval '1 month - 1 day'") + @", 0) AS numeric) AS Horas
                    FROM HorarioLaboral h WHERE h.Id = 1) hl ON true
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

        /// <summary>Costo mensual del empleado em: salario + beneficio no prestacional + bonos de alimentación + otros.</summary>
        private const string CostoMensual = "em.ValorSalario + COALESCE(em.ValorBeneficioPrestacional, 0) + COALESCE(em.BonosAlimentacion, 0) + COALESCE(em.Otros, 0)";

        private const string EmpleadosSql = @"SELECT em.Id AS ""Id"", e.NombreComercial AS ""Empresa"", p.PrimerNombre || ' ' || p.PrimerApellido AS ""Empleado"", p.Documento AS ""Documento"",
                un.Nombre AS ""UnidadNegocio"", a.Nombre AS ""Area"", c.Nombre AS ""Cargo"", tc.Nombre AS ""TipoContrato"", to_char(em.FechaIngreso, 'YYYY-MM-DD') AS ""FechaIngreso"",
                to_char(em.FechaRetiro, 'YYYY-MM-DD') AS ""FechaRetiro"", em.MotivoRetiro AS ""MotivoRetiro"", eps.Nombre AS ""EPS"", arl.Nombre AS ""ARL"", cc.Nombre AS ""CajaDeCompensacion"",
                ep.Nombre AS ""FondoDePension"", ec.Nombre AS ""Cesantias"", em.ValorSalario AS ""Salario"",
                " + CostoMensual + @" AS ""CostoMensual""
            FROM Empleado em JOIN Empresa e ON e.Id = em.EmpresaId JOIN Persona p ON p.Id = em.PersonaId JOIN UnidadNegocio un ON un.Id = em.UnidadNegocioId
            JOIN Area a ON a.Id = em.AreaId JOIN Cargo c ON c.Id = em.CargoId JOIN TipoContrato tc ON tc.Id = em.TipoContratoId
            LEFT JOIN EntidadSalud eps ON eps.Id = em.EntidadSaludId LEFT JOIN ARL arl ON arl.Id = em.ARLId LEFT JOIN CajaCompensacion cc ON cc.Id = em.CajaCompensacionId
            LEFT JOIN EntidadPension ep ON ep.Id = em.EntidadPensionId LEFT JOIN EntidadCesantia ec ON ec.Id = em.EntidadCesantiaId";

        /// <summary>Costo mensual de los empleados activos por empresa (lo que el presupuesto general toma como nómina).</summary>
        public Transaction EmpleadosPreGen<T>() =>
            ConsultarLista<T>(@"SELECT e.Id AS ""EmpresaId"", e.NombreComercial AS ""Empresa"", COUNT(*) AS ""Empleados"",
                    SUM(" + CostoMensual + @") AS ""CostoMensual""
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
            LEFT JOIN ClienteProducto cp ON cp.Id = ot.ProductoId JOIN Usuario ud ON ud.Id = ot.DirectorId JOIN Persona pd ON pd.Id = ud.PersonaId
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
                Rango(fechaInicio, fechaFin, new { tipo }));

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

        /// <summary>@desde y @hasta (sin fecha, el rango queda abierto), con los demás parámetros de la consulta.</summary>
        private static DynamicParameters Rango(string fechaInicio, string fechaFin, object otros = null)
        {
            var parametros = new DynamicParameters(otros);
            parametros.Add("desde", Fecha(fechaInicio) ?? new DateTime(1900, 1, 1));
            parametros.Add("hasta", Fecha(fechaFin) ?? new DateTime(2999, 12, 31));
            return parametros;
        }

        private static DateTime? Fecha(string texto) =>
            DateTime.TryParseExact(texto, new[] { "yyyy-MM-dd", "dd/MM/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var fecha) ? fecha : (DateTime?)null;
    }
}
