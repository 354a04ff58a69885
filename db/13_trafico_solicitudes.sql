-- Tráfico: solicitudes de tráfico del cliente (Tipo 'C') y pendientes (Tipo 'P'), con sus contactos,
-- responsables, status y observaciones.
CREATE TABLE SolicitudGrupo (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
INSERT INTO SolicitudGrupo (Nombre) VALUES ('Creativo'), ('Medios'), ('Digital'), ('Producción');

CREATE TABLE SolicitudEstado (
    Id bigint PRIMARY KEY,
    Nombre varchar(45) NOT NULL
);
INSERT INTO SolicitudEstado (Id, Nombre) VALUES (1, 'Pendiente'), (2, 'En proceso'), (3, 'Terminada'), (4, 'Cancelada');

CREATE TABLE Solicitud (
    Id bigserial PRIMARY KEY,
    Tipo char(1) NOT NULL,
    DepartamentoTraficoId bigint NOT NULL REFERENCES DepartamentoTrafico (Id),
    GrupoId bigint REFERENCES SolicitudGrupo (Id),
    EstadoId bigint NOT NULL REFERENCES SolicitudEstado (Id),
    Titulo varchar(250) NOT NULL,
    FechaEntrega date,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaCreacion timestamp NOT NULL DEFAULT now()
);

CREATE TABLE SolicitudContacto (
    Id bigserial PRIMARY KEY,
    SolicitudId bigint NOT NULL REFERENCES Solicitud (Id),
    PrimerNombre varchar(100) NOT NULL,
    SegundoNombre varchar(100),
    PrimerApellido varchar(100) NOT NULL,
    SegundoApellido varchar(100),
    Cargo varchar(100) NOT NULL,
    Correo varchar(100) NOT NULL,
    Telefono varchar(15),
    Celular varchar(15),
    FechaCumpleanos varchar(10)
);

CREATE TABLE SolicitudResponsable (
    Id bigserial PRIMARY KEY,
    SolicitudId bigint NOT NULL REFERENCES Solicitud (Id),
    PersonaId bigint NOT NULL REFERENCES Persona (Id),
    FechaCreacion timestamp NOT NULL DEFAULT now()
);
CREATE UNIQUE INDEX SolicitudResponsable_Persona ON SolicitudResponsable (SolicitudId, PersonaId);

CREATE TABLE SolicitudStatus (
    Id bigserial PRIMARY KEY,
    SolicitudId bigint NOT NULL REFERENCES Solicitud (Id),
    Status varchar(1000) NOT NULL,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaCreacion timestamp NOT NULL DEFAULT now()
);

CREATE TABLE SolicitudObservacion (
    Id bigserial PRIMARY KEY,
    SolicitudId bigint NOT NULL REFERENCES Solicitud (Id),
    Observacion varchar(1000) NOT NULL,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaCreacion timestamp NOT NULL DEFAULT now()
);
