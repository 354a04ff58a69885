-- Producción: órdenes de compra y de producción de un presupuesto (sus ítems y asociados llevan OrdenCompraId / OrdenProduccionId).
CREATE TABLE FormaPagoOrden (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
INSERT INTO FormaPagoOrden (Nombre) VALUES ('Contado'), ('30 días'), ('60 días'), ('90 días');

-- Los Id son los de ProduccionCustom.EstadoPresupuestoOrdenCompra / EstadoPresupuestoOrdenProduccion.
CREATE TABLE EstadoOrdenCompra (
    Id bigint PRIMARY KEY,
    Nombre varchar(100) NOT NULL
);
INSERT INTO EstadoOrdenCompra (Id, Nombre) VALUES
    (1, 'Registrada'), (2, 'Cancelada'), (3, 'Facturada pendiente por aprobar'), (4, 'Facturada'), (5, 'Pagada');

CREATE TABLE EstadoOrdenProduccion (
    Id bigint PRIMARY KEY,
    Nombre varchar(100) NOT NULL
);
INSERT INTO EstadoOrdenProduccion (Id, Nombre) VALUES (1, 'Registrada'), (2, 'Cancelada'), (3, 'Trasladada');

CREATE TABLE OrdenProduccion (
    Id bigserial PRIMARY KEY,
    PresupuestoId bigint NOT NULL REFERENCES Presupuesto (Id),
    PresupuestoVersionId bigint NOT NULL REFERENCES PresupuestoVersion (Id),
    ProveedorId bigint NOT NULL REFERENCES Proveedor (Id),
    FormaPagoOrdenId bigint NOT NULL REFERENCES FormaPagoOrden (Id),
    FechaEntrega date NOT NULL,
    FechaRadicacion date NOT NULL,
    FechaVigenciaInicial date NOT NULL,
    FechaVigenciaFinal date NOT NULL,
    LugarEntrega varchar(200) NOT NULL,
    Observacion varchar(1000) NOT NULL,
    NotaLegal varchar(2024),
    Volumen bigint NOT NULL DEFAULT 0,
    EstadoOrdenProduccionId bigint NOT NULL DEFAULT 1 REFERENCES EstadoOrdenProduccion (Id),
    ObservacionesCancelacion varchar(100),
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHoraCreacion timestamp NOT NULL DEFAULT now()
);

CREATE TABLE OrdenCompra (
    Id bigserial PRIMARY KEY,
    PresupuestoId bigint NOT NULL REFERENCES Presupuesto (Id),
    PresupuestoVersionId bigint NOT NULL REFERENCES PresupuestoVersion (Id),
    ProveedorId bigint NOT NULL REFERENCES Proveedor (Id),
    FormaPagoOrdenId bigint NOT NULL REFERENCES FormaPagoOrden (Id),
    FechaEntrega date NOT NULL,
    FechaRadicacion date NOT NULL,
    FechaVigenciaInicial date NOT NULL,
    FechaVigenciaFinal date NOT NULL,
    LugarEntrega varchar(200) NOT NULL,
    Observacion varchar(1000) NOT NULL,
    NotaLegal varchar(2024),
    Volumen bigint NOT NULL DEFAULT 0,
    EstadoOrdenCompraId bigint NOT NULL DEFAULT 1 REFERENCES EstadoOrdenCompra (Id),
    ObservacionesCancelacion varchar(100),
    -- La orden de producción de la que se trasladó, si la hay.
    OrdenProduccionId bigint REFERENCES OrdenProduccion (Id),
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHoraCreacion timestamp NOT NULL DEFAULT now()
);
