-- Tráfico administrativo: solicitudes a un departamento de tráfico (con archivos), sus status, contactos, marcas y cierre calificado.
-- El estado usa SolicitudEstado (1 Pendiente, 2 En proceso, 3 Terminada, 4 Cancelada).
CREATE TABLE SolicitudMarca (
    Id bigserial PRIMARY KEY,
    Nombre varchar(45) NOT NULL
);
INSERT INTO SolicitudMarca (Nombre) VALUES ('Sin marca'), ('Urgente'), ('Importante'), ('En espera');

CREATE TABLE SolicitudCalificacion (
    Id bigserial PRIMARY KEY,
    Nombre varchar(45) NOT NULL
);
INSERT INTO SolicitudCalificacion (Nombre) VALUES ('Excelente'), ('Bueno'), ('Regular'), ('Malo');

CREATE TABLE SolicitudAdministrativa (
    Id bigserial PRIMARY KEY,
    DepartamentoTraficoId bigint NOT NULL REFERENCES DepartamentoTrafico (Id),
    TipoSolicitudAdministrativaId bigint NOT NULL REFERENCES TipoSolicitudAdministrativa (Id),
    Titulo varchar(250) NOT NULL,
    Descripcion varchar(2000) NOT NULL,
    Responsable varchar(250),
    FechaTrabajo date NOT NULL,
    EstadoId bigint NOT NULL DEFAULT 1 REFERENCES SolicitudEstado (Id),
    MarcaId bigint NOT NULL DEFAULT 1 REFERENCES SolicitudMarca (Id),
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaCreacion timestamp NOT NULL DEFAULT now(),
    CalificacionId bigint REFERENCES SolicitudCalificacion (Id),
    ObservacionCierre varchar(2000),
    UsuarioCierreId bigint REFERENCES Usuario (Id),
    FechaCierre timestamp
);

CREATE TABLE SolicitudAdministrativaArchivo (
    Id bigserial PRIMARY KEY,
    SolicitudAdministrativaId bigint NOT NULL REFERENCES SolicitudAdministrativa (Id),
    Path varchar(500) NOT NULL,
    NombreOriginal varchar(250) NOT NULL
);

CREATE TABLE SolicitudAdministrativaStatus (
    Id bigserial PRIMARY KEY,
    SolicitudAdministrativaId bigint NOT NULL REFERENCES SolicitudAdministrativa (Id),
    Status varchar(1000) NOT NULL,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaCreacion timestamp NOT NULL DEFAULT now()
);

CREATE TABLE SolicitudAdministrativaContacto (
    Id bigserial PRIMARY KEY,
    SolicitudAdministrativaId bigint NOT NULL REFERENCES SolicitudAdministrativa (Id),
    Nombre varchar(200) NOT NULL,
    Cargo varchar(100),
    Correo varchar(100),
    Direccion varchar(200),
    Fijo varchar(45),
    Celular varchar(45),
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id)
);
