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
