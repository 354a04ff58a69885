-- Tráfico: briefs de una orden de trabajo (el cuestionario GesBrief de una unidad de negocio, diligenciado), con sus versiones.
-- Una versión nueva es otra fila (BriefOrigenId = la anterior, Version + 1) y la anterior deja de estar vigente.
-- TareaId: la tarea creada con el brief (db/14 define Tarea, cargado después: sin llave foránea).
CREATE TABLE BriefOt (
    Id bigserial PRIMARY KEY,
    OrdenTrabajoId bigint NOT NULL REFERENCES OrdenTrabajo (Id),
    GesBriefId bigint NOT NULL REFERENCES GesBrief (Id),
    BriefOrigenId bigint REFERENCES BriefOt (Id),
    Version int NOT NULL DEFAULT 1,
    Vigente boolean NOT NULL DEFAULT true,
    Producto varchar(200),
    DesarrolladoPor varchar(200) NOT NULL,
    FechaElaboracion date NOT NULL,
    FechaEntrega date NOT NULL,
    Observacion varchar(1000),
    FechaActualizacion date,
    TareaId bigint,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHoraCreacion timestamp NOT NULL DEFAULT now()
);

CREATE TABLE BriefOtRespuesta (
    Id bigserial PRIMARY KEY,
    BriefOtId bigint NOT NULL REFERENCES BriefOt (Id),
    GesBriefPreguntaId bigint NOT NULL REFERENCES GesBriefPregunta (Id),
    Respuesta text NOT NULL
);

CREATE TABLE BriefOtArchivo (
    Id bigserial PRIMARY KEY,
    BriefOtId bigint NOT NULL REFERENCES BriefOt (Id),
    Nombre varchar(255) NOT NULL,
    Path varchar(500) NOT NULL
);
