-- Tráfico: órdenes de trabajo, su historial de cambios, sus cambios de estado y las razones de abrir/cerrar.
-- Estados (TraficoCustom.EstadoOrdenTrabajo): 1 Abierta, 2 Cerrada, 3 Trasladada.
CREATE TABLE OrdenTrabajo (
    Id bigserial PRIMARY KEY,
    Codigo varchar(45) NOT NULL UNIQUE,
    EmpresaId bigint NOT NULL,
    UnidadNegocioId bigint NOT NULL,
    ClienteId bigint NOT NULL,
    ProfesionalClienteId bigint,
    ProductoId bigint NOT NULL,
    SubProductoId bigint,
    DirectorId bigint NOT NULL REFERENCES Usuario (Id),
    EjecutivoId bigint NOT NULL REFERENCES Usuario (Id),
    ProductorEjecutivoId bigint REFERENCES Usuario (Id),
    Referencia varchar(100) NOT NULL,
    Descripcion varchar(250) NOT NULL,
    Observaciones varchar(250),
    EstadoId int NOT NULL DEFAULT 1,
    Bloqueo int NOT NULL DEFAULT 0,
    OrdenTrabajoOrigenId bigint REFERENCES OrdenTrabajo (Id),
    UsuarioCreacionId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHoraCreacion timestamp NOT NULL DEFAULT now()
);

-- Cada edición guarda los valores que quedaron y quién los cambió.
CREATE TABLE OrdenTrabajoHistorialCambio (
    Id bigserial PRIMARY KEY,
    OrdenTrabajoId bigint NOT NULL REFERENCES OrdenTrabajo (Id),
    Referencia varchar(100) NOT NULL,
    Descripcion varchar(250) NOT NULL,
    DirectorId bigint NOT NULL REFERENCES Usuario (Id),
    EjecutivoId bigint NOT NULL REFERENCES Usuario (Id),
    ProductorEjecutivoId bigint REFERENCES Usuario (Id),
    Observaciones varchar(250),
    UsuarioModificacionId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHoraModificacion timestamp NOT NULL DEFAULT now()
);

-- Razones para cerrar (Tipo 0) o abrir (Tipo 1) una orden (TraficoCustom.OrdenTrabajoTipoRazon).
CREATE TABLE OrdenTrabajoRazon (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Tipo int NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
INSERT INTO OrdenTrabajoRazon (Nombre, Tipo) VALUES
    ('Trabajo terminado', 0), ('Cancelada por el cliente', 0),
    ('Solicitud del cliente', 1), ('Ajustes pendientes', 1);

CREATE TABLE OrdenTrabajoCambioEstado (
    Id bigserial PRIMARY KEY,
    OrdenTrabajoId bigint NOT NULL REFERENCES OrdenTrabajo (Id),
    EstadoId int NOT NULL,
    RazonId bigint NOT NULL REFERENCES OrdenTrabajoRazon (Id),
    Justificacion varchar(500),
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHora timestamp NOT NULL DEFAULT now()
);
