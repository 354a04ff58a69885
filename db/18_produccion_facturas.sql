-- Producción: facturas a clientes (sobre un presupuesto) y sus pagos.
-- Estado de una factura o un pago: 1 Registrada, 2 Cancelada.
CREATE TABLE FacturaCliente (
    Id bigserial PRIMARY KEY,
    PresupuestoId bigint NOT NULL REFERENCES Presupuesto (Id),
    NumeroFactura varchar(45) NOT NULL,
    FechaFactura date NOT NULL,
    ValorFacturaSinIva numeric(18, 2) NOT NULL,
    ImpuestoId bigint REFERENCES Impuesto (Id),
    ValorIvaFactura numeric(18, 2) NOT NULL DEFAULT 0,
    Archivo varchar(300),
    Estado int NOT NULL DEFAULT 1,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHoraRegistro timestamp NOT NULL DEFAULT now(),
    UsuarioRechazoId bigint REFERENCES Usuario (Id),
    FechaHoraRechazo timestamp
);
CREATE UNIQUE INDEX FacturaCliente_Numero ON FacturaCliente (lower(NumeroFactura)) WHERE Estado = 1;

CREATE TABLE FacturaPagoClienteTipo (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
INSERT INTO FacturaPagoClienteTipo (Nombre) VALUES ('Transferencia'), ('Cheque'), ('Consignación'), ('Efectivo');

CREATE TABLE FacturaPagoCliente (
    Id bigserial PRIMARY KEY,
    FacturaClienteId bigint NOT NULL REFERENCES FacturaCliente (Id),
    TipoPagoId bigint NOT NULL REFERENCES FacturaPagoClienteTipo (Id),
    ValorPagado numeric(18, 2) NOT NULL,
    ImpuestoId bigint REFERENCES Impuesto (Id),
    ValorRetencion numeric(18, 2) NOT NULL DEFAULT 0,
    FechaPago date NOT NULL,
    Estado int NOT NULL DEFAULT 1,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHoraRegistro timestamp NOT NULL DEFAULT now()
);

-- Facturas (u otros documentos) de los proveedores sobre una orden de compra, con sus adjuntos.
-- Estado: 1 Registrada (la orden queda Facturada pendiente por aprobar), 2 Cancelada.
CREATE TABLE FacturaTipoDocumento (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
INSERT INTO FacturaTipoDocumento (Nombre) VALUES ('Factura'), ('Cuenta de cobro'), ('Documento equivalente');

CREATE TABLE FacturaProveedor (
    Id bigserial PRIMARY KEY,
    OrdenCompraId bigint NOT NULL REFERENCES OrdenCompra (Id),
    TipoDocumentoId bigint NOT NULL REFERENCES FacturaTipoDocumento (Id),
    NumeroDocumento bigint NOT NULL,
    FechaDocumento date NOT NULL,
    FechaVencimiento date NOT NULL,
    ValorDocumento numeric(18, 2) NOT NULL DEFAULT 0,
    ImpuestoDocumento numeric(18, 2) NOT NULL DEFAULT 0,
    ValorTotalDocumento numeric(18, 2) NOT NULL DEFAULT 0,
    Volumen real NOT NULL DEFAULT 0,
    Observacion varchar(1000),
    AdjuntoComprimido varchar(500),
    Estado int NOT NULL DEFAULT 1,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHoraRegistro timestamp NOT NULL DEFAULT now()
);
CREATE UNIQUE INDEX FacturaProveedor_Numero ON FacturaProveedor (OrdenCompraId, TipoDocumentoId, NumeroDocumento) WHERE Estado = 1;

CREATE TABLE FacturaProveedorAdjunto (
    Id bigserial PRIMARY KEY,
    FacturaProveedorId bigint NOT NULL REFERENCES FacturaProveedor (Id),
    Nombre varchar(300) NOT NULL,
    Ruta varchar(500) NOT NULL
);

-- Pagos a proveedores de sus facturas (con adjuntos); el pago deja la orden de compra Pagada y su cancelación la devuelve al estado que tenía.
-- Estado: 1 Pagado, 2 Cancelado.
CREATE TABLE FacturaPagoProveedor (
    Id bigserial PRIMARY KEY,
    FacturaProveedorId bigint NOT NULL REFERENCES FacturaProveedor (Id),
    OrdenCompraId bigint NOT NULL REFERENCES OrdenCompra (Id),
    EstadoOrdenAnteriorId bigint NOT NULL REFERENCES EstadoOrdenCompra (Id),
    FechaPago date NOT NULL,
    ImpuestoId bigint REFERENCES Impuesto (Id),
    ValorDescuento numeric(18, 2) NOT NULL DEFAULT 0,
    TotalPago numeric(18, 2) NOT NULL,
    AdjuntoComprimido varchar(500),
    Estado int NOT NULL DEFAULT 1,
    Observacion varchar(1000),
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHoraRegistro timestamp NOT NULL DEFAULT now(),
    UsuarioCancelacionId bigint REFERENCES Usuario (Id)
);
CREATE UNIQUE INDEX FacturaPagoProveedor_Factura ON FacturaPagoProveedor (FacturaProveedorId) WHERE Estado = 1;

CREATE TABLE FacturaPagoProveedorAdjunto (
    Id bigserial PRIMARY KEY,
    FacturaPagoProveedorId bigint NOT NULL REFERENCES FacturaPagoProveedor (Id),
    Nombre varchar(300) NOT NULL,
    Ruta varchar(500) NOT NULL
);
