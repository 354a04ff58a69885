-- Producción: solicitudes de aprobación (de presupuestos, cotizaciones, cierres, cancelaciones, anticipos y legalizaciones) y la respuesta de cada
-- usuario de la jerarquía. JerarquiaAprobacionTipoId: GestionCustom.JerarquiaAprobacionTipo;
-- EstadoId: AprobacionBl.AprobacionStatus (1 pendiente, 2 aprobada, 3 rechazada).
CREATE TABLE Aprobacion (
    Id bigserial PRIMARY KEY,
    JerarquiaAprobacionTipoId int NOT NULL,
    PresupuestoId bigint NOT NULL REFERENCES Presupuesto (Id),
    EntidadId bigint, -- el anticipo o la legalización que se aprueba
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
