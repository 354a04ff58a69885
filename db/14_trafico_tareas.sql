-- Tráfico: tareas de las órdenes de trabajo, sus usuarios, archivos, piezas de arte, cambios de fecha y status del cliente.
-- Estados de la tarea: 1 Pendiente, 2 Contestada, 3 Cancelada, 4 Finalizada. Tipo de creación: 1 Creada, 2 Respuesta.
-- Tipo de asignación de un usuario: 1 Director (responsable), 2 Asignado.
CREATE TABLE PiezaArte (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
INSERT INTO PiezaArte (Nombre) VALUES ('Afiche'), ('Banner digital'), ('Video');

CREATE TABLE TareaStatusCliente (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
INSERT INTO TareaStatusCliente (Nombre) VALUES ('En revisión del cliente'), ('Con ajustes del cliente'), ('Aprobada por el cliente');

CREATE TABLE Tarea (
    Id bigserial PRIMARY KEY,
    OrdenTrabajoId bigint NOT NULL REFERENCES OrdenTrabajo (Id),
    TareaOrigenId bigint REFERENCES Tarea (Id),
    Numero varchar(60) NOT NULL,
    TipoCreacionId int NOT NULL DEFAULT 1,
    DepartamentoTraficoId bigint NOT NULL REFERENCES DepartamentoTrafico (Id),
    TipoId bigint NOT NULL REFERENCES TipoTareaTrafico (Id),
    Titulo varchar(200) NOT NULL,
    Descripcion text NOT NULL,
    FechaEntrega date NOT NULL,
    HoraEntrega time NOT NULL,
    PresupuestoId bigint,
    EstadoId int NOT NULL DEFAULT 1,
    UsuarioCreacionId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHoraCreacion timestamp NOT NULL DEFAULT now(),
    FechaHoraCancelacion timestamp,
    ObservacionesCancelacion varchar(250),
    FechaHoraFinalizacion timestamp,
    ObservacionesFinalizacion varchar(250)
);

CREATE TABLE TareaUsuario (
    Id bigserial PRIMARY KEY,
    TareaId bigint NOT NULL REFERENCES Tarea (Id),
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    TipoAsignacionId int NOT NULL,
    Lectura boolean NOT NULL DEFAULT false,
    FechaHoraLectura timestamp,
    UNIQUE (TareaId, UsuarioId, TipoAsignacionId)
);

CREATE TABLE TareaArchivo (
    Id bigserial PRIMARY KEY,
    TareaId bigint NOT NULL REFERENCES Tarea (Id),
    Nombre varchar(255) NOT NULL,
    Path varchar(500) NOT NULL
);

CREATE TABLE TareaPiezaArte (
    Id bigserial PRIMARY KEY,
    TareaId bigint NOT NULL REFERENCES Tarea (Id),
    PiezaArteId bigint NOT NULL REFERENCES PiezaArte (Id),
    Cantidad int NOT NULL
);

CREATE TABLE TareaCambioFechaHoraEntrega (
    Id bigserial PRIMARY KEY,
    TareaId bigint NOT NULL REFERENCES Tarea (Id),
    FechaAntigua date NOT NULL,
    HoraAntigua time NOT NULL,
    FechaNueva date NOT NULL,
    HoraNueva time NOT NULL,
    Observaciones varchar(250) NOT NULL,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHora timestamp NOT NULL DEFAULT now()
);

CREATE TABLE TareaStatus (
    Id bigserial PRIMARY KEY,
    TareaId bigint NOT NULL REFERENCES Tarea (Id),
    StatusClienteId bigint NOT NULL REFERENCES TareaStatusCliente (Id),
    FechaEntrega date NOT NULL,
    Observaciones varchar(500) NOT NULL,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHora timestamp NOT NULL DEFAULT now()
);
