-- Tráfico: informes de entrevista (reunión) de una orden de trabajo, con sus versiones, temas, asistentes,
-- compromisos y el correo que los envía; los asistentes por defecto de cada empresa/unidad.
CREATE TABLE InformeTipoReunion (
    Id bigint PRIMARY KEY,
    Nombre varchar(45) NOT NULL
);
INSERT INTO InformeTipoReunion VALUES (1, 'Presencial'), (2, 'Telefónica'), (3, 'Correo');

CREATE TABLE InformeTipo (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL
);
INSERT INTO InformeTipo (Nombre) VALUES ('Entrevista'), ('Seguimiento'), ('Presentación');

-- Nota que acompaña el informe.
CREATE TABLE InformeEntrevistaNota (
    Id integer PRIMARY KEY,
    Texto varchar(1000) NOT NULL
);
INSERT INTO InformeEntrevistaNota VALUES (1, 'Si en las 24 horas siguientes no recibimos comentarios, se entiende aprobado este informe.');

-- Usuarios que asisten por defecto a las reuniones de una empresa (y reciben copia del informe en su unidad).
CREATE TABLE UsuarioInformeReunion (
    Id bigserial PRIMARY KEY,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    UnidadNegocioId bigint REFERENCES UnidadNegocio (Id),
    Estado boolean NOT NULL DEFAULT true
);

CREATE TABLE InformeEntrevista (
    Id bigserial PRIMARY KEY,
    OrdenTrabajoId bigint NOT NULL REFERENCES OrdenTrabajo (Id),
    InformeOrigenId bigint REFERENCES InformeEntrevista (Id),
    Version int NOT NULL DEFAULT 1,
    Vigente boolean NOT NULL DEFAULT true,
    TipoReunionId bigint NOT NULL REFERENCES InformeTipoReunion (Id),
    TipoInformeId bigint NOT NULL REFERENCES InformeTipo (Id),
    Titulo varchar(250) NOT NULL,
    FechaReunion date NOT NULL,
    HoraInicio varchar(10) NOT NULL,
    HoraFin varchar(10) NOT NULL,
    DepartamentoId bigint NOT NULL REFERENCES Departamento (Id),
    CiudadId bigint NOT NULL REFERENCES Ciudad (Id),
    Lugar varchar(250) NOT NULL,
    InformacionGeneral text NOT NULL,
    Nota varchar(1000),
    Motivo varchar(1000),
    ArchivoPath varchar(500),
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaCreacion timestamp NOT NULL DEFAULT now()
);

CREATE TABLE InformeEntrevistaTema (
    Id bigserial PRIMARY KEY,
    InformeEntrevistaId bigint NOT NULL REFERENCES InformeEntrevista (Id),
    Tema varchar(500) NOT NULL
);

CREATE TABLE InformeEntrevistaAsistente (
    Id bigserial PRIMARY KEY,
    InformeEntrevistaId bigint NOT NULL REFERENCES InformeEntrevista (Id),
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    Copia boolean NOT NULL DEFAULT false
);

CREATE TABLE InformeEntrevistaCliente (
    Id bigserial PRIMARY KEY,
    InformeEntrevistaId bigint NOT NULL REFERENCES InformeEntrevista (Id),
    Nombre varchar(200) NOT NULL,
    Correo varchar(100),
    Copia boolean NOT NULL DEFAULT false
);

CREATE TABLE InformeEntrevistaCompromisoAgencia (
    Id bigserial PRIMARY KEY,
    InformeEntrevistaId bigint NOT NULL REFERENCES InformeEntrevista (Id),
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    Fecha date,
    Descripcion varchar(1000) NOT NULL
);

CREATE TABLE InformeEntrevistaCompromisoCliente (
    Id bigserial PRIMARY KEY,
    InformeEntrevistaId bigint NOT NULL REFERENCES InformeEntrevista (Id),
    Nombre varchar(200) NOT NULL,
    Fecha date,
    Descripcion varchar(1000) NOT NULL
);
