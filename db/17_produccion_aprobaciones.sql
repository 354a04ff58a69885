-- Producción: solicitudes de aprobación (de presupuestos, cotizaciones, cierres, cancelaciones y anticipos) y la respuesta de cada
-- usuario de la jerarquía. JerarquiaAprobacionTipoId: GestionCustom.JerarquiaAprobacionTipo;
-- EstadoId: AprobacionBl.AprobacionStatus (1 pendiente, 2 aprobada, 3 rechazada).
CREATE TABLE Aprobacion (
    Id bigserial PRIMARY KEY,
    JerarquiaAprobacionTipoId int NOT NULL,
    PresupuestoId bigint NOT NULL REFERENCES Presupuesto (Id),
    AnticipoId bigint REFERENCES Anticipo (Id),
    EstadoId int NOT NULL DEFAULT 1,
    Observaciones varchar(255),
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHora timestamp NOT NULL DEFAULT now()
);
CREATE TABLE AprobacionGrupoUsuario (
    Id bigserial PRIMARY KEY,
    AprobacionId bigint NOT NULL REFERENCES Aprobacion (Id),
    Orden int NOT NULL,
    Grupo varchar(100) NOT NULL,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    EstadoId int NOT NULL DEFAULT 1,
    Observacion varchar(255),
    FechaHoraRespuesta timestamp
);
