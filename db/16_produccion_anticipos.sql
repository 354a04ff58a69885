-- Producción: anticipos sobre ítems (o asociados) de un presupuesto, su desembolso.
CREATE TABLE EstadoAnticipo (
    Id bigint PRIMARY KEY,
    Nombre varchar(100) NOT NULL
);
INSERT INTO EstadoAnticipo (Id, Nombre) VALUES
    (1, 'Registrado'), (2, 'Pendiente de aprobación'), (3, 'Aprobado'), (4, 'Rechazado'), (5, 'Desembolsado'), (6, 'Cancelado'), (7, 'Legalizado');

CREATE TABLE Anticipo (
    Id bigserial PRIMARY KEY,
    PresupuestoId bigint NOT NULL REFERENCES Presupuesto (Id),
    PresupuestoVersionId bigint NOT NULL REFERENCES PresupuestoVersion (Id),
    TipoAnticipoId bigint NOT NULL REFERENCES TipoAnticipo (Id),
    TipoPagoId bigint NOT NULL REFERENCES TipoPago (Id),
    FechaAnticipo date NOT NULL,
    FechaLegalizacionAnticipo date NOT NULL,
    Razones varchar(500) NOT NULL,
    Adjunto varchar(500),
    EstadoAnticipoId bigint NOT NULL DEFAULT 1 REFERENCES EstadoAnticipo (Id),
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHoraCreacion timestamp NOT NULL DEFAULT now(),
    -- Desembolso.
    FechaDesembolso date,
    TipoPagoDesembolsoId bigint REFERENCES TipoPago (Id),
    ObservacionesDesembolso varchar(500),
    TotalDesembolsado numeric(18, 2) NOT NULL DEFAULT 0
);

-- Cada ítem (o asociado) del anticipo, con el valor pedido y sus impuestos.
CREATE TABLE AnticipoDetalle (
    Id bigserial PRIMARY KEY,
    AnticipoId bigint NOT NULL REFERENCES Anticipo (Id),
    PresupuestoItemId bigint REFERENCES PresupuestoItem (Id),
    PresupuestoItemAsociadoId bigint REFERENCES PresupuestoItemAsociado (Id),
    ValorAnticipo numeric(18, 2) NOT NULL,
    ValorImpuestos numeric(18, 2) NOT NULL DEFAULT 0
);
