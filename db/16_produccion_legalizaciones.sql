-- Producción: legalizaciones de anticipos (facturas que justifican lo desembolsado), por versiones.
CREATE TABLE EstadoLegalizacion (
    Id bigint PRIMARY KEY,
    Nombre varchar(100) NOT NULL
);
INSERT INTO EstadoLegalizacion (Id, Nombre) VALUES
    (1, 'Registrada'), (2, 'Pendiente de aprobación'), (3, 'Aprobada'), (4, 'Rechazada'), (5, 'Cancelada');

-- Cada versión es una legalización; la vigente de un anticipo es la de versión mayor.
CREATE TABLE Legalizacion (
    Id bigserial PRIMARY KEY,
    AnticipoId bigint NOT NULL REFERENCES Anticipo (Id),
    Version int NOT NULL DEFAULT 1,
    EstadoLegalizacionId bigint NOT NULL DEFAULT 1 REFERENCES EstadoLegalizacion (Id),
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHoraCreacion timestamp NOT NULL DEFAULT now(),
    UNIQUE (AnticipoId, Version)
);

-- Las facturas de la legalización: valor, impuesto, retenciones y total (valor + impuestos - retención).
CREATE TABLE LegalizacionItem (
    Id bigserial PRIMARY KEY,
    LegalizacionId bigint NOT NULL REFERENCES Legalizacion (Id),
    Concepto varchar(500) NOT NULL,
    ValorItem numeric(18, 2) NOT NULL,
    ImpuestoId bigint REFERENCES Impuesto (Id),
    Manual boolean NOT NULL DEFAULT false,
    TotalImpuestos numeric(18, 2) NOT NULL DEFAULT 0,
    Retencion numeric(18, 2) NOT NULL DEFAULT 0,
    Total numeric(18, 2) NOT NULL,
    FechaFactura date NOT NULL,
    NumeroFactura varchar(100) NOT NULL,
    Nit varchar(25) NOT NULL,
    Beneficiario varchar(200) NOT NULL,
    Telefono varchar(100) NOT NULL,
    CiudadId bigint NOT NULL REFERENCES Ciudad (Id),
    Direccion varchar(100) NOT NULL,
    Adjunto varchar(500),
    Estado boolean NOT NULL DEFAULT true
);
